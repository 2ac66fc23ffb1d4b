/*
 * Runs the game's top-level flow: on startup it loads the player, fetches the child scenes and UI
 * panels, connects their signals to its own handlers and slides the couch scene in. One shared
 * Tween drives both the horizontal scene slides and the vertical panel slides, and its completion
 * clears the transitionning flag that ChangeScene, swipes and the panel-opening handlers check
 * before acting. currentScene, currentActiveUI and currentPopUpState together decide where clicks,
 * swipes and pop-up answers go, so any handler that opens or closes a panel must update
 * currentActiveUI to match. Purchases, placements and knight data go through
 * Classes.Player.Instance, and player data is saved on each timer tick and on focus loss, pause,
 * quit or back requests.
 */
using Godot;
using System;

public class GameManager : Node
{
	/// <summary>
	/// Starts as NONE, so the first ChangeScene call from _Ready can never be rejected as a request
	/// for the scene already shown.
	/// </summary>
	private Enums.SceneListEnum currentScene = Enums.SceneListEnum.NONE;
	/// <summary>
	/// Template instance that is never added to the tree; FloatMoney duplicates it for each
	/// floating amount.
	/// </summary>
	private FloatingMoney floatingMoneyScene;
	/// <summary>
	/// Duration in seconds of every scene and panel tween.
	/// </summary>
	private float transitionTime = 0.5f;
	/// <summary>
	/// While a CHOICE, FILTER or BOX_LIST pop-up waits for its answer this stays non-NONE, and
	/// StartPopUp drops any other request until the answer handler resets it.
	/// </summary>
	private Enums.PopUpTypeEnum currentPopUpState = Enums.PopUpTypeEnum.NONE;
	private KnightScript storageKnight;
	private MoneyScript uIMoney;
	private StorageScript storageManager;
	private PopUpScript popUpManager;
	private ListPopUpScript listPopUpManager;
	private FilterPopUpScript filterPopUpManager;
	private CardScript cardUIScript;
	private CouchScript couchScene;
	private DispenserScript dispenserScene;
	private CapsuleLaunch capsuleDrawUI;
	private MuseumScript museumScene;
	private UpgradeScript upgradeUIScript;
	private RitualManager ritualScript;

	private TextureButton storageButton;
	private TextureButton museumButton;
	private TextureButton couchButton;
	private TextureButton dispenserButton;
	private TextureButton upgradeButton;
	private TextureButton ritualButton;
	private TextureButton cardButton;
	private TextureButton cardCancelButton;
	private TextureRect cardIcon;

	[Signal]
	delegate void TouchDragSignal(Vector2 direction);
	/// <summary>
	/// Position of the left-button press; the release position minus this gives the drag vector.
	/// </summary>
	private Vector2 touchStart;
	private Tween sceneTween;
	/// <summary>
	/// The scene sliding in; it becomes lastSceneNode on the next accepted change.
	/// </summary>
	private Node2D currentSceneNode;
	/// <summary>
	/// The scene sliding out, hidden by EndSceneTransition once the tween finishes.
	/// </summary>
	private Node2D lastSceneNode;
	private Timer mainTimer;
	private Panel blackPanel;
	private Panel inputPanel;
	/// <summary>
	/// Set by the last swipe and kept, so scene changes made with the buttons slide the same way as
	/// the last swipe did; true means the new scene enters from the right.
	/// </summary>
	private bool leftTransition = false;
	/// <summary>
	/// Names the overlay that owns input; PanelClicked, SwipeScene, PopUpAnswer and
	/// EndSceneTransition branch on it.
	/// </summary>
	private Enums.UIWindowType currentActiveUI = Enums.UIWindowType.NONE;
	/// <summary>
	/// True from the start of any tween until tween_all_completed reaches EndSceneTransition.
	/// </summary>
	private bool transitionning = false;
	/// <summary>
	/// Set only through StopTransition; blocks ChangeScene but not storage paging.
	/// </summary>
	private bool cantTransition = false;

	/// <summary>
	/// Slot or list index of the knight on the card; PlaceKnight, RecoverKnight and
	/// UpdateKnightSellStatus act on it.
	/// </summary>
	private int activeKnightIndex = 0;
	/// <summary>
	/// Sell mark being edited for a capsule knight; player data changes only when
	/// UpdateKnightSellStatus runs.
	/// </summary>
	private bool activeKnightFlag;

	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		// Must come first, because SetMoneyPanel and LoadSceneData below use
		// Classes.Player.Instance.
		Classes.Player.LoadInstance();
		Connect("TouchDragSignal", this, nameof(SwipeDetected));

		sceneTween = GetNode<Tween>("SceneTween");
		// This signal fires after scene slides and panel slides alike, so EndSceneTransition ends
		// both kinds.
		sceneTween.Connect("tween_all_completed", this, nameof(EndSceneTransition));

		dispenserScene = GetNode<DispenserScript>("Dispenser");

		couchScene = GetNode<CouchScript>("Couch");

		ritualScript = GetNode<RitualManager>("Ritual");
		ritualScript.Connect("KnightSelection", this, nameof(ShowKnight));
		ritualScript.Connect("FloatMoneyPaid", this, nameof(FloatMoney));
		ritualScript.Connect("ShowPopUp", this, nameof(StartPopUp));
		// The ritual passes its flag on to StopTransition, which locks scene changes and hides the
		// navigation buttons while the flag is true.
		ritualScript.Connect("RitualStarting", this, nameof(StopTransition));

		museumScene = GetNode<MuseumScript>("Museum");
		museumScene.Connect("FloatMoneyPiggy", this, nameof(FloatMoney));
		museumScene.Connect("KnightSelection", this, nameof(ShowKnight));

		popUpManager = GetNode<PopUpScript>("Pop-Up");
		popUpManager.Connect("PopUpAnswer", this, nameof(PopUpAnswer));

		listPopUpManager = GetNode<ListPopUpScript>("List-Pop-Up");
		listPopUpManager.Connect("ListAnswer", this, nameof(ListPopUpAnswer));

		filterPopUpManager = GetNode<FilterPopUpScript>("Filter-Pop-Up");
		filterPopUpManager.Connect("FilterPopUpAnswer", this, nameof(FilterAnswer));

		uIMoney = GetNode<MoneyScript>("MoneyUI");

		cardUIScript = GetNode<CardScript>("CardControl");
		cardUIScript.MarginBottom = 0;
		cardUIScript.MarginTop = 0;
		cardUIScript.HideCard();

		storageManager = GetNode<StorageScript>("StorageUI");
		storageManager.Connect("FloatMoneyWon", this, nameof(FloatMoney));
		storageManager.Connect("StorageClosing", this, nameof(StorageClosed));
		storageManager.Connect("ShowingKnight", this, nameof(ShowKnight));
		storageManager.Connect("PlacingKnight", this, nameof(PlaceKnight));
		storageManager.Connect("ShowPopUp", this, nameof(StartPopUp));

		capsuleDrawUI = GetNode<CapsuleLaunch>("CapsuleOpener");
		capsuleDrawUI.Connect("DrawClosing", this, nameof(MultiDrawClosed));
		capsuleDrawUI.Connect("ShowKnightCard", this, nameof(ShowKnight));

		upgradeUIScript = GetNode<UpgradeScript>("UpgradeUI");
		upgradeUIScript.Connect("FloatMoneyLost", this, nameof(FloatMoney));
		upgradeUIScript.Connect("UpgradeClosing", this, nameof(UpgradeClosed));
		upgradeUIScript.Connect("ButtonHelp", this, nameof(UpgradeHelp));
		upgradeUIScript.Connect("ButtonUpgrade", this, nameof(UpgradeBuy));
		upgradeUIScript.Connect("UpgradeDone", this, nameof(UpgradeDone));

		storageButton = GetNode<TextureButton>("StorageButton");
		storageButton.Connect("pressed", this, nameof(ShowStorage));
		upgradeButton = GetNode<TextureButton>("UpgradeButton");
		upgradeButton.Connect("pressed", this, nameof(ShowUpgrade));

		museumButton = GetNode<TextureButton>("MuseumButton");
		// The bound array supplies the scene value as ChangeScene's argument when the button is
		// pressed.
		museumButton.Connect("pressed", this, nameof(ChangeScene), new Godot.Collections.Array() { Enums.SceneListEnum.MUSEUM });

		couchButton = GetNode<TextureButton>("CouchButton");
		couchButton.Connect("pressed", this, nameof(ChangeScene), new Godot.Collections.Array() { Enums.SceneListEnum.COUCH });

		dispenserButton = GetNode<TextureButton>("DispenserButton");
		dispenserButton.Connect("pressed", this, nameof(ChangeScene), new Godot.Collections.Array() { Enums.SceneListEnum.DISPENSER });

		ritualButton = GetNode<TextureButton>("RitualButton");
		ritualButton.Connect("pressed", this, nameof(ChangeScene), new Godot.Collections.Array() { Enums.SceneListEnum.RITUAL });

		cardButton = GetNode<TextureButton>("CardButton");
		cardButton.Connect("pressed", this, nameof(CardButtonClick));

		cardCancelButton = GetNode<TextureButton>("CardCancelButton");
		cardCancelButton.Connect("pressed", this, nameof(CardCancelButtonClick));

		cardIcon = GetNode<TextureRect>("CardButton/CardIcon");

		storageKnight = GetNode<KnightScript>("StorageKnight");

		blackPanel = GetNode<Panel>("BlackBackground");

		inputPanel = GetNode<Panel>("InputCatcher");
		// The catcher takes a single click: PanelClicked hides it on the first left press.
		inputPanel.Connect("gui_input", this, nameof(PanelClicked));

		mainTimer = GetNode<Timer>("MainTimer");
		mainTimer.Connect("timeout", this, nameof(TimerTimeOut));

		// Loaded once here; the instance serves only as the source for duplication.
		floatingMoneyScene = ResourceLoader.Load<PackedScene>(Constants.ResourcePaths.floatingCoinScene).Instance<FloatingMoney>();
		
		Classes.Player.Instance.SetMoneyPanel(uIMoney);
		
		// Navigation buttons are shown and card buttons hidden, then the couch slides in alone
		// because lastSceneNode is still null, and the museum, ritual and dispenser receive the
		// player's data.
		ShowGeneralButtons(true);
		ShowCardButtons(false,Enums.KnightDisplayModes.STORAGE);
		ChangeScene(Enums.SceneListEnum.COUCH);
		LoadSceneData();
	}
	/// <summary>
	/// Pushes the loaded player state into the museum, the ritual and the dispenser.
	/// </summary>
	private void LoadSceneData()
	{
		Classes.Player.Instance.UpdateMuseum(museumScene);
		Classes.Player.Instance.UpdateRitual(ritualScript);
		dispenserScene.UpdateData();
	}
	/// <summary>
	/// Each of these four notifications saves player data.
	/// </summary>
	public override void _Notification(int what)
	{
		switch(what)
		{
			case NotificationWmFocusOut:
			case NotificationWmQuitRequest:
			case NotificationWmGoBackRequest:
			case NotificationAppPaused:
				Classes.Player.Instance.SaveData();
				break;
		}
	}
	// Scene Management
	public void ChangeScene(Enums.SceneListEnum newScene)
	{
		// Requests for the scene already shown are ignored. Requests are also ignored while a
		// slide runs, and while cantTransition is set by StopTransition, for example while a
		// capsule is being dispensed or a ritual is starting.
		if(newScene != currentScene && !cantTransition && !transitionning)
		{
			// The card is hidden on every accepted change; only the dispenser shows it again, and
			// only when its knight is ready.
			cardUIScript.HideCard();
			lastSceneNode= currentSceneNode;
			switch(newScene)
			{
				case Enums.SceneListEnum.COUCH:
					currentSceneNode = couchScene;
					break;
				case Enums.SceneListEnum.DISPENSER:
					currentSceneNode = dispenserScene;
					if( dispenserScene.KnightIsReady )
					{
						cardUIScript.ShowCard();
					}
					break;
				case Enums.SceneListEnum.MUSEUM:
					// The museum is refreshed before it slides in.
					museumScene.UpdateData();
					currentSceneNode = museumScene;
					break;
				case Enums.SceneListEnum.RITUAL:
					currentSceneNode = ritualScript;
					break;
			}
			currentScene = newScene;
			LauchSceneTransition();
		}
	}
	/// <summary>
	/// Tweens the storage panel's rect_min_size from (0,0) to (1,1) over transitionTime; because
	/// EndSceneTransition then clears transitionning, further swipes wait out the page change.
	/// </summary>
	private void LaunchUITransition()
	{
		transitionning = true;
		sceneTween.RemoveAll();
		sceneTween.InterpolateProperty(storageManager, "rect_min_size", Vector2.Zero,Vector2.One,transitionTime,Tween.TransitionType.Back, Tween.EaseType.Out);
		sceneTween.Start();
	}
	/// <summary>
	/// Slides both scenes by one screen width of 1080. With leftTransition true, direction is 1, so
	/// the old scene moves from x 0 to -1080 and the new one from 1080 to 0. With false, both signs
	/// flip.
	/// </summary>
	private void LauchSceneTransition()
	{
		float direction = 1.0f;
		
		if(!leftTransition)
		{
			direction = -1.0f;
		}
		
		currentSceneNode.Position = new Vector2(-1080,0);
		currentSceneNode.Visible = true;
		
		// Drops any queued tween so that only the slides below run and end this transition.
		sceneTween.RemoveAll();

		// lastSceneNode is null only on the first accepted change, which comes from _Ready.
		if(lastSceneNode != null)
		{
			sceneTween.InterpolateProperty(lastSceneNode, "position", Vector2.Zero,new Vector2(-1080 * direction,0),transitionTime,Tween.TransitionType.Back, Tween.EaseType.Out);
		}
		sceneTween.InterpolateProperty(currentSceneNode, "position", new Vector2(1080 * direction,0), Vector2.Zero,transitionTime,Tween.TransitionType.Back, Tween.EaseType.Out);
		
		transitionning = true;
		sceneTween.Start();
	}
	/// <summary>
	/// Runs after every completed tween, panel slides included; hiding an already hidden scene
	/// again has no effect.
	/// </summary>
	private void EndSceneTransition()
	{
		transitionning = false;
		if(lastSceneNode != null)
		{
			lastSceneNode.Visible = false;
		}
		// The capsule draw starts once the capsule panel has finished sliding in; MultiDrawClosed
		// resets currentActiveUI before its closing slide ends, so that completion draws nothing.
		if(currentActiveUI == Enums.UIWindowType.MULTIPLE_DRAW)
		{
			capsuleDrawUI.DrawCapsules();
		}
	}
	/// <summary>
	/// A left-button drag, from press to release, is sent as TouchDragSignal.
	/// </summary>
	public override void _Input(InputEvent inputEvent)
	{
		// Every left release emits the signal, taps included; SwipeDetected ignores the short
		// ones.
		if(inputEvent is InputEventMouseButton && (inputEvent as InputEventMouseButton).ButtonIndex == (int)ButtonList.Left)
		{
			if(inputEvent.IsPressed())
			{
				touchStart = (inputEvent as InputEventMouseButton).Position;
			}
			else
			{
				EmitSignal("TouchDragSignal", (inputEvent as InputEventMouseButton).Position - touchStart);
			}
		}
	}
	/// <summary>
	/// Example: a drag of (-120, 10) has a length of about 120.4, which is above 50, and its x is
	/// negative, so leftTransition becomes true and the next scene is chosen. A tap of length 0 is
	/// ignored, and an x of exactly 0 counts as a left swipe.
	/// </summary>
	public void SwipeDetected(Vector2 direction)
	{
		if(!transitionning)
		{
			if(direction.Length() > 50)
			{
				if(direction.x>0)
				{
					leftTransition = false;
				}
				else
				{
					leftTransition = true;
				}
				SwipeScene();
			}
		}
	}
	public void SwipeScene()
	{
		// While storage is open, a swipe pages through storage instead of changing the scene.
		if(currentActiveUI == Enums.UIWindowType.STORAGE)
		{
			LaunchUITransition();
			storageManager.ChangeStorage(leftTransition);
		}
		else
		{
			if(leftTransition)
			{
				// Relies on the scene values running consecutively from COUCH to RITUAL. The order
				// wraps, so a left swipe on RITUAL goes to COUCH and a right swipe on COUCH goes
				// to RITUAL.
				if(currentScene < Enums.SceneListEnum.RITUAL)
				{
					ChangeScene(currentScene + 1);
				}
				else
				{
					ChangeScene(Enums.SceneListEnum.COUCH);
				}
			}
			else
			{
				if(currentScene > Enums.SceneListEnum.COUCH)
				{
					ChangeScene(currentScene - 1);
				}
				else
				{
					ChangeScene(Enums.SceneListEnum.RITUAL);
				}
			}
		}
	}
	/// <summary>
	/// In the museum or ritual the button exchanges the knight in the slot; in the dispenser it
	/// toggles the sell mark shown by the CAPSULE card mode.
	/// </summary>
	public void CardButtonClick()
	{
		switch(currentScene)
		{
			case Enums.SceneListEnum.MUSEUM:
			case Enums.SceneListEnum.RITUAL:
				ReplaceKnight();
				break;
			case Enums.SceneListEnum.DISPENSER:
				UnSellKnight();
				break;
		}
	}
	public void CardCancelButtonClick()
	{
		RecoverKnight();
	}
	/// <summary>
	/// Slides a panel vertically by moving both margins between 2000 and 0. It does not call
	/// RemoveAll, so its tweens can run alongside others already queued.
	/// </summary>
	private void LaunchUITransition(bool show, Control uiToShow)
	{
		transitionning = true;
		float topInitial;
		float topFinal;

		if(show)
		{
			topInitial = 2000.0f;
			topFinal = 0.0f;	
		}
		else
		{
			topInitial = 0.0f;
			topFinal = 2000.0f;
		}
		
		uiToShow.MarginTop = topInitial;
		uiToShow.MarginBottom = topInitial;
		// When hiding, visible is tweened from true to false over the slide; when showing, the
		// panel is made visible at once so the slide-in can be seen.
		if(!show)
		{
			sceneTween.InterpolateProperty(uiToShow,"visible", true, false, transitionTime, Tween.TransitionType.Linear, Tween.EaseType.In);
		}
		else
		{
			uiToShow.Visible =true;
		}
		sceneTween.InterpolateProperty(uiToShow,"margin_top", topInitial,topFinal,transitionTime,Tween.TransitionType.Back, Tween.EaseType.Out);
		sceneTween.InterpolateProperty(uiToShow,"margin_bottom", topInitial,topFinal,transitionTime,Tween.TransitionType.Back, Tween.EaseType.Out);
		sceneTween.Start();
	}
	/// <summary>
	/// Affects only the navigation buttons; the card buttons are handled by ShowCardButtons.
	/// </summary>
	private void ShowGeneralButtons(bool show)
	{
		storageButton.Visible = show;
		upgradeButton.Visible = show;
		couchButton.Visible = show;
		dispenserButton.Visible = show;
		museumButton.Visible = show;
		ritualButton.Visible = show;
	}
	/// <summary>
	/// CAPSULE shows one centred button with a sell or unsell icon. RITUAL and MUSEUM show an
	/// exchange button and a cancel button side by side.
	/// </summary>
	private void ShowCardButtons(bool show, Enums.KnightDisplayModes mode = Enums.KnightDisplayModes.STORAGE)
	{
		switch(mode)
		{
			case Enums.KnightDisplayModes.CAPSULE:
				cardCancelButton.Visible = false;
				cardButton.Visible = show;
				cardButton.AnchorLeft = 0.43f;
				cardButton.AnchorRight = 0.57f;
				// A true flag shows sellIcon and a false flag shows unSellIcon.
				if(activeKnightFlag)
				{
					cardIcon.Texture = GD.Load<Texture>(Constants.ResourcePaths.sellIcon);
				}
				else
				{
					cardIcon.Texture = GD.Load<Texture>(Constants.ResourcePaths.unSellIcon);
				}
				break;
			case Enums.KnightDisplayModes.RITUAL:
			case Enums.KnightDisplayModes.MUSEUM:
				cardCancelButton.Visible = show;
				cardButton.Visible = show;
				cardButton.AnchorLeft = 0.30f;
				cardButton.AnchorRight = 0.44f;
				cardIcon.Texture = GD.Load<Texture>(Constants.ResourcePaths.exchangeIcon);
				break;
			// Any other mode, STORAGE included, hides both buttons whatever show is, so callers
			// pass STORAGE to hide them.
			default:
				cardButton.Visible = false;
				cardCancelButton.Visible = false;
				break;
		}
	}
	/// <summary>
	/// Only the local flag and the icon change here.
	/// </summary>
	public void UnSellKnight()
	{
		activeKnightFlag = !activeKnightFlag;
		ShowCardButtons(true,Enums.KnightDisplayModes.CAPSULE);
	}
	/// <summary>
	/// Saves the edited mark for activeKnightIndex into player data and passes it to the capsule
	/// panel.
	/// </summary>
	public void UpdateKnightSellStatus()
	{
		Classes.Player.Instance.MarkKnightForSell(activeKnightIndex, activeKnightFlag);
		capsuleDrawUI.UpdateCapsule(activeKnightFlag);
	}

	// Button Click Management
	// Multiple Draw
	public void MultiDrawClosed()
	{
		// The returned amount floats up from (540,1800) only when it is positive.
		double newMoney = Classes.Player.Instance.ManagePurchasedKnights();
		if(newMoney > 0)
		{
			FloatMoney(new Vector2(540,1800),newMoney,false);			
		}
		
		LaunchUITransition(false, capsuleDrawUI);
		ShowGeneralButtons(true);
		currentActiveUI = Enums.UIWindowType.NONE;
	}
	/// <summary>
	/// The quantity is read as a CapsuleDrawSizes value, and any unlisted value falls back to a
	/// single purchase through DispenserClicked. Example: DRAW_25 gives 25, CanBuyKnight checks 25,
	/// and on success 25 knights are bought and -25 floats at (970,65).
	/// </summary>
	public void ShowMultiDraw(int quantity)
	{
		if(!transitionning)
		{
			int purchaseCount = 0;
			switch((Enums.CapsuleDrawSizes)quantity)
			{
				case Enums.CapsuleDrawSizes.DRAW_5:
					purchaseCount = 5;
					break;
				case Enums.CapsuleDrawSizes.DRAW_10:
					purchaseCount = 10;
					break;
				case Enums.CapsuleDrawSizes.DRAW_25:
					purchaseCount = 25;
					break;
				case Enums.CapsuleDrawSizes.DRAW_50:
					purchaseCount = 50;
					break;
				case Enums.CapsuleDrawSizes.DRAW_100:
					purchaseCount = 100;
					break;
				default:
					DispenserClicked();
					break;
			}
			if(purchaseCount > 0)
			{
				Enums.GameErrors canBuy = Classes.Player.Instance.CanBuyKnight(purchaseCount);
				// Error values not listed here do nothing.
				switch(canBuy)
				{
					case Enums.GameErrors.NO_ERROR:
						ShowGeneralButtons(false);
						currentActiveUI = Enums.UIWindowType.MULTIPLE_DRAW;
						// The bought knights go to the panel now, and the draw starts when the
						// slide-in completes.
						capsuleDrawUI.SetDrawParameters((Enums.CapsuleDrawSizes)quantity, Classes.Player.Instance.BuyKnights(purchaseCount));
						FloatMoney(new Vector2(970,65),-1 * purchaseCount,true);
						LaunchUITransition(true, capsuleDrawUI);
						break;
					case Enums.GameErrors.NO_MONEY:
						StartPopUp(Enums.PopUpTypeEnum.ERROR,"CANT_BUY_KNIGHT");
						break;
					case Enums.GameErrors.NO_SPACE:
						StartPopUp(Enums.PopUpTypeEnum.ERROR,"NOT_ENOUGH_SPACE");
						break;
				}
			}
		}
	}

	// Upgrade
	public void ShowUpgrade()
	{
		if(!transitionning)
		{
			ShowGeneralButtons(false);
			currentActiveUI = Enums.UIWindowType.UPGRADE;
			upgradeUIScript.ShowWindow();
			LaunchUITransition(true, upgradeUIScript);
		}
	}
	public void UpgradeClosed()
	{
		LaunchUITransition(false, upgradeUIScript);
		ShowGeneralButtons(true);
		currentActiveUI = Enums.UIWindowType.NONE;
	}
	public void UpgradeHelp(Enums.UpgradeType uType, int index)
	{
		// The key is built from the enum name, so MUSEUM gives HELP_UPGRADE_MUSEUM; index is not
		// used.
		StartPopUp(Enums.PopUpTypeEnum.ERROR,"HELP_UPGRADE_"+uType.ToString());
	}
	public void UpgradeDone(Enums.UpgradeType uType)
	{
		// Refreshes only the scene the upgrade affects; other types refresh nothing.
		switch(uType)
		{
			case Enums.UpgradeType.DISPENSER_SPEED:
			case Enums.UpgradeType.DISPENSER_MULTI:
			case Enums.UpgradeType.DISPENSER_AUTO:
				dispenserScene.UpdateData();
				break;
			case Enums.UpgradeType.MUSEUM:
			case Enums.UpgradeType.MUSEUM_AUTO:
				museumScene.UpdateData();
				break;
			case Enums.UpgradeType.RITUAL_BOOST:
			case Enums.UpgradeType.RITUAL_DISCOUNT:
				ritualScript.UpdatePartList();
				break;
		}
	}
	/// <summary>
	/// An affordable upgrade opens a CHOICE pop-up, and PopUpAnswer forwards its answer to
	/// ConfirmePurchase while currentActiveUI is UPGRADE. In either branch, {money} in the
	/// translated text is replaced by the formatted price.
	/// </summary>
	public void UpgradeBuy(Enums.UpgradeType uType, int index)
	{
		double price = Classes.Player.Instance.GetNextUpgradePrice(uType,index);
		if(Classes.Player.Instance.CanBuyNextUpgrade(uType,index))
		{
			string msg = Tr("UPGRADE_CONFIRM");
			msg = msg.Replace("{money}",Utils.BigNumbers.GetText(price));
			StartPopUp(Enums.PopUpTypeEnum.CHOICE,msg);
		}
		else
		{
			string msg = Tr("CANT_UPGRADE");
			msg = msg.Replace("{money}",Utils.BigNumbers.GetText(price));
			StartPopUp(Enums.PopUpTypeEnum.ERROR,msg);
		}
	}
	
	// Storage
	public void ShowStorage()
	{
		if(!transitionning)
		{
			ShowGeneralButtons(false);
			currentActiveUI = Enums.UIWindowType.STORAGE;
			// Opens in BASIC mode, whereas ReplaceKnight opens storage in MUSEUM mode.
			storageManager.ShowStorage(Enums.StorageModeEnum.BASIC);
			LaunchUITransition(true, storageManager);
		}
	}
	/// <summary>
	/// Runs on the storage panel's StorageClosing signal and restores the normal view.
	/// </summary>
	public void StorageClosed()
	{
		LaunchUITransition(false, storageManager);
		ShowGeneralButtons(true);
		currentActiveUI = Enums.UIWindowType.NONE;
	}

	// Knight Scene Management
	public void ShowKnight(int index, Enums.KnightDisplayModes mode)
	{
		// Card requests that arrive during a tween are ignored. What index means depends on the
		// mode: a ritual or museum slot, a purchased-list position, or a position in the open box.
		if(transitionning)
		{
			return;
		}
		Classes.Knight objectKnight = null;
		switch(mode)
		{
			case Enums.KnightDisplayModes.RITUAL:
				activeKnightIndex = index;
				ShowGeneralButtons(false);			
				currentActiveUI = Enums.UIWindowType.KNIGHT_CARD;
				objectKnight = Classes.Player.Instance.GetKnightInRitual(index);
				// An empty slot goes straight to the storage picker, and objectKnight stays null,
				// so no card is shown.
				if(objectKnight == null)
				{
					ReplaceKnight(false);
				}
				break;
			case Enums.KnightDisplayModes.MUSEUM:
				activeKnightIndex = index;
				ShowGeneralButtons(false);			
				currentActiveUI = Enums.UIWindowType.KNIGHT_CARD;
				objectKnight = Classes.Player.Instance.GetKnightInMuseum(index);
				if(objectKnight == null)
				{
					ReplaceKnight(false);
				}
				break;
			case Enums.KnightDisplayModes.CAPSULE:
				activeKnightIndex = index;
				objectKnight = Classes.Player.Instance.GetKnightInPurchasedList(index);
				// The toggle starts from the knight's stored mark.
				activeKnightFlag = objectKnight.SellMarked;
				break;
			default:
				// Other modes read from the box open in storage and leave currentActiveUI as it
				// is, so the closing click follows the open overlay.
				objectKnight = Classes.Player.Instance.CurrentBox.GetAt(index);
				break;
		}
		if(objectKnight != null)
		{
			storageKnight.LoadKnight(objectKnight, mode);
			storageKnight.ShowKnight();
			cardUIScript.UpdateCard(objectKnight);
			cardUIScript.ShowCard();
			ShowCardButtons(true, mode);
			// The black backdrop and the input catcher appear together; the next left press closes
			// the card through PanelClicked.
			blackPanel.Visible = true;
			inputPanel.Visible = true;
		}
	}
	/// <summary>
	/// Leaves inputPanel and both button sets alone; callers restore them.
	/// </summary>
	public void HideKnight()
	{
		storageKnight.HideKnight();
		cardUIScript.HideCard();
		blackPanel.Visible = false;
	}
	public void PanelClicked(InputEvent clickEvent)
	{
		if(clickEvent is InputEventMouseButton && clickEvent.IsPressed() && (clickEvent as InputEventMouseButton).ButtonIndex == (int)ButtonList.Left )
		{
			inputPanel.Visible = false;
			switch(currentActiveUI)
			{
				case Enums.UIWindowType.NONE:
					// With no overlay open in the dispenser, the click goes to ManageDispenser,
					// which buys a capsule or discards the ready knight depending on the
					// dispenser's state.
					if(currentScene == Enums.SceneListEnum.DISPENSER)
					{
						ManageDispenser();
					}
					break;
				case Enums.UIWindowType.STORAGE:
					HideKnight();
					break;
				case Enums.UIWindowType.MULTIPLE_DRAW:
					ShowCardButtons(false, Enums.KnightDisplayModes.STORAGE);
					HideKnight();
					// The sell mark is saved only after the capsule card closes.
					UpdateKnightSellStatus();
					break;
				case Enums.UIWindowType.KNIGHT_CARD:
					// Closing a slot card returns to the scene with the navigation buttons shown.
					currentActiveUI = Enums.UIWindowType.NONE;
					ShowGeneralButtons(true);
					ShowCardButtons(false, Enums.KnightDisplayModes.STORAGE);
					HideKnight();
					break;
			}
		}
	}
	// Dispenser & Capsule
	public void DispenserClicked()
	{
		// Acts only in the dispenser scene with no overlay open.
		if(currentScene == Enums.SceneListEnum.DISPENSER && currentActiveUI == Enums.UIWindowType.NONE)
		{
			ManageDispenser();
		}
	}
	/// <summary>
	/// Whether the dispenser can open a capsule is checked first; only otherwise is a ready knight
	/// discarded.
	/// </summary>
	private void ManageDispenser()
	{		
		if(dispenserScene.CanOpenCapsule)
		{
			Enums.GameErrors canBuy = Classes.Player.Instance.CanBuyKnight();
			switch(canBuy)
			{
				case Enums.GameErrors.NO_ERROR:
					Classes.Knight newKnight = Classes.Player.Instance.BuyKnight();
					if(newKnight != null)
					{
						// Scene changes stay locked and navigation stays hidden until the discard
						// branch below unlocks them.
						StopTransition(true);
						cardUIScript.UpdateCard(newKnight);
						FloatMoney(new Vector2(970,65),-1,true);
						dispenserScene.InsertCoin(newKnight);						
					}
					break;
				case Enums.GameErrors.NO_MONEY:
					StartPopUp(Enums.PopUpTypeEnum.ERROR,"CANT_BUY_KNIGHT");
					break;
				case Enums.GameErrors.NO_SPACE:
					StartPopUp(Enums.PopUpTypeEnum.ERROR,"NOT_ENOUGH_SPACE");
					break;
			}
		}
		else if(dispenserScene.KnightIsReady)
		{
			StopTransition(false);
			cardUIScript.HideCard();
			dispenserScene.DiscardKnight();
		}
	}
	/// <summary>
	/// Showing inputPanel lets the next click reach PanelClicked and so ManageDispenser.
	/// </summary>
	public void ShowKnightCard()
	{
		storageButton.Visible = false;
		inputPanel.Visible = true;
		cardUIScript.ShowCard();
	}

	// Couch
	public void CouchClicked()
	{
		// Clicks count only while the couch is the current scene.
		if(currentScene == Enums.SceneListEnum.COUCH)
		{
			TouchCouch();
		}
	}
	/// <summary>
	/// DropCoin returns indexes into coinValues. Example: indexes [0, 2] add coinValues[0] and
	/// coinValues[2]. An empty list floats nothing, but the couch still receives the list.
	/// </summary>
	private void TouchCouch()
	{
		System.Collections.Generic.List<int> coinIndexes = Classes.Player.Instance.DropCoin();
		float totalToAdd = 0;

		foreach(int index in coinIndexes)
		{
			totalToAdd+=Constants.GameData.coinValues[index];
		}
		if(totalToAdd>0)
		{
			FloatMoney(new Vector2(970,65),totalToAdd,true);
		}
		couchScene.TouchCouch(coinIndexes);
	}

	// Knight Management (Museum, Ritual)
	public void PlaceKnight(int index)
	{
		// Runs on the storage panel's PlacingKnight signal; index is the storage choice and
		// activeKnightIndex the slot set by ShowKnight. Scenes other than museum and ritual do
		// nothing.
		Classes.Knight newKnight;
		switch(currentScene)
		{	
			case Enums.SceneListEnum.MUSEUM:
				newKnight = Classes.Player.Instance.PlaceKnightInMuseum(index, activeKnightIndex, true);
				if(newKnight != null)
				{
					// The scene is updated only when placement returns a knight, but the slot
					// index is reset either way.
					museumScene.SetKnight(newKnight, activeKnightIndex);
				}
				activeKnightIndex = 0;
				break;
			case Enums.SceneListEnum.RITUAL:
				newKnight = Classes.Player.Instance.PlaceKnightInRitual(index, activeKnightIndex);
				if(newKnight != null)
				{
					ritualScript.SetKnight(newKnight, activeKnightIndex, true);
				}
				activeKnightIndex = 0;
				break;
		}
	}
	/// <summary>
	/// Opens the storage picker for museum and ritual slots alike; hideKnight is false when no card
	/// was shown.
	/// </summary>
	public void ReplaceKnight(bool hideKnight = true)
	{
		inputPanel.Visible = false;
		if(hideKnight)
		{
			HideKnight();
		}
		ShowGeneralButtons(false);
		ShowCardButtons(false,Enums.KnightDisplayModes.STORAGE);
		// Setting STORAGE makes swipes page through storage and sends CHOICE answers to
		// ConfirmSell.
		currentActiveUI = Enums.UIWindowType.STORAGE;
		storageManager.ShowStorage(Enums.StorageModeEnum.MUSEUM);
		LaunchUITransition(true, storageManager);
	}
	public void RecoverKnight()
	{
		switch(currentScene)
		{
			case Enums.SceneListEnum.MUSEUM:
				// An index of -1 sends the slot's knight back to storage; with every box full it
				// stays, so the scene is given what the slot holds now.
				Classes.Player.Instance.PlaceKnightInMuseum(-1, activeKnightIndex, true);
				museumScene.SetKnight(Classes.Player.Instance.GetKnightInMuseum(activeKnightIndex), activeKnightIndex);
				break;
			case Enums.SceneListEnum.RITUAL:
				Classes.Player.Instance.PlaceKnightInRitual(-1, activeKnightIndex);
				ritualScript.SetKnight(Classes.Player.Instance.GetKnightInRitual(activeKnightIndex), activeKnightIndex, true);
				break;
		}
		// In every scene this closes the card and returns to the normal view.
		inputPanel.Visible = false;
		HideKnight();
		currentActiveUI = Enums.UIWindowType.NONE;
		ShowGeneralButtons(true);
		ShowCardButtons(false,Enums.KnightDisplayModes.STORAGE);
	}
	// Pop UP
	public void StartPopUp(Enums.PopUpTypeEnum newState, string popUpMessage, int data = 0)
	{
		// Only one pop-up at a time; a request made while another is pending is dropped.
		if(currentPopUpState == Enums.PopUpTypeEnum.NONE)
		{
			currentPopUpState = newState;
			switch(currentPopUpState)
			{
				case Enums.PopUpTypeEnum.CHOICE:
					popUpManager.ShowWarning(true, true, popUpMessage);
					break;
				case Enums.PopUpTypeEnum.ERROR:
					popUpManager.ShowWarning(false, false, popUpMessage);
					// An ERROR pop-up expects no answer, so its state is released at once.
					currentPopUpState = Enums.PopUpTypeEnum.NONE;
					break;
				case Enums.PopUpTypeEnum.FILTER:
					filterPopUpManager.ShowWindow();
					break;
				case Enums.PopUpTypeEnum.BOX_LIST:
					// The data argument goes to GetBoxAvailable, and an empty result turns into a
					// warning instead of a list.
					System.Collections.Generic.List<int> newBoxList = Classes.Player.Instance.GetBoxAvailable(data, true);
					if(newBoxList.Count > 0)
					{
						listPopUpManager.ShowList (newBoxList);
					}
					else
					{
						popUpManager.ShowWarning(false, false, "NOT_ENOUGH_SPACE_SWITCH");
						currentPopUpState = Enums.PopUpTypeEnum.NONE;
					}
					break;
			}
		}
	}
	/// <summary>
	/// Passes the chosen box to storage and frees the pop-up state.
	/// </summary>
	public void ListPopUpAnswer(int index)
	{
		storageManager.ConfirmBox(index);
		currentPopUpState = Enums.PopUpTypeEnum.NONE;
	}
	/// <summary>
	/// Passes the chosen filter to storage and frees the pop-up state.
	/// </summary>
	public void FilterAnswer(int index)
	{
		storageManager.MarkSelected(index);
		currentPopUpState = Enums.PopUpTypeEnum.NONE;
	}
	/// <summary>
	/// Only CHOICE answers are forwarded, routed by currentActiveUI; the state is cleared in every
	/// case.
	/// </summary>
	public void PopUpAnswer(bool confirm)
	{
		if(currentPopUpState == Enums.PopUpTypeEnum.CHOICE)
		{
			switch(currentActiveUI)
			{
				case Enums.UIWindowType.STORAGE:
					storageManager.ConfirmSell(confirm);
					break;
				case Enums.UIWindowType.UPGRADE:
					upgradeUIScript.ConfirmePurchase(confirm);
					break;
			}
		}
		currentPopUpState = Enums.PopUpTypeEnum.NONE;
	}

	// Other Functions
	public void StopTransition(bool stop)
	{
		// Does not touch transitionning, so a slide already running still finishes.
		cantTransition = stop;
		ShowGeneralButtons(!stop);
	}
	/// <summary>
	/// Each timeout adds museum income and then saves.
	/// </summary>
	public void TimerTimeOut()
	{
		Classes.Player.Instance.GenerateMuseumMoney();
		Classes.Player.Instance.SaveData();
	}
	/// <summary>
	/// Each call adds a new copy of the template as a child at the given position. Spending passes
	/// a negative amount, and the down flag is passed on to StartFloating.
	/// </summary>
	public void FloatMoney(Vector2 position, double amount, bool down = false)
	{
		FloatingMoney objFloater = (FloatingMoney)floatingMoneyScene.Duplicate((int)(DuplicateFlags.Signals | DuplicateFlags.Groups | DuplicateFlags.Scripts));
		AddChild(objFloater);
		objFloater.Position = position;
		objFloater.StartFloating(amount,down);
	}
}
