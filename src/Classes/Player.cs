using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using Enums;

namespace Classes
{
	public class Player
	{
		[Newtonsoft.Json.JsonProperty] public string Version = "V0.20";

		// Player gold
		[Newtonsoft.Json.JsonProperty] private double money;


		[Newtonsoft.Json.JsonProperty] public DateTime LastSaveDate;

		// Storage boxes
		[Newtonsoft.Json.JsonProperty] private List<StorageBox> boxes;
		[Newtonsoft.Json.JsonProperty] private int storageIndex;
		[Newtonsoft.Json.JsonProperty] private int storageLevel;
		[Newtonsoft.Json.JsonProperty] private int storageNumber = 1;

		// Museum
		[Newtonsoft.Json.JsonProperty] private Museum museum;

		// Ritual to upgrade knights
		[Newtonsoft.Json.JsonProperty] private Ritual ritual;

		// Couch
		[Newtonsoft.Json.JsonProperty] private Couch couch;

		// Dispenser for knights
		[Newtonsoft.Json.JsonProperty] private Dispenser dispenser;

		// knights purchased, awaiting storage or auto-sell
		[Newtonsoft.Json.JsonProperty] private List<Knight> purchasedKnights;

		// Values JSON won't serialize
		[Newtonsoft.Json.JsonIgnore] private static Player instance;
		[Newtonsoft.Json.JsonIgnore] private MoneyScript moneyPanel;

		[Newtonsoft.Json.JsonIgnore]
		public static Player Instance
		{
			get
			{
				// Lazy singleton. The first access loads the save; if there is none, it builds a
				// new player. Only a loaded player runs UpdateData, to rebuild links and defaults
				// missing from the JSON.
				if (instance == null)
				{
					instance = Utils.SaveManager.LoadData();
					if (instance == null)
					{
						instance = new Player(true);
					}
					else
					{
						instance.UpdateData();
					}
				}

				return instance;
			}
		}

		[Newtonsoft.Json.JsonIgnore] public int StorageIndex { get { return storageIndex; } }
		[Newtonsoft.Json.JsonIgnore] public int StorageNumber { get { return storageNumber; } }

		[Newtonsoft.Json.JsonIgnore]
		public int StorageLevel
		{
			get
			{
				return storageLevel;
			}

			set
			{
				// An out-of-range level resets to 0 instead of being clamped to the top, so
				// storageNumber always comes from a valid index. Because storageNumber is derived
				// here, setting StorageLevel is the only path that changes it after construction.
				if (value < 0 || value >= Constants.UpgradeData.storageNumbers.Length)
				{
					storageLevel = 0;
				}
				else
				{
					storageLevel = value;
				}

				// storageNumber is the box count the rest of the class uses for bounds checks,
				// such as BoxName, SwitchBox, TransfertKnights and the STORAGE_SIZE upgrades.
				// UpdateData and the STORAGE_NUMBER upgrade grow boxes until it has at least this
				// many entries.
				storageNumber = Constants.UpgradeData.storageNumbers[storageLevel];
			}
		}
		[Newtonsoft.Json.JsonIgnore] public double Money { get { return money; } }

		// Boxes
		[Newtonsoft.Json.JsonIgnore] public StorageBox CurrentBox { get { return boxes[storageIndex]; } }

		// Museum
		[Newtonsoft.Json.JsonIgnore] public bool PiggyBankFull { get { return museum.PiggyBankFull; } }
		[Newtonsoft.Json.JsonIgnore] public bool PiggyBankEmpty { get { return museum.PiggyBankEmpty; } }
		[Newtonsoft.Json.JsonIgnore] public int MuseumLevel { get { return museum.MuseumLevel; } }

		// Ritual
		[Newtonsoft.Json.JsonIgnore] public int RitualBoostLevel { get { return ritual.CurrentBoostLevel; } }

		// Dispenser
		[Newtonsoft.Json.JsonIgnore] public float DispenserSpeed { get { return dispenser.CurrentSpeed; } }
		[Newtonsoft.Json.JsonIgnore] public int DispenserSpeedLevel { get { return dispenser.CurrentSpeedLevel; } }
		[Newtonsoft.Json.JsonIgnore] public int DispenserMultiLevel { get { return dispenser.CurrentMultiLevel; } }
		[Newtonsoft.Json.JsonIgnore] public int MultiBuyLevel { get { return dispenser.MultiBuyLevel; } }
		[Newtonsoft.Json.JsonIgnore] public bool CanAutoSell { get { return dispenser.CanAutoSell; } }
		[Newtonsoft.Json.JsonIgnore] public bool CanCombo { get { return dispenser.CanCombo; } }
		[Newtonsoft.Json.JsonIgnore] public bool CanComboPropagate { get { return dispenser.CanComboPropagate; } }

		public int ComboLevel { get => dispenser.ComboLevel; }

		// Optimize the museum placement 
		[Newtonsoft.Json.JsonIgnore] public bool CanOptimize { get { return museum.CanOptimize; } }
		// ritual knight
		[Newtonsoft.Json.JsonIgnore] public Knight RitualKnight { get { return ritual.GetKnight(3); } }

		[Newtonsoft.Json.JsonIgnore] public double AutoSellLevel { get { return dispenser.AutoSellLevel; } }
		private Player() { }
		private Player(bool generate)
		{
			if (generate)
			{
				#region init dispenser
				storageIndex = 0;
				boxes = new List<StorageBox>();
				boxes.Add(new StorageBox("Box N.1"));
				couch = new Couch();
				dispenser = new Dispenser();
				museum = new Museum(generate);
				ritual = new Ritual(generate);
				purchasedKnights = new List<Knight>();
				#endregion
			}
		}

		private Player(string test)
		{
			AddMoney(10);
			#region init dispenser
			storageIndex = 0;
			boxes = new List<StorageBox>();
			boxes.Add(new StorageBox("Box N.1"));
			couch = new Couch();
			dispenser = new Dispenser();
			museum = new Museum(true);
			ritual = new Ritual(true);
			purchasedKnights = new List<Knight>();
			#endregion
		}

		public static void LoadInstance()
		{
			if (instance == null)
			{
				// This repeats the Instance getter so the load can be triggered early without
				// reading a value. Both paths must stay identical, or the first caller would
				// decide how the player was built.
				instance = Utils.SaveManager.LoadData();
				if (instance == null)
				{
					instance = new Player(true);
				}
				else
				{
					instance.UpdateData();
				}
			}
		}

		/// <summary>
		/// Update our player data after we loaded a save, saves don't have references so weneed to update some data to match the new referecne
		/// </summary>
		public void UpdateData()
		{
			// couch and museum are called without a null check, so a save must always contain
			// them. ritual, dispenser and boxes are rebuilt when missing.
			couch.UpdateData();
			museum.UpdateData();
			if (ritual == null)
			{
				ritual = new Ritual(false);
			}
			ritual.UpdateData();
			if (dispenser == null)
			{
				dispenser = new Dispenser();
			}
			dispenser.UpdateData();
			if (boxes == null)
			{
				// A save without boxes gets them all generated below.
				boxes = new List<StorageBox>();
			}
			//generate boxes
			while (storageNumber > boxes.Count)
			{
				boxes.Add(new StorageBox("Box N." + (boxes.Count + 1).ToString()));
			}
			foreach (var box in boxes)
			{
				box.UpdateData();
			}
			// Knights bought but not yet stored when the save was written are stored now. With
			// useSellFlag false, the player's manual sell marks are ignored and the current
			// auto-sell rule is applied instead.
			StoreKnights(false);

		}


		/// <summary>
		/// Return box name to display
		/// </summary>
		/// <param name="boxIndex"></param>
		/// <returns></returns>
		public string BoxName(int boxIndex)
		{
			if (boxIndex < 0 || boxIndex >= storageNumber)
			{
				return "";
			}
			return boxes[boxIndex].Name;
		}

		/// <summary>
		/// Switch storage box between left or right
		/// </summary>
		/// <param name="leftSwitch"></param>
		public void SwitchBox(bool leftSwitch)
		{
			if (leftSwitch)
			{
				if (storageIndex > 0)
				{
					storageIndex -= 1;
				}
				else
				{
					// Switching wraps around both ends within storageNumber, not boxes.Count.
					storageIndex = storageNumber - 1;
				}
			}
			else
			{
				if (storageIndex < storageNumber - 1)
				{
					storageIndex += 1;
				}
				else
				{
					storageIndex = 0;
				}
			}
		}

		public void SetMoneyPanel(MoneyScript newPanel)
		{
			moneyPanel = newPanel;
			if (moneyPanel != null)
			{
				moneyPanel.UpdateMoney(money);
			}
		}

		public bool CanBuy(double price)
		{
			if (price <= money)
			{
				return true;
			}
			return false;
		}

		public bool AddMoney(double amount)
		{
			// A change that would take money below zero sets it to 0 and returns false, without
			// refreshing the money panel. Callers that spend are expected to check CanBuy first.
			if (money + amount < 0)
			{
				money = 0;
				return false;
			}

			money += amount;
			if (moneyPanel != null)
			{
				moneyPanel.UpdateMoney(money);
			}
			return true;
		}

		/// <summary>
		/// Get the money from the fallen coin
		/// </summary>
		public List<int> DropCoin()
		{
			//get the coins that were dropped
			List<int> coinResults = couch.DropCoin();

			foreach (var coinLevel in coinResults)
			{
				//Get the value for this coin and add it tot he player wallet
				AddMoney(Constants.GameData.coinValues[coinLevel]);
			}

			return coinResults;
		}



		/// <summary>
		/// Get the list of available box to send our knights
		/// </summary>
		/// <param name="knightNumber"></param>
		/// <param name="excludeIndex"></param>
		/// <returns></returns>
		public List<int> GetBoxAvailable(int knightNumber, bool excludeIndex = true)
		{
			List<int> availableBox = new List<int>();
			for (int i = 0; i < boxes.Count; i++)
			{
				// With excludeIndex, the current box is skipped so a knight is not offered a move
				// into the box it is already in.
				if ((i != storageIndex || !excludeIndex))
				{
					if (boxes[i].RemainingSlots >= knightNumber)
					{
						availableBox.Add(i);
					}
				}
			}
			return availableBox;
		}

		/// <summary>
		/// Move the selected knight to the box index
		/// </summary>
		/// <param name="knightList"></param>
		/// <param name="boxIndex"></param>
		public void TransfertKnights(List<int> knightList, int boxIndex)
		{
			if (boxIndex < 0 || boxIndex >= storageNumber)
			{
				return;
			}

			// This checks total free slots against the number of selected indexes, so it refuses
			// partial moves up front.
			if (boxes[boxIndex].RemainingSlots < knightList.Count)
			{
				//not enough space for all knight
				return;
			}

			// The loop runs backwards so RemoveAt does not shift the indexes of knights not yet
			// visited. Every selected index must refer to the current box.
			for (int indexKnight = CurrentBox.Count - 1; indexKnight >= 0; indexKnight--)
			{
				//This one is selected
				if (knightList.Contains(indexKnight))
				{
					boxes[boxIndex].Add(CurrentBox.GetAt(indexKnight));
					CurrentBox.RemoveAt(indexKnight);
				}
			}
		}

		public bool CanAddKnight()
		{
			foreach (var box in boxes)
			{
				if (box.RemainingSlots > 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool CanAddKnight(int amount)
		{
			int slot = 0;
			foreach (var box in boxes)
			{
				slot += box.RemainingSlots;
			}
			if (slot >= amount)
			{
				return true;
			}
			return false;
		}

		public GameErrors CanBuyKnight()
		{
			if (!CanBuy(1))
			{
				return GameErrors.NO_MONEY;
			}

			if (!CanAddKnight())
			{
				return GameErrors.NO_SPACE;
			}

			return GameErrors.NO_ERROR;
		}

		public GameErrors CanBuyKnight(int amount)
		{
			// One gold per knight, so the cost of buying n knights is n.
			if (!CanBuy(1f * amount))
			{
				return GameErrors.NO_MONEY;
			}

			if (!CanAddKnight(amount))
			{
				return GameErrors.NO_SPACE;
			}

			return GameErrors.NO_ERROR;
		}

		/// <summary>
		/// add a new knight to the current box
		/// </summary>
		/// <returns></returns>
		public Knight BuyKnight()
		{
			Knight newKnight = null;

			if (CanBuyKnight() != GameErrors.NO_ERROR)
			{
				return newKnight;
			}

			newKnight = AddNewKnight();
			if (newKnight != null)
			{
				AddMoney(-1);
			}
			return newKnight;
		}

		/// <summary>
		/// Mark knight for sell if true, remove the marjk from the knight if fasle
		/// </summary>
		/// <param name="index"></param>
		/// <param name="sell"></param>
		public void MarkKnightForSell(int index, bool sell)
		{
			if (purchasedKnights == null || index < 0 || index >= purchasedKnights.Count)
			{
				return;
			}
			purchasedKnights[index].SellMarked = sell;
		}

		/// <summary>
		/// Get the knight for display
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Knight GetKnightInPurchasedList(int index)
		{
			if (purchasedKnights == null || index < 0 || index >= purchasedKnights.Count)
			{
				return null;
			}
			return purchasedKnights[index];
		}

		///<summary> 
		///Put the purchased knight in storage box OR sell them 
		/// </summary>    
		/// Returns: The amount of money earned for the knight(s) sold 
		public double ManagePurchasedKnights()
		{
			return StoreKnights(true);
		}

		/// <summary>
		/// Apply the boost and optmize it if needed
		/// </summary>
		/// <param name="index"></param>
		/// <param name="type"></param>
		public void UpgradePurchasedKnight(int index, CapsuleBoosts type)
		{
			if (purchasedKnights == null || index < 0 || index >= purchasedKnights.Count)
			{
				return;
			}

			//apply the boost
			purchasedKnights[index].Upgrade(type);

			//Check for optimization
			if (IsAutoSellable(purchasedKnights[index]))
			{
				purchasedKnights[index].SellMarked = true;
			}
			else
			{
				purchasedKnights[index].SellMarked = false;
			}
		}
		/// <summary>
		/// Get the selected purchased knight
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Knight GetPurchasedKnight(int index)
		{
			if (purchasedKnights == null || index < 0 || index >= purchasedKnights.Count)
			{
				return null;
			}
			return purchasedKnights[index];
		}
		///<summary> 
		///If we need to store the knight and possible sell them - used when the player close the hens room or when the player buy new knight 
		/// </summary>    
		/// Returns: The amount of money earned for the knight(s) sold 
		public double StoreKnights(bool useSellFlag = false)
		{
			int i = 0;
			int indexBox = 0;
			double moneyEarned = 0;
			if (purchasedKnights != null)
			{
				if (purchasedKnights.Count > 0)
				{
					//store 
					while (i < purchasedKnights.Count && indexBox < boxes.Count)
					{
						//fill the box until it is full
						while (boxes[indexBox].RemainingSlots > 0 && i < purchasedKnights.Count)
						{
							purchasedKnights[i].UpdateData();
							//store
							if (useSellFlag && purchasedKnights[i].SellMarked)
							{
								//auto sell flag
								moneyEarned += SellKnight(purchasedKnights[i]);
							}
							else if (!useSellFlag && IsAutoSellable(purchasedKnights[i]))
							{
								moneyEarned += SellKnight(purchasedKnights[i]);
							}
							else
							{
								boxes[indexBox].Add(purchasedKnights[i]);
							}


							++i;
						}
						indexBox++;
					}
					// The list is always cleared, so knights that did not fit once every box was
					// full are lost. Callers avoid this by checking capacity first, through
					// CanBuyKnight(amount) in BuyKnights.
					purchasedKnights.Clear();
				}
			}
			else
			{
				purchasedKnights = new List<Knight>();
			}
			return moneyEarned;
		}


		///<summary> 
		///Buy the desired number of knight 
		/// </summary>    
		/// Returns: knight number bought
		public List<Knight> BuyKnights(int number)
		{
			//create the spot
			purchasedKnights = new List<Knight>();

			if (CanBuyKnight(number) == GameErrors.NO_ERROR)
			{
				for (int i = 0; i < number; ++i)
				{
					Knight newKnight = new Knight(true);
					// Auto-sellable knights are only marked at this point. The sale happens later
					// in StoreKnights(true), and the player can still unmark them with
					// MarkKnightForSell.
					if (IsAutoSellable(newKnight))
					{
						newKnight.SellMarked = true;
					}
					purchasedKnights.Add(newKnight);
				}
			}

			if (purchasedKnights.Count > 0)
				AddMoney(-1 * purchasedKnights.Count);
			return purchasedKnights;
		}

		/// <summary>
		/// Add a knight to the current box - if no space, check other boxes and return the first one that has some space
		/// </summary>
		/// <param name="newKnight"></param>
		/// <returns></returns>
		private Knight AddNewKnight(Knight newKnight = null)
		{
			if (newKnight == null)
			{
				newKnight = new Knight(true);
			}
			// The current box is tried first. After that every box is tried in order, including
			// the current one again. Null means every box is full and the knight was not stored.
			bool isAdded = CurrentBox.Add(newKnight);
			if (!isAdded)
			{
				//try to add in available box
				foreach (var box in boxes)
				{
					isAdded = box.Add(newKnight);
					if (isAdded)
					{
						return newKnight;
					}
				}
			}
			else
			{
				return newKnight;
			}
			return null;
		}


		public bool IsAutoSellable(Knight knightToSell)
		{
			// All three conditions are needed: an auto-sell upgrade bought, luck strictly below
			// the threshold, and a Basic capsule. Upgraded capsules are never auto-sold.
			if (dispenser.AutoLevel > 0 && knightToSell.LuckValue < dispenser.AutoSellLevel && knightToSell.CapsuleType == CapsuleTypes.NORMAL)
			{
				//The knight is in the valid range to be auto sell
				return true;
			}
			return false;
		}
		/// <summary>
		/// Sell all knight in the list, return the amount of money earned
		/// </summary>
		/// <param name="indexes"></param>
		/// <returns></returns>
		public double SellKnights(List<int> indexes)
		{
			double total = 0;
			for (int i = 0; i < indexes.Count; i++)
			{
				Knight knightToSell = boxes[storageIndex].GetAt(indexes[i]);
				if (knightToSell == null || knightToSell.Mark != FilterMarkEnum.NONE)
				{
					continue;
				}

				total += knightToSell.MoneyValue;
				// RemoveAt is called by index while iterating. Removing an earlier index shifts
				// later ones, so callers' indexes only stay correct if they are given in
				// descending order.
				boxes[storageIndex].RemoveAt(indexes[i]);
			}
			// The total is truncated to cents. For example, 3.129 becomes 3.12. Totals of 0.01 or
			// less are reported as 0 and not credited, and the knights are still removed.
			total = Math.Floor(total * 100) / 100;
			if (total > 0.01f)
			{
				AddMoney(total);
			}
			else
			{
				total = 0;
			}
			return total;
		}

		/// <summary>
		/// Sell the knight, add the money and return the earned amount
		/// </summary>
		/// <param name="knightToSell"></param>
		/// <returns></returns>
		private double SellKnight(Knight knightToSell)
		{
			// The value is truncated to cents. Values of 0.01 or below add nothing, but that
			// amount is still returned and added to moneyEarned.
			double total = Math.Floor(knightToSell.MoneyValue * 100) / 100;
			if (total > 0.01f)
			{
				AddMoney(total);
			}
			return total;
		}
		/// <summary>
		/// Check in we can sell the knights
		/// </summary>
		/// <param name="indexes"></param>
		/// <returns></returns>
		public bool CanSellKnights(List<int> indexes)
		{
			for (int i = 0; i < indexes.Count; ++i)
			{
				Knight knightToSell = boxes[storageIndex].GetAt(indexes[i]);
				if (knightToSell != null && knightToSell.Mark == FilterMarkEnum.NONE)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Get the price of the selected knights to sell
		/// </summary>
		/// <param name="indexes"></param>
		/// <returns></returns>
		public double GetKnightPrices(List<int> indexes)
		{
			double total = 0;
			for (int i = 0; i < indexes.Count; i++)
			{
				Knight checkedKnight = boxes[storageIndex].GetAt(indexes[i]);
				if (checkedKnight == null || checkedKnight.Mark != FilterMarkEnum.NONE)
				{
					continue;
				}

				total += checkedKnight.MoneyValue;
			}
			total = Math.Floor(total * 100) / 100;
			if (total < 0.01f)
			{
				total = 0;
			}
			return total;
		}

		/// <summary>
		/// This method is called when the player visit the museum, it generate the new passive income
		/// </summary>
		public void GenerateMuseumMoney()
		{
			museum.CalculatePassiveIncome();
		}

		/// <summary>
		/// Get the money from the piggy bank and return the amount of money taken
		/// </summary>
		/// <returns></returns>
		public double GetPiggyMoney()
		{
			var piggyMoney = museum.GetPiggyMoney();
			if (piggyMoney > 0)
			{
				AddMoney(piggyMoney);
			}
			return piggyMoney;
		}

		/// <summary>
		/// Automatically place the knight in the museum in the best possible order
		/// </summary>
		public void AutoSetKnightInMuseum()
		{
			//Best ordering squeme is first one is the one that get the most point, second one is the second one that get the most point, but we don't factor combos
			int slot = 0;
			bool hasKnight = false;
			int selectedKnightIndex = 0;
			int selectedBoxKnight = 0;
			double bestScore = 0;
			List<Knight> knightWithoutSpot = new List<Knight>();

			//remove all knights in the museum (those removed would not be in the list)
			for (int i = 0; i < museum.KnightLimit; i++)
			{
				Knight knight = museum.SetKnight(i, null);
				if (knight != null)
				{
					hasKnight = true;
					//Add these knights to our wanted list
					knightWithoutSpot.Add(knight);
				}
			}

			if (!hasKnight)
			{
				//look for knights to put in museum
				hasKnight = KnightsInBox();
			}

			while (slot < museum.KnightLimit && hasKnight)
			{
				//can stop if there is no final solution after checking all wanted knight
				//look for the best knight to insert - is a knight without spoot available ?
				bestScore = 0;
				double knightAverage = 0;
				for (int i = 0; i < knightWithoutSpot.Count; i++)
				{
					knightAverage = Museum.AverageReward(knightWithoutSpot[i]);
					if (knightAverage > bestScore)
					{
						bestScore = knightAverage;
						selectedKnightIndex = i;
						// -1 marks the pick as coming from knightWithoutSpot rather than from a
						// box.
						selectedBoxKnight = -1;
					}
				}

				//Look into the boxes - check all knights
				for (int indexBox = 0; indexBox < boxes.Count; indexBox++)
				{
					for (int indexKnight = 0; indexKnight < boxes[indexBox].Count; indexKnight++)
					{
						knightAverage = Museum.AverageReward(boxes[indexBox].GetAt(indexKnight));
						if (knightAverage > bestScore)
						{
							bestScore = knightAverage;
							selectedKnightIndex = indexKnight;
							selectedBoxKnight = indexBox;
						}
					}
				}
				// If no candidate scores above 0, the indexes keep the last round's values. The
				// first round starts at 0, so it uses index 0 of the removed list when one exists.
				if (selectedBoxKnight >= 0)
				{
					//Put the knight in the current box and set it
					storageIndex = selectedBoxKnight;
					PlaceKnightInMuseum(selectedKnightIndex, slot, false);
				}
				else
				{
					//put the knight from the list
					museum.SetKnight(slot, knightWithoutSpot[selectedKnightIndex]);
					knightWithoutSpot.RemoveAt(selectedKnightIndex);
				}
				slot++;
				//Check if there is remaining knight
				hasKnight = false;
				hasKnight = KnightsInBox();
				if (!hasKnight && knightWithoutSpot.Count > 0)
				{
					hasKnight = true;
				}
			}

			//Some knight remain, lets find a spot for them
			if (knightWithoutSpot.Count > 0)
			{
				// Any museum knights not placed again go back into storage. If every box is full,
				// AddNewKnight returns null and the knight is not stored anywhere.
				foreach (var knight in knightWithoutSpot)
				{
					//add them back in storage
					AddNewKnight(knight);
				}
			}
			SaveData();
		}



		/// <summary>
		/// Are there knights in any box
		/// </summary>
		/// <returns></returns>
		private bool KnightsInBox()
		{
			foreach (var box in boxes)
			{
				if (box.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Moved knights into the MUSEUM slot index - also replace knight already in place
		/// </summary>
		/// <param name="knightIndex"></param>
		/// <param name="museumSlot"></param>
		public Knight PlaceKnightInMuseum(int knightIndex, int museumSlot, bool save = true)
		{
			Knight placedKnight = null;

			if (knightIndex >= 0)
			{
				placedKnight = CurrentBox.GetAt(knightIndex);
			}

			// The museum slot is set first, so its previous occupant is known before the box
			// changes. A negative knightIndex clears the slot.
			Knight knightInMuseum = museum.SetKnight(museumSlot, placedKnight);

			if (knightIndex >= 0)
			{
				CurrentBox.RemoveAt(knightIndex);
			}
			// The displaced knight goes back into the current box, else the first box with room.
			// With every box full it stays in its slot.
			if (knightInMuseum != null)
			{
				//put the replaced knight back in storage
				bool isAdded = AddNewKnight(knightInMuseum) != null;
				if (!isAdded)
				{
					museum.SetKnight(museumSlot, knightInMuseum);
				}
			}
			return placedKnight;
		}

		public Knight GetKnightInMuseum(int museumSlot)
		{
			return museum.GetKnight(museumSlot);
		}

		public void UpdateMuseum(MuseumScript museumScene)
		{
			museum.UpdateMuseum(museumScene);
		}

		/// <summary>
		/// Moved knights into the Ritual table - also replace knight already in place
		/// </summary>
		/// <param name="knightIndex"></param>
		/// <param name="ritualSlot"></param>
		public Knight PlaceKnightInRitual(int knightIndex, int ritualSlot)
		{
			Knight placedKnight = null;

			if (knightIndex >= 0)
			{
				placedKnight = CurrentBox.GetAt(knightIndex);
			}

			// Same order as the museum version: the slot is swapped, the source knight is removed,
			// and any displaced knight goes back into a box with room, or stays in its slot.
			Knight knightInRitual = ritual.SetKnight(ritualSlot, placedKnight);

			if (knightIndex >= 0)
			{
				CurrentBox.RemoveAt(knightIndex);
			}
			if (knightInRitual != null)
			{
				//put the replaced knight back in storage
				if (AddNewKnight(knightInRitual) == null)
				{
					ritual.SetKnight(ritualSlot, knightInRitual);
				}
			}

			return placedKnight;
		}
		public Knight GetKnightInRitual(int ritualSlot)
		{
			return ritual.GetKnight(ritualSlot);
		}
		public void UpdateRitual(RitualManager ritualScene)
		{
			ritual.UpdateRitual(ritualScene);
		}

		#region Upgrades
		/// <summary>
		/// Is the upgrade unlocked
		/// </summary>
		/// <param name="upgradeType"></param>
		/// <param name="optionnalIndex"></param>
		/// <returns></returns>
		public bool IsUnlockedUpgrade(UpgradeType upgradeType, int optionnalIndex = 0)
		{
			switch (upgradeType)
			{
				case UpgradeType.MUSEUM_AUTO:
				case UpgradeType.PIGGYBANK:
					// Piggy bank and museum auto-placement only unlock once the museum has been
					// bought at least once.
					if (MuseumLevel > 0)
					{
						return true;
					}
					break;
				case UpgradeType.DISPENSER_AUTO:
				case UpgradeType.DISPENSER_COMBO:
					// Auto-sell and combo depend on multi-buy being above 1.
					if (dispenser.maxBuyNumber > 1)
					{
						return true;
					}
					break;
				case UpgradeType.DISPENSER_COMBO_PROPA:
					if (dispenser.CanCombo)
					{
						return true;
					}
					break;


				case UpgradeType.STORAGE_SIZE:
					if (optionnalIndex >= 0 && optionnalIndex < storageNumber)
					{
						return true;
					}
					break;

				default:
					return true;
			}
			return false;
		}


		/// <summary>
		/// Get the current level of the upgrade
		/// </summary>
		/// <param name="upgradeType"></param>
		/// <param name="optionnalIndex"></param>
		/// <returns></returns>
		public int GetCurrentUpgradeLevel(UpgradeType upgradeType, int optionnalIndex = 0)
		{
			switch (upgradeType)
			{
				case UpgradeType.PIGGYBANK:
					return museum.PiggyBankLevel;

				case UpgradeType.COUCH:
					return couch.CurrentLevel;

				case UpgradeType.DISPENSER_SPEED:
					return dispenser.CurrentSpeedLevel;
				case UpgradeType.DISPENSER_MULTI:
					return dispenser.CurrentMultiLevel;
				case UpgradeType.DISPENSER_AUTO:
					return dispenser.AutoLevel;
				case UpgradeType.DISPENSER_COMBO:
					return dispenser.ComboLevel;
				case UpgradeType.DISPENSER_COMBO_PROPA:
					return dispenser.ComboPropagation;
				case UpgradeType.MUSEUM:
					return museum.MuseumLevel;
				case UpgradeType.MUSEUM_AUTO:
					return museum.OptimizeLevel;
				case UpgradeType.RITUAL_BOOST:
					return ritual.CurrentBoostLevel;
				case UpgradeType.RITUAL_DISCOUNT:
					return ritual.CurrentDiscountLevel;
				case UpgradeType.STORAGE_NUMBER:
					return StorageLevel;
				case UpgradeType.STORAGE_SIZE:
					if (optionnalIndex >= 0 && optionnalIndex < storageNumber)
					{
						// A box index at or above storageNumber returns -1, matching the price
						// sentinel.
						return boxes[optionnalIndex].SizeLevel;
					}
					break;
			}
			return -1;

		}

		/// <summary>
		/// Return the price of the next upgrade
		/// </summary>
		/// <param name="upgradeType"></param>
		/// <param name="optionnalIndex"></param>
		/// <returns></returns>
		public double GetNextUpgradePrice(UpgradeType upgradeType, int optionnalIndex = 0)
		{
			switch (upgradeType)
			{
				case UpgradeType.PIGGYBANK:
					if (museum.PiggyBankLevel < Constants.UpgradeData.piggyUpgradePrice.Length)
					{
						return Constants.UpgradeData.piggyUpgradePrice[museum.PiggyBankLevel];
					}
					break;

				case UpgradeType.COUCH:
					if (couch.CurrentLevel < Constants.UpgradeData.couchUpgradePrice.Length)
					{
						return Constants.UpgradeData.couchUpgradePrice[couch.CurrentLevel];
					}
					break;

				case UpgradeType.DISPENSER_SPEED:
					if (dispenser.CurrentSpeedLevel < Constants.UpgradeData.dispenserUpgradePrice.Length)
					{
						return Constants.UpgradeData.dispenserUpgradePrice[dispenser.CurrentSpeedLevel];
					}
					break;
				case UpgradeType.DISPENSER_MULTI:
					if (dispenser.CurrentMultiLevel < Constants.UpgradeData.dispenserMultiPrice.Length)
					{
						return Constants.UpgradeData.dispenserMultiPrice[dispenser.CurrentMultiLevel];
					}
					break;

				case UpgradeType.DISPENSER_AUTO:
					if (dispenser.AutoLevel < Constants.UpgradeData.dispenserAutoSellPrice.Length)
					{
						return Constants.UpgradeData.dispenserAutoSellPrice[dispenser.AutoLevel];
					}
					break;
				case UpgradeType.DISPENSER_COMBO:
					if (dispenser.ComboLevel < Constants.UpgradeData.dispenserComboPrice.Length)
					{
						return Constants.UpgradeData.dispenserComboPrice[dispenser.ComboLevel];
					}
					break;
				case UpgradeType.DISPENSER_COMBO_PROPA:
					if (dispenser.ComboPropagation < Constants.UpgradeData.dispenserComboPropaPrice.Length)
					{
						return Constants.UpgradeData.dispenserComboPropaPrice[dispenser.ComboPropagation];
					}
					break;
				case UpgradeType.MUSEUM:
					if (museum.MuseumLevel < Constants.UpgradeData.museumUpgradePrice.Length)
					{
						return Constants.UpgradeData.museumUpgradePrice[museum.MuseumLevel];
					}
					break;
				case UpgradeType.MUSEUM_AUTO:
					if (museum.OptimizeLevel < Constants.UpgradeData.museumAutoPrice.Length)
					{
						return Constants.UpgradeData.museumAutoPrice[museum.OptimizeLevel];
					}
					break;
				case UpgradeType.RITUAL_BOOST:
					if (ritual.CurrentBoostLevel < Constants.UpgradeData.ritualProbaUpgradePrice.Length)
					{
						return Constants.UpgradeData.ritualProbaUpgradePrice[ritual.CurrentBoostLevel];
					}
					break;
				case UpgradeType.RITUAL_DISCOUNT:
					if (ritual.CurrentDiscountLevel < Constants.UpgradeData.ritualDiscountUpgradePrice.Length)
					{
						return Constants.UpgradeData.ritualDiscountUpgradePrice[ritual.CurrentDiscountLevel];
					}
					break;
				case UpgradeType.STORAGE_NUMBER:
					if (StorageLevel < Constants.UpgradeData.storageUpgradePrice.Length)
					{
						return Constants.UpgradeData.storageUpgradePrice[StorageLevel];
					}
					break;
				case UpgradeType.STORAGE_SIZE:
					if (optionnalIndex >= 0 && optionnalIndex < storageNumber)
					{
						if (boxes[optionnalIndex].SizeLevel < Constants.UpgradeData.storageSizeUpgradePrice.Length)
						{
							return Constants.UpgradeData.storageSizeUpgradePrice[boxes[optionnalIndex].SizeLevel];
						}
					}
					break;
			}
			// -1 is the sentinel for "no next level". Each level is used as an index into its
			// price table, so level N costs table[N] and a table of length L allows exactly L
			// purchases.
			return -1;

		}

		/// <summary>
		/// Get to the next upgrade
		/// </summary>
		/// <param name="upgradeType"></param>
		/// <param name="optionnalIndex"></param>
		public void GetNextUpgrade(UpgradeType upgradeType, int optionnalIndex = 0)
		{
			switch (upgradeType)
			{
				case UpgradeType.PIGGYBANK:
					if (museum.PiggyBankLevel < Constants.UpgradeData.piggyUpgradePrice.Length)
					{
						museum.PiggyBankLevel++;
					}
					break;

				case UpgradeType.COUCH:
					if (couch.CurrentLevel < Constants.UpgradeData.couchUpgradePrice.Length)
					{
						couch.CurrentLevel++;
					}
					break;

				case UpgradeType.DISPENSER_SPEED:
					if (dispenser.CurrentSpeedLevel < Constants.UpgradeData.dispenserUpgradePrice.Length)
					{
						dispenser.CurrentSpeedLevel++;
					}
					break;
				case UpgradeType.DISPENSER_MULTI:
					if (dispenser.CurrentMultiLevel < Constants.UpgradeData.dispenserMultiPrice.Length)
					{
						dispenser.CurrentMultiLevel++;
					}
					break;
				case UpgradeType.DISPENSER_AUTO:
					if (dispenser.AutoLevel < Constants.UpgradeData.dispenserAutoSellPrice.Length)
					{
						dispenser.AutoLevel++;
					}
					break;
				case UpgradeType.DISPENSER_COMBO:
					if (dispenser.ComboLevel < Constants.UpgradeData.dispenserComboPrice.Length)
					{
						dispenser.ComboLevel++;
					}
					break;
				case UpgradeType.DISPENSER_COMBO_PROPA:
					if (dispenser.ComboPropagation < Constants.UpgradeData.dispenserComboPropaPrice.Length)
					{
						dispenser.ComboPropagation++;
					}
					break;
				case UpgradeType.MUSEUM:
					if (museum.MuseumLevel < Constants.UpgradeData.museumUpgradePrice.Length)
					{
						museum.MuseumLevel++;
					}
					break;
				case UpgradeType.MUSEUM_AUTO:
					if (museum.OptimizeLevel < Constants.UpgradeData.museumAutoPrice.Length)
					{
						museum.OptimizeLevel++;
					}
					break;
				case UpgradeType.RITUAL_BOOST:
					if (ritual.CurrentBoostLevel < Constants.UpgradeData.ritualProbaUpgradePrice.Length)
					{
						ritual.CurrentBoostLevel++;
					}
					break;
				case UpgradeType.RITUAL_DISCOUNT:
					if (ritual.CurrentDiscountLevel < Constants.UpgradeData.ritualDiscountUpgradePrice.Length)
					{
						ritual.CurrentDiscountLevel++;
					}
					break;
				case UpgradeType.STORAGE_NUMBER:
					if (StorageLevel < Constants.UpgradeData.storageUpgradePrice.Length)
					{
						// StorageLevel's setter also recomputes storageNumber from storageNumbers.
						// The loop below relies on that to know how many boxes to create.
						StorageLevel++;
						//generate boxes
						while (storageNumber > boxes.Count)
						{
							// New boxes are numbered from the current count. For example, going
							// from 2 to 4 boxes adds "Box N.3" and "Box N.4". Boxes are never
							// removed, even if storageNumber drops.
							boxes.Add(new StorageBox("Box N." + (boxes.Count + 1).ToString()));
						}

					}
					break;
				case UpgradeType.STORAGE_SIZE:
					if (optionnalIndex >= 0 && optionnalIndex < storageNumber)
					{
						if (boxes[optionnalIndex].SizeLevel < Constants.UpgradeData.storageSizeUpgradePrice.Length)
						{
							boxes[optionnalIndex].SizeLevel++;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Is player able to buy the next upgrade?
		/// </summary>
		/// <param name="upgrade"></param>
		/// <param name="optionnalIndex"></param>
		/// <returns></returns>
		public bool CanBuyNextUpgrade(UpgradeType upgrade, int optionnalIndex = 0)
		{
			double price = GetNextUpgradePrice(upgrade, optionnalIndex);
			// Requiring price > 0 treats the -1 sentinel from GetNextUpgradePrice (max level or
			// bad index) as not buyable. It also blocks any upgrade whose table price is zero.
			if (price > 0 && CanBuy(price))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The player try to buy the next level, return the amount spent and get the new level
		/// </summary>
		/// <param name="upgrade"></param>
		/// <param name="optionnalIndex"></param>
		/// <returns></returns>
		public double BuyNextUpgrade(UpgradeType upgrade, int optionnalIndex = 0)
		{
			// The price is read before the purchase. It is returned even when nothing was bought,
			// so callers get -1 at max level, or the unpaid price when money is short, and must
			// check CanBuyNextUpgrade themselves to tell a purchase from a refusal.
			double price = GetNextUpgradePrice(upgrade, optionnalIndex);
			if (CanBuyNextUpgrade(upgrade, optionnalIndex))
			{
				// Money is taken before the level goes up. Each GetNextUpgrade branch repeats the
				// same bound as GetNextUpgradePrice, so a price above zero always means the level
				// step will happen.
				AddMoney(-price);
				GetNextUpgrade(upgrade, optionnalIndex);
			}
			return price;
		}

		/// <summary>
		/// Return the next number of knight that can be buy
		/// </summary>
		/// <returns></returns>
		public int GetNextMultiBuy()
		{
			return dispenser.NextMultiBuy();
		}

		/// <summary>
		/// Return the upper bound of the next auto sell (like 1,2,3, 5 , etc)
		/// </summary>
		/// <returns></returns>
		public double GetNextAutoSell()
		{
			return dispenser.NextAutoSell();
		}


		/// <summary>
		/// Return the list of the knight part that can be upgraded
		/// </summary>
		/// <returns></returns>
		public List<KnightPartEnum> GetRitualList()
		{
			return ritual.GetUpgradeList();
		}

		/// <summary>
		/// Get ritual knight probability
		/// </summary>
		/// <param name="partType"></param>
		/// <param name="level"></param>
		/// <returns></returns>
		public int GetRitualProbability(KnightPartEnum partType, int level)
		{
			return ritual.GetUpgradeProbability(partType, level);
		}

		/// <summary>
		/// Get the price of the ritual
		/// </summary>
		/// <param name="partType"></param>
		/// <param name="level"></param>
		/// <returns></returns>
		public double GetRitualPrice(KnightPartEnum partType, int level)
		{
			return ritual.GetUpgradePrice(partType, level);
		}

		/// <summary>
		/// Start the ritual and return true if the ritual succeed -- change the owned knight
		/// </summary>
		public GameErrors StartRitual(KnightPartEnum partType, int level, out bool success, out double price)
		{
			price = 0f;
			success = false;
			// Knights must be placed before a part is chosen. Both checks run before the price is
			// read, so a refused ritual always reports price 0.
			if (!ritual.RitualReady)
			{
				return GameErrors.MISSING_KNIGHT;
			}
			else if (partType == KnightPartEnum.NONE)
			{
				return GameErrors.NO_RITUAL;
			}
			price = GetRitualPrice(partType, level);
			if (CanBuy(price))
			{
				//Manage Upgrade
				//Upgrade the knight part
				success = ritual.UpgradePart(partType, level);
				//increase the amount
				AddMoney(-1 * price);
				return GameErrors.NO_ERROR;
			}
			return GameErrors.NO_MONEY;
		}

		#endregion


		/// <summary>
		/// Save the player data, at most once every 5 seconds
		/// </summary>
		public void SaveData()
		{
			DateTime now = DateTime.Now;
			// The save only happens when more than 5 seconds have passed since LastSaveDate. On a
			// fresh player LastSaveDate is DateTime's default value, so the first call always
			// saves. Calls inside the window are dropped, not queued, so the last change before a
			// quiet period may stay unsaved until the next call.
			if ((now - LastSaveDate).TotalSeconds > 5)
			{
				// LastSaveDate is updated before Save, so it is written into the save itself and
				// the throttle carries over across sessions.
				LastSaveDate = now;
				Utils.SaveManager.Save(this);
			}
		}
	}
}
