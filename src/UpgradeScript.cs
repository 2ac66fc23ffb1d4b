/*
 * Runs the upgrade window. The first ShowWindow builds one UpgradePanel per upgrade, and later
 * calls only refresh them. Panel presses arrive in UpgradeButtonPressed, which forwards help
 * requests, and for upgrades emits ButtonUpgrade and remembers the type and index. The purchase
 * itself happens in ConfirmePurchase once the confirmation answer comes back; after that the
 * pending upgrade is cleared.
 */
using Godot;
using Godot.Collections;
using System.Collections.Generic;
using Classes;
using Enums;

public class UpgradeScript : Control
{
    [Signal]
    private delegate void UpgradeClosing();
    [Signal]
    private delegate void UpgradeDone(UpgradeType uType);
    [Signal]
    private delegate void FloatMoneyLost(Vector2 position, double amount, bool down);
    [Signal]
    private delegate void ButtonHelp(UpgradeType uType, int index);
    [Signal]
    private delegate void ButtonUpgrade(UpgradeType uType, int index);


    /// <summary>
    /// Template panel that CreateUpgradePanel duplicates; it is not added to the tree itself.
    /// </summary>
    private UpgradePanel upgradePanelScene;

    private TextureButton closeButton;
    private VBoxContainer upgradeParent;

    private List<UpgradePanel> panels;
    private UpgradeType upgradeToDo = UpgradeType.NONE;
    private int currentUpdateIndex = 0;
    /// <summary>
    /// Stays true until InstantiateUpgrades has run, so the panels are built only once.
    /// </summary>
    private bool firstLaunch = true;

    public override void _Ready()
    {
        closeButton = GetNode<TextureButton>("MainPanel/CloseButton");
        closeButton.Connect("pressed", this, "CloseWindow");

        upgradeParent = GetNode<VBoxContainer>("MainPanel/ScrollView/UpgradeContainer");
        panels = new List<UpgradePanel>();

        upgradePanelScene = ResourceLoader.Load<PackedScene>(Constants.ResourcePaths.upgradePanelScene).Instance<UpgradePanel>();
    }

    // instantiate all panels
    public void InstantiateUpgrades()
    {
        firstLaunch = false;
        // NONE serves as the loop bound, so every enum value before it gets at least one panel.
        for (int i = 0; i < (int)UpgradeType.NONE; i++)
        {
            if(i == (int)UpgradeType.STORAGE_SIZE)
            {
                // one storage size upgrade per box slot
                for (int j = 0; j < 100; j++)
                {
                    // The indices 0 to 99 go to SetUpgrade and from there into every Player lookup
                    // that panel makes.
                    CreateUpgradePanel((UpgradeType)i, j);
                }
            }
            else
            {
                // only one panel for the other upgrades
                CreateUpgradePanel((UpgradeType)i);
            }
            
        }
    }
    // create a panel in the container, store it in a list to refresh it si needed
    private void CreateUpgradePanel(UpgradeType type, int optionalIndex = 0)
    {
        UpgradePanel newPanel = (UpgradePanel)upgradePanelScene.Duplicate((int)(DuplicateFlags.Signals | DuplicateFlags.Groups | DuplicateFlags.Scripts));
        // Every panel reports its presses to UpgradeButtonPressed.
        newPanel.Connect("ButtonPressed", this, "UpgradeButtonPressed");
        upgradeParent.AddChild(newPanel);
        newPanel.SetUpgrade(type, optionalIndex);
        panels.Add(newPanel);
    }

    // force refresh for all panels
    public void RefreshUpgrades()
    {
        for(int i = 0; i < panels.Count; i++)
        {
            panels[i].Refresh();
        }
    }

    // diplay window
    public void ShowWindow()
    {
        if (firstLaunch)
        {
            InstantiateUpgrades();
        }
        else
        {
            RefreshUpgrades();
        }
    }

    // hide window
    public void CloseWindow()
    {
        EmitSignal("UpgradeClosing");
    }

    // interacting with a panel
    public void UpgradeButtonPressed(bool helpButton, UpgradeType uType, int index)
    {
        // upgradeToDo and its index are set only for upgrades, so a help press cannot trigger or
        // change a purchase.
        if (helpButton)
        {
            EmitSignal("ButtonHelp", uType, index);
        }
        else
        {
            EmitSignal("ButtonUpgrade", uType, index);
            upgradeToDo = uType;
            currentUpdateIndex = index;
        }
    }

    // ask validate to do upgrade
    public void ConfirmePurchase(bool confirm)
    {
        if (confirm)
        {
            if(upgradeToDo != UpgradeType.NONE)
            {
                // BuyNextUpgrade returns the amount spent. It is negated for the falling money
                // float, and a result of zero shows no float.
                double amountLost = Player.Instance.BuyNextUpgrade(upgradeToDo, currentUpdateIndex);
                if (amountLost != 0)
                {
                    EmitSignal("FloatMoneyLost", new Vector2(318, 1100), (amountLost * -1), true);
                }
                // UpgradeDone and the refresh happen even when nothing was spent.
                EmitSignal("UpgradeDone", upgradeToDo);
                RefreshUpgrades();
            }
        }
        // Reset on every answer, so a repeated confirm finds NONE and buys nothing.
        upgradeToDo = UpgradeType.NONE;
    }
}
