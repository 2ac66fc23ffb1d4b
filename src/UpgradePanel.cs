/*
 * One row of the upgrade list, bound to an upgrade type and an index. SetUpgrade sets the
 * translated name and icon and then calls Refresh, which reads the level, price and unlock state
 * from Player.Instance each time it runs. Both buttons report back through the single
 * ButtonPressed signal, and its help flag tells them apart.
 */
using Godot;
using System;
using Classes;
using Enums;
using Constants;

public class UpgradePanel : Panel
{
    [Signal]
    private delegate void ButtonPressed(bool help, UpgradeType ut, int index);

    private TextureRect upgradeIcon;
    private TextureRect priceIcon;
    private Label upgradeLabel;
    private Label priceLabel;
    private TextureButton helpButton;
    private TextureButton upgradeButton;
    private UpgradeBar myProgressBar;

    /// <summary>
    /// NONE and -1 until SetUpgrade binds the row.
    /// </summary>
    private UpgradeType upgradeType = UpgradeType.NONE;
    private int upgradeIndex = -1;

    public override void _Ready()
    {
        upgradeIcon = GetNode<TextureRect>("UpgradeIcon");
        priceIcon = GetNode<TextureRect>("PriceIcon");
        upgradeLabel = GetNode<Label>("UpgradeNameLabel");
        priceLabel = GetNode<Label>("PriceLabel");
        helpButton = GetNode<TextureButton>("HelpButton");
        helpButton.Connect("pressed", this, "HelpPressed");

        upgradeButton = GetNode<TextureButton>("UpgradeButton");
        upgradeButton.Connect("pressed", this, "UpgradePressed");

        myProgressBar = GetNode<UpgradeBar>("ProgressBar");
    }

    public void Refresh()
    {
        int currentLevel = Player.Instance.GetCurrentUpgradeLevel(upgradeType, upgradeIndex);
        int maxLevel = UpgradeData.GetMaxUpgradeLevel(upgradeType, upgradeIndex);
        // A negative level leaves the bar as it was.
        if (currentLevel >= 0)
        {
            myProgressBar.SetType(maxLevel, currentLevel);
        }
        
        // At the maximum level the price and buy button are hidden, and the row shrinks in height
        // from 300 to 200.
        if(currentLevel >= maxLevel)
        {
            upgradeButton.Visible = false;
            priceLabel.Visible = false;
            priceIcon.Visible = false;
            RectMinSize = new Vector2(950, 200);
        }
        else
        {
            double nextPrice = Player.Instance.GetNextUpgradePrice(upgradeType, upgradeIndex);
            priceLabel.Text = Utils.BigNumbers.GetText(nextPrice);
            upgradeButton.Visible = true;
            priceLabel.Visible = true;
            priceIcon.Visible = true;
            RectMinSize = new Vector2(950, 300);
        }

        // Rows whose upgrade is not unlocked stay in the list but are hidden.
        if (Player.Instance.IsUnlockedUpgrade(upgradeType, upgradeIndex))
        {
            Visible = true;
        }
        else
        {
            Visible = false;
        }

    }

    public void SetUpgrade(UpgradeType upgradeT, int index = 0)
    {
        upgradeIndex = index;

        upgradeType = upgradeT;
        // The translation key is built from the enum name. {index} is shown one-based, so index 0
        // displays as 1.
        var upgradeLabelText = Tr("UPGRADE_" + upgradeType);
        upgradeLabelText = upgradeLabelText.Replace("{index}", (index+1).ToString());
        
        upgradeLabel.Text = upgradeLabelText;
        // Icons are indexed by the upgrade type's int value.
        upgradeIcon.Texture = ResourceLoader.Load<Texture>(ResourcePaths.upgradeIconsPath[(int)upgradeType]);
        Refresh();
    }

    public void UpgradePressed()
    {
        EmitSignal("ButtonPressed", false, upgradeType, upgradeIndex);
    }
    public void HelpPressed()
    {
        EmitSignal("ButtonPressed", true, upgradeType, upgradeIndex);
    }
}
