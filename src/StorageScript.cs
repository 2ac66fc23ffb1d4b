/*
 * Drives the knight storage window: it shows the current box of Player.Instance through a fixed
 * pool of KnightStoragePanel nodes, filters and sorts them, and turns button presses into sell,
 * transfer and mark actions. _Ready must run first, because it loads the mark icons, connects
 * every button and builds the panel pool that SortKnight, SelectAll and the action methods all
 * index. While knights are on screen, selection is held on the panels, and it is handed to the
 * box's knights around each sort so that it follows them. Selling and transferring take two steps:
 * the chosen slot indices are kept in knightList and a popup signal is emitted, then ConfirmSell
 * or ConfirmBox finishes the job with the answer.
 */
using Godot;
using System;
using System.Collections.Generic;
using Classes;
using Enums;

public class StorageScript : Control
{
    /// <summary>
    /// These signals go to the surrounding UI: money float, knight details, placement, popups and
    /// closing. The popup's number argument carries the knight count for the box list and 0
    /// otherwise.
    /// </summary>
    [Signal]
    private delegate void FloatMoneyWon(Vector2 position, double amount, bool down);
    [Signal]
    private delegate void ShowingKnight(int index, KnightDisplayModes mode);
    [Signal]
    private delegate void PlacingKnight(int index);
    [Signal]
    private delegate void ShowPopUp(PopUpTypeEnum type, string message, int number);
    [Signal]
    private delegate void StorageClosing();

    /// <summary>
    /// Set by SetMode. MUSEUM hides every action button, and the mode is also passed on to each
    /// panel.
    /// </summary>
    private StorageModeEnum currentMode;
    /// <summary>
    /// Direction of the rarity sort that the luck button toggles; it also decides whether the arrow
    /// icon is flipped.
    /// </summary>
    private bool ascendingSort = true;
    /// <summary>
    /// Mark icons indexed by the int value of FilterMarkEnum and loaded in _Ready. The mark filter
    /// icon, panel marks and applied marks all read from this array, so its order must follow the
    /// enum.
    /// </summary>
    private Texture[] filterMarktextures;

    /// <summary>
    /// Template instance only. It is not added to the tree; CreatePanels duplicates it for every
    /// slot.
    /// </summary>
    private KnightStoragePanel knightPanelScene;
    private KnightListParent knightListContainer;

    private TextureButton luckFilterButton;
    private TextureRect luckSortArrow;
    private TextureButton rarityFilterButton;
    private TextureRect rarityFilter;
    private TextureButton markFilterButton;
    private TextureRect markFilter;
    private TextureButton sellButton;
    private TextureButton filterButton;
    private TextureButton switchButton;
    private TextureButton selectAllButton;
    private TextureRect selectAllTab;
    private TextureButton closeButton;
    private TextureButton nextLeftButton;
    private TextureButton nextRightButton;
    private Label boxNameLabel;
    private Label boxSizeLabel;
    /// <summary>
    /// Minimum rarity that a knight's best part must reach to be shown. It starts at the enum's
    /// default value.
    /// </summary>
    private RarityEnum currentRarityFilter;
    private FilterMarkEnum currentMarkFilter = FilterMarkEnum.NONE;
    /// <summary>
    /// Mark picked in the filter popup and applied by MarkSelectedPanels.
    /// </summary>
    private FilterMarkEnum currentMarkToDo = FilterMarkEnum.NONE;
    /// <summary>
    /// Slot indices of the pending sell or transfer. They are held between the request and its
    /// answer, then replaced by a new empty list.
    /// </summary>
    private List<int> knightList = new List<int>();

    /// <summary>
    /// True only between SellSelected or SwitchSelected raising a popup and that popup's answer.
    /// ConfirmSell ignores answers while it is false.
    /// </summary>
    private bool confirmationWaiting = false;

    #region godot Functions
    public override void _Ready()
	{
        filterMarktextures = new Texture[Constants.ResourcePaths.filterIcons.Length];
        for (int i = 0; i < filterMarktextures.Length; i++)
        {
            filterMarktextures[i] = ResourceLoader.Load<Texture>(Constants.ResourcePaths.filterIcons[i]);
        }

        boxNameLabel = GetNode<Label>("MainPanel/BoxNameLabel");
        boxSizeLabel = GetNode<Label>("MainPanel/BoxSizeLabel");

        knightListContainer = GetNode<KnightListParent>("MainPanel/VBoxPanel/ScrollContainer/KnightListContainer");
        knightListContainer.SetStorageParent(this);

        luckFilterButton = GetNode<TextureButton>("MainPanel/LuckFilterButton");
        luckFilterButton.Connect("pressed", this, "FilterByLuck");
        luckSortArrow = GetNode<TextureRect>("MainPanel/LuckFilterButton/ArrowIcon");

        rarityFilterButton = GetNode<TextureButton>("MainPanel/RarityFilterButton");
        rarityFilterButton.Connect("pressed", this, "FilterByRarity");
        rarityFilter = GetNode<TextureRect>("MainPanel/RarityFilterButton/RarityIcon");

        markFilterButton = GetNode<TextureButton>("MainPanel/MarkFilterButton");
        markFilterButton.Connect("pressed", this, "FilterByMark");
        markFilter = GetNode<TextureRect>("MainPanel/MarkFilterButton/MarkIcon");
        // Shows the icon for the starting NONE filter.
        markFilter.Texture = filterMarktextures[(int)currentMarkFilter];

        sellButton = GetNode<TextureButton>("MainPanel/SellButton");
        sellButton.Connect("pressed", this, "SellSelected");

        switchButton = GetNode<TextureButton>("MainPanel/SwitchButton");
        switchButton.Connect("pressed", this, "SwitchSelected");

        filterButton = GetNode<TextureButton>("MainPanel/FilterButton");
        filterButton.Connect("pressed", this, "SelectMark");

        selectAllButton = GetNode<TextureButton>("MainPanel/CheckAllButton");
        selectAllButton.Connect("pressed", this, "SelectAll");
        selectAllTab = GetNode<TextureRect>("MainPanel/TabTexture");

        closeButton = GetNode<TextureButton>("MainPanel/CloseButton");
        closeButton.Connect("pressed", this, "CloseStorage");

        nextLeftButton = GetNode<TextureButton>("MainPanel/NextButtonLeft");
        // The bound true or false reaches ChangeStorage as its left argument, so one method serves
        // both arrows.
        nextLeftButton.Connect("pressed", this, "ChangeStorage", new Godot.Collections.Array(true));

        nextRightButton = GetNode<TextureButton>("MainPanel/NextButtonRight");
        nextRightButton.Connect("pressed", this, "ChangeStorage", new Godot.Collections.Array(false));

        // Must be loaded before CreatePanels runs, since CreatePanels duplicates it.
        knightPanelScene = ResourceLoader.Load<PackedScene>(Constants.ResourcePaths.knightStoragePanelScene).Instance<KnightStoragePanel>();
        CreatePanels();
    }
    #endregion
    #region initialization
    /// <summary>
    /// Switches between the full storage and the read-only MUSEUM view, which hides the select-all,
    /// sell, mark and switch controls. The panels must already exist, because the mode is pushed to
    /// each of them.
    /// </summary>
    public void SetMode(StorageModeEnum newMode = StorageModeEnum.BASIC)
    {
        if (newMode == StorageModeEnum.MUSEUM)
        {
            selectAllButton.Visible = false;
            sellButton.Visible = false;
            filterButton.Visible = false;
            selectAllTab.Visible = false;
            switchButton.Visible = false;
        }
        else
        {
            selectAllButton.Visible = true;
            sellButton.Visible = true;
            filterButton.Visible = true;
            selectAllTab.Visible = true;
            switchButton.Visible = true;
        }
        currentMode = newMode;
        SetPanelsMode();
    }

    private void SetPanelsMode()
    {
        for (int i = 0; i < knightListContainer.GetChildCount(); i++)
        {
            // Reaches every pooled panel, whether it is shown or hidden.
            knightListContainer.GetChild<KnightStoragePanel>(i).SetDisplayMode(currentMode);
        }
    }
    
    // create all the node panels that'll be reused
    public void CreatePanels()
    {
        KnightStoragePanel newPanel;
        
        // Fixed pool of reused panels, one per slot of the largest box; SortKnight indexes child i
        // for box slot i, so a box holding more than maxStorageSize would index past the pool.
        for(int i = 0; i < Constants.UpgradeData.maxStorageSize; i++)
        {
            // Signals, groups and scripts are copied so that each duplicate behaves like the
            // template KnightStoragePanel.
            newPanel = (KnightStoragePanel)knightPanelScene.Duplicate((int)(DuplicateFlags.Signals | DuplicateFlags.Groups | DuplicateFlags.Scripts));
            knightListContainer.AddChild(newPanel);
            // Each panel keeps its slot number, which the sell, transfer and mark methods read
            // back as panel.Index.
            newPanel.SetIndex(i);
        }
    }
    #endregion
    
    #region Box Interactions
    /// <summary>
    /// Moves to the previous or next box. It clears every panel selection before sorting, so
    /// SortKnight's reset step has nothing to carry into the new box.
    /// </summary>
    public void ChangeStorage(bool left)
    {
        Player.Instance.SwitchBox(left);
        RefreshBoxInformations();
        selectAllButton.Pressed = false;
        SelectAll();
        SortKnight();
    }

    // unselect all and signal closing
    public void CloseStorage()
    {
        // Pressed is forced off first because SelectAll copies the button state to every panel.
        // The same pairing is how the other methods clear the selection.
        selectAllButton.Pressed = false;
        SelectAll();
        EmitSignal("StorageClosing");
    }

    // set mode and display the current box content
    public void ShowStorage(StorageModeEnum mode = StorageModeEnum.BASIC)
    {
        SetMode(mode);
        RefreshBoxInformations();
        SortKnight();
    }
    // refresh informations about the box
    private void RefreshBoxInformations()
    {
        boxNameLabel.Text = Player.Instance.CurrentBox.Name;
        // Shows the count against the capacity, for example [12/50] for 12 knights in a 50-slot
        // box.
        boxSizeLabel.Text = "["+Player.Instance.CurrentBox.Count+"/"+Player.Instance.CurrentBox.MaxSize+"]";

        // The arrows appear only when there is more than one box to cycle through.
        if (Player.Instance.StorageNumber > 1)
        {
            nextLeftButton.Visible = true;
            nextRightButton.Visible = true;
        }
        else
        {
            nextLeftButton.Visible = false;
            nextRightButton.Visible = false;
        }
        
    }

    // set the panels to the current box number depending on filters
    private void SortKnight()
    {
        // reset panels
        for (int i = 0; i < knightListContainer.GetChildCount(); i++)
        {
            KnightStoragePanel panel = knightListContainer.GetChild<KnightStoragePanel>(i);
            // A visible, selected panel marks its knight as selected in the box before the box is
            // re-sorted. This way the selection follows the knight to its new slot instead of
            // staying on the panel's position.
            if (panel.Visible && panel.isSelected)
            {
                Player.Instance.CurrentBox.SelectAt(i, true);
                
            }
            // Every panel starts hidden; only slots that get a knight and pass the filters are
            // shown again below.
            panel.Visible = false;
            panel.isSelected = false;
        }

        // The luck button actually sorts by rarity, and FlipV turns the arrow for descending
        // order.
        if (ascendingSort)
        {
            Player.Instance.CurrentBox.Sort(KnightSortTypeEnum.RARITY_ASC);
            luckSortArrow.FlipV = false;
        }
        else
        {
            Player.Instance.CurrentBox.Sort(KnightSortTypeEnum.RARITY_DESC);
            luckSortArrow.FlipV = true;
        }
        // Empty slots return null, and their panel stays hidden.
        for (int i = 0; i < Player.Instance.CurrentBox.Count; i++)
        {
            KnightStoragePanel panel = knightListContainer.GetChild<KnightStoragePanel>(i);
            Knight knight = Player.Instance.CurrentBox.GetAt(i);
            
            if(knight != null)
            {
                // Unmarked knights get a null icon, so a mark left on this reused panel from
                // earlier is cleared.
                if (knight.Mark != FilterMarkEnum.NONE)
                {
                    panel.LoadKnight(knight, filterMarktextures[(int)knight.Mark]);
                }
                else
                {
                    panel.LoadKnight(knight, null);
                }
                if (IsKnightVisible(knight))
                {
                    panel.Visible = true;
                    // The knight's Selected flag restores the panel selection captured in the
                    // reset step.
                    if (knight.Selected)
                    {
                        panel.isSelected = true;
                    }
                }
                // The flag is cleared for every knight, shown or not, so a knight hidden by a
                // filter loses its selection.
                knight.Selected = false;
            }
        }
    }

    /// <summary>
    /// A knight is hidden when its highest rarity part is below the rarity filter. The mark filter
    /// then shows every knight for NONE, any marked knight for MAX, and only exact matches for any
    /// other mark.
    /// </summary>
    public bool IsKnightVisible(Knight knightToCheck)
    {
        if(knightToCheck.GetMaxRarityPart() < currentRarityFilter)
        {
            return false;
        }
        switch (currentMarkFilter)
        {
            case FilterMarkEnum.NONE:
                break;
            case FilterMarkEnum.MAX:
                if (knightToCheck.Mark == FilterMarkEnum.NONE)
                {
                    return false;
                }
                break;
            default:
                if (knightToCheck.Mark != currentMarkFilter)
                {
                    return false;
                }
                break;
        }

        return true;
    }
    
    // show knight info or place it in gameboard 
    public void SeeKnight(int index)
    {
        EmitSignal("ShowingKnight", index, KnightDisplayModes.STORAGE);
    }
    /// <summary>
    /// Emits the placement request, then closes the storage, which also clears the selection.
    /// </summary>
    public void PlaceKnight(int index)
    {
        EmitSignal("PlacingKnight", index);
        CloseStorage();
    }

    #endregion

    #region Storage Buttons
    // toggle the sort order
    public void FilterByLuck()
    {
        ascendingSort = !ascendingSort;
        SortKnight();
    }

    // change icon filter depending on rarity
    public void UpdateRarityFilterIcon()
    {
        // Letter icons are indexed by the rarity value.
        rarityFilter.Texture = ResourceLoader.Load<Texture>(Constants.ResourcePaths.lettersPath[(int)currentRarityFilter]);
    }

    // allow filtering by rarity
    public void FilterByRarity()
    {
        // The rarity filter cycles from COMMON up to the value just below MYTHICAL and then wraps,
        // so MYTHICAL itself is never a filter step.
        if (currentRarityFilter + 1 < RarityEnum.MYTHICAL)
        {
            currentRarityFilter += 1;
        }
        else
        {
            currentRarityFilter = RarityEnum.COMMON;
        }
        UpdateRarityFilterIcon();
        SortKnight();
    }

    // allow filtering by mark
    public void FilterByMark()
    {
        // Cycles NONE up to MAX and back to 0; each value needs an icon in filterMarktextures.
        if (currentMarkFilter < FilterMarkEnum.MAX)
        {
            currentMarkFilter += 1;
        }
        else
        {
            currentMarkFilter = 0;
        }
        markFilter.Texture = filterMarktextures[(int)currentMarkFilter];
        SortKnight();
    }

    // ask to sell the checked knights, or all visible ones if none is checked
    public void SellSelected()
    {
        // Rebuilt from scratch and filled back to front, so the slot indices end up in descending
        // order.
        knightList = new List<int>();
        // compiles list of knight to sell
        for (int i = knightListContainer.GetChildCount() - 1; i >= 0; i--)
        {
            KnightStoragePanel panel = knightListContainer.GetChild<KnightStoragePanel>(i);
            if (panel.isSelected && panel.Visible)
            {
                knightList.Add(panel.Index);
            }
        }

        // if nothing is selected look all visible panels
        if (knightList.Count == 0)
        {
            // Hidden panels are never added, so knights filtered out of view are left out even in
            // this fallback.
            for (int i = knightListContainer.GetChildCount() - 1; i >= 0; i--)
            {
                KnightStoragePanel panel = knightListContainer.GetChild<KnightStoragePanel>(i);
                if (panel.Visible)
                {
                    knightList.Add(panel.Index);
                }
            }
        }

        // if conpiled list is not empty, then sell
        if (knightList.Count > 0 && Player.Instance.CanSellKnights(knightList))
        {
            // Reached only when the list is not empty and Player.Instance.CanSellKnights accepts
            // it; otherwise no popup is raised.
            confirmationWaiting = true;
            double price = Player.Instance.GetKnightPrices(knightList);
            // The translated text has {amount} and {money} placeholders. For 3 knights worth 1500
            // they become 3 and 1.5K.
            string message = Tr("SELL_CONFIRM");
            message = message.Replace("{amount}", knightList.Count.ToString());
            message = message.Replace("{money}", Utils.BigNumbers.GetText(price));
            EmitSignal("ShowPopUp", PopUpTypeEnum.CHOICE, message, 0);
        }
    }

    // asked to confirm selling the knights
    public void ConfirmSell(bool confirm)
    {
        if (confirmationWaiting)
        {
            confirmationWaiting = false;
            if (confirm)
            {
                double amountWon = Player.Instance.SellKnights(knightList);
                if(amountWon != 0)
                {
                    // The money float starts at a fixed screen position and rises, since down is
                    // false.
                    EmitSignal("FloatMoneyWon", new Vector2(318, 1100), amountWon, false);
                }
                selectAllButton.Pressed = false;
                SelectAll();
                SortKnight();
            }
            // The list is cleared whether the sale was confirmed or declined, and the size label
            // is refreshed in both cases.
            knightList = new List<int>();
            RefreshBoxInformations();            
        }
    }
    
    // transfer selected knights to another box
    public void SwitchSelected()
    {
        knightList = new List<int>();
        // compiles list of knight to transfer
        for (int i = knightListContainer.GetChildCount() - 1; i >= 0; i--)
        {
            KnightStoragePanel panel = knightListContainer.GetChild<KnightStoragePanel>(i);
            if (panel.isSelected && panel.Visible)
            {
                knightList.Add(panel.Index);
            }
        }

        // if nothing is selected look all visible panels
        if (knightList.Count == 0)
        {
            // The fallback is the same as in SellSelected: with nothing checked, every visible
            // panel is transferred.
            for (int i = knightListContainer.GetChildCount() - 1; i >= 0; i--)
            {
                KnightStoragePanel panel = knightListContainer.GetChild<KnightStoragePanel>(i);
                if (panel.Visible)
                {
                    knightList.Add(panel.Index);
                }
            }
        }

        // if conpiled list is not empty, then ask for the target box
        if (knightList.Count > 0)
        {
            confirmationWaiting = true;
            // The knight count travels in the popup's number argument, and the chosen box comes
            // back through ConfirmBox.
            EmitSignal("ShowPopUp", PopUpTypeEnum.BOX_LIST, "", knightList.Count);
        }
    }

    // transfer the knights to the chosen box
    public void ConfirmBox(int boxIndex)
    {

        confirmationWaiting = false;
        // A negative box index means cancel: nothing moves, but the pending list is still dropped.
        if (boxIndex >= 0)
        {
            Player.Instance.TransfertKnights(knightList, boxIndex);
            RefreshBoxInformations();
            selectAllButton.Pressed = false;
            SelectAll();
            SortKnight();
        }
        knightList = new List<int>();
    }

    // apply the chosen mark to the selected panels
    public void MarkSelectedPanels()
    {
        Texture newTexture = null;
        // Applying NONE keeps a null texture, which removes the icon from the panels.
        if(currentMarkToDo != FilterMarkEnum.NONE)
        {
            newTexture = filterMarktextures[(int)currentMarkToDo];
        }

        for (int i = 0; i < knightListContainer.GetChildCount(); i++)
        {
            KnightStoragePanel panel = knightListContainer.GetChild<KnightStoragePanel>(i);
            // The panel icon changes only when the box accepts the mark for that slot.
            if (panel.isSelected && panel.Visible && Player.Instance.CurrentBox.MarkAt(panel.Index, currentMarkToDo))
            {
                panel.SetMark(newTexture);
            }
        }
        // Every panel is unchecked after marking.
        selectAllButton.Pressed = false;
        SelectAll();
    }
    // a mark was chosen, apply it to the selected knights
    public void MarkSelected(int index)
    {
        // MAX is a filter-only value meaning "any mark", so MAX and anything outside the range is
        // rejected rather than applied.
        if (index >= 0 && index < (int)FilterMarkEnum.MAX)
        {
            currentMarkToDo = (FilterMarkEnum)index;
            MarkSelectedPanels();
        }
    }

    // if knight(s) are selected, show mark window
    public void SelectMark()
    {
        bool knightFound = false;

        // look for a selected visible panel
        for (int i = knightListContainer.GetChildCount() - 1; i >= 0; i--)
        {
            KnightStoragePanel panel = knightListContainer.GetChild<KnightStoragePanel>(i);
            if (panel.isSelected && panel.Visible)
            {
                // Stops at the first match; the mark popup is raised only if such a panel exists.
                knightFound = true;
                break;
            }
        }
        if (knightFound)
        {
            EmitSignal("ShowPopUp", PopUpTypeEnum.FILTER, "", 0);
        }
    }
    // allow selecting all panels
    public void SelectAll()
    {
        // Copies the button state to every pooled panel, hidden ones included.
        for (int i = knightListContainer.GetChildCount() - 1; i >= 0; i--)
        {
            knightListContainer.GetChild<KnightStoragePanel>(i).isSelected = selectAllButton.Pressed;
        }
    } 
    #endregion
}
