/*
 * Dispenser holds the dispenser's upgrade levels. Newtonsoft.Json saves and loads them through the
 * private fields marked JsonProperty, which skips the property setters. Speed and maxNumber are
 * looked up from the Constants.UpgradeData tables and are not saved, so UpdateData should run
 * after loading. NextAutoSell and NextMultiBuy step their own saved values through a cycle each
 * time they are called.
 */
using Godot;
using Newtonsoft.Json;

namespace Classes
{
	public class Dispenser
	{
		// private variables
		[JsonProperty]
		private int currentSpeedLevel;
		[JsonProperty]
		private int currentMultiLevel;
		[JsonProperty]
		private int autoLevel;
		[JsonProperty]
		private int comboLevel;
		[JsonProperty]
		private int comboPropagation;

		[JsonProperty]
		private double autoSellLevel;
		[JsonProperty]
		private int multiBuyLevel;

		[JsonIgnore]
		private float speed = 1F;
		[JsonIgnore]
		private int maxNumber = 1;

		// Properties
		[JsonIgnore]
		public double AutoSellLevel
		{
			get
			{
				return this.autoSellLevel;
			}
		}

		[JsonIgnore]
		public int MultiBuyLevel
		{
			get
			{
				return multiBuyLevel;
			}
		}
		[JsonIgnore]
		public int CurrentSpeedLevel
		{
			get
			{
				return currentSpeedLevel;
			} 
			set
			{
				// A negative level, or one past the end of dispenserSpeed, falls back to 0 instead
				// of throwing, so the table lookup below gets an index inside the table.
				if (value >= Constants.UpgradeData.dispenserSpeed.Length || value < 0)
				{
					currentSpeedLevel = 0;
				}
				else
				{
					currentSpeedLevel = value;
				}

				this.speed = Constants.UpgradeData.dispenserSpeed[currentSpeedLevel];
			}
		}
		[JsonIgnore]
		public int AutoLevel
		{
			get
			{
				return autoLevel;
			}
			set
			{
				// The bound is the price table length plus one, so levels run from 0 to that
				// length. For example, with 3 prices, levels 0 to 3 are kept and 4 resets to 0.
				// Level 0 leaves CanAutoSell false.
				if (value >= Constants.UpgradeData.dispenserAutoSellPrice.Length + 1 || value < 0)
				{
					this.autoLevel = 0;
				}
				else
				{
					autoLevel = value;
				}
			}
		}
		[JsonIgnore]
		public int ComboLevel
		{
			get
			{
				return comboLevel;
			}
			set
			{
				if (value >= Constants.UpgradeData.dispenserComboPrice.Length + 1 || value < 0)
				{
					comboLevel = 0;
				}
				else
				{
					comboLevel = value;
				}
			}
		}
		[JsonIgnore]
		public int ComboPropagation
		{
			get
			{
				return comboPropagation;
			}
			set
			{
				if (value >= Constants.UpgradeData.dispenserComboPropaPrice.Length + 1 || value < 0)
				{
					comboPropagation = 0;
				}
				else
				{
					comboPropagation = value;
				}
			}
		}
		[JsonIgnore]
		public int CurrentMultiLevel
		{
			get
			{
				return currentMultiLevel;
			} 
			set
			{
                // The level is clamped the same way, and then maxNumber, read by maxBuyNumber, is
                // refreshed from dispenserBuyNumber.
                if (value >= Constants.UpgradeData.dispenserBuyNumber.Length || value < 0)
                {
                    currentMultiLevel = 0;
                }
                else
                {
                    currentMultiLevel = value;
                }

                this.maxNumber = Constants.UpgradeData.dispenserBuyNumber[currentMultiLevel];
			}
		}

		[JsonIgnore]
		public bool CanAutoSell {
			get {
                if (autoLevel > 0)
				{
					return true;
				}

				return false;
			}
		}

		[JsonIgnore]
		public bool CanCombo {
			get {
                if (comboLevel > 0)
				{
					return true;
				}

				return false;
			}
		}

		[JsonIgnore]
		public bool CanComboPropagate {
			get {
                if (comboPropagation > 0)
				{
					return true;
				}

				return false;
			}
		}

        [JsonIgnore]
        public float CurrentSpeed
        {
            get
            {
                return this.speed;
            }
        }

        [JsonIgnore]
		public int maxBuyNumber {
			get{
				return maxNumber;
			}
		}

        public Dispenser()
		{
            // Going through the setters loads speed and maxNumber from level 0 of their tables,
            // instead of the field defaults 1F and 1.
            this.CurrentMultiLevel = 0;
            this.CurrentSpeedLevel = 0;
            this.AutoLevel = 0;
            this.ComboPropagation = 0;
            this.ComboLevel = 0;
        }

        public void UpdateData()
		{
            // Assigning each property to itself sends the loaded field values back through the
            // setters. This clamps them and recomputes speed and maxNumber.
            this.CurrentMultiLevel = CurrentMultiLevel;
            this.CurrentSpeedLevel = CurrentSpeedLevel;
            this.AutoLevel = AutoLevel;
            this.ComboPropagation = ComboPropagation;
            this.ComboLevel = ComboLevel;
		}


        // gets the next auto sell level
        public double NextAutoSell()
		{
			// The cycle is 0, 1, 10, 100 and so on, up to 100000000000, then back to 0. For
			// example, 10000000000 becomes 100000000000, and the call after that returns 0.
			// Without the auto sell upgrade, the value is forced to 0.
			if (this.CanAutoSell)
			{
                // gets the next sell level
                if (this.autoSellLevel == 0)
				{
                    this.autoSellLevel = 1;
				} else
				{
                    if (this.autoSellLevel < 100000000000)
                    {
                        this.autoSellLevel *= 10;
                    }
					else
                    {
                        this.autoSellLevel = 0;
                    }
                }
            }
            else
			{
                // sets it back to 0;
                this.autoSellLevel = 0;
			}

			return this.autoSellLevel;
		}

        public int NextMultiBuy()
        {
            // The value cycles from 0 up to CurrentMultiLevel and back. For example, with
            // CurrentMultiLevel 2, calls return 1, 2, 0. A stored value above a lowered level
            // resets to 0.
            if (this.multiBuyLevel < this.CurrentMultiLevel)
            {
                this.multiBuyLevel++;
            } else
            {
                this.multiBuyLevel = 0;
            }

            return this.multiBuyLevel;
        }
    }
}
