/*
 * Drives one capsule node. GenerateCapsule loads a knight and tints the shell; the roll, bounce
 * and open animations play on request; RevealKnight shows the knight and makes it clickable.
 * Pressing the revealed capsule emits KnightClicked with the stored index and this node. ShowCombo
 * and ShowBonus swap in an aura color or upgrade icon and play a show animation at speed 1.
 * ComboEnd then restores the speed saved by SetSpeed and emits ComboShowEnd. The sold flag mirrors
 * the knight's sell mark and decides whether the sell aura appears.
 */
using Godot;
using Classes;
public class CapsuleScript : Node2D
{
    private AnimationPlayer myPlayer;
    private Sprite capsuleTop;
    private Sprite capsuleBot;
    private Sprite comboAura;
    private Sprite bonusUpgrade;

    private Node2D capsuleParent;

    private KnightScript knight;

    [Signal]
    private delegate void ComboShowEnd();

    private int xCoord;
    private int yCoord;
    private int knightIndex;
    private int colorIndex;
    private bool sold;
    /// <summary>
    /// Last speed passed to SetSpeed. It stays 0 until SetSpeed runs, and ComboEnd copies it back
    /// onto the animation player, so SetSpeed should be called before any combo or bonus show ends.
    /// </summary>
    private float animSpeed;

    /// <summary>
    /// Created only for capsule types other than NORMAL and stays null for normal capsules, which
    /// RevealKnight checks before hiding it.
    /// </summary>
    private Particles2D shinyParticles;

    [Signal]
    private delegate void KnightClicked(int knightIndex, CapsuleScript capsuleRef);
    private TextureButton button;

    private Sprite SellWord;

    public int XCoord => xCoord;
    public int YCoord => yCoord;

    public int KnightIndex => knightIndex;

    public int ColorIndex => colorIndex;

    public override void _Ready()
    {
        myPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        capsuleTop = GetNode<Sprite>("Capsule/Top");
        capsuleParent = GetNode<Node2D>("Capsule");
        capsuleBot = GetNode<Sprite>("Capsule/Bottom");
        comboAura = GetNode<Sprite>("ComboAura");
        bonusUpgrade = GetNode<Sprite>("UpgradeType");
        SellWord = GetNode<Sprite>("SellAura");
        button = GetNode<TextureButton>("Button");
        button.Connect("pressed", this, "KnightClick");
        // The button stays disabled until RevealKnight, so a click cannot select a knight still
        // inside a closed capsule.
        button.Disabled = true;
        knight = GetNode<KnightScript>("Capsule/Knight");
        knight.Visible = false;
    }

    public void SetSpeed(float speed)
    {
        animSpeed = speed;
        myPlayer.PlaybackSpeed = speed;
    }

    public void GenerateCapsule(Knight newKnight, int xCoordinate, int yCoordinate, int knightId)
    {
        xCoord = xCoordinate;
        yCoord = yCoordinate;
        knightIndex = knightId;
        colorIndex = newKnight.CapsuleColorIndex;

        knight.LoadKnight(newKnight, Enums.KnightDisplayModes.CAPSULE);

        if (newKnight.CapsuleType == Enums.CapsuleTypes.NORMAL)
        {
            // Normal capsules tint only the top half, with the color picked by the knight's own
            // color index.
            capsuleTop.SelfModulate = Constants.ColorData.normalCapsuleColors[newKnight.CapsuleColorIndex];
        }
        else
        {
            // Rare types index both the color table and the emitter table by the enum value minus
            // one, so a type whose value is 1 uses entry 0; both halves get the same tint.
            capsuleTop.SelfModulate = Constants.ColorData.rareCapsuleColors[(int)newKnight.CapsuleType - 1];
            capsuleBot.SelfModulate = capsuleTop.SelfModulate;
            shinyParticles = GD.Load<PackedScene>(Constants.ResourcePaths.shinyEmiters[(int)newKnight.CapsuleType - 1]).Instance<Particles2D>();
            // The emitter is scaled to a fifth of its size and placed at this node's origin.
            shinyParticles.Scale = new Vector2(0.2f, 0.2f);
            AddChild(shinyParticles);
            shinyParticles.Position = new Vector2(0, 0);
        }

        // The combo aura starts with the shell's top color; ShowCombo can override it later.
        comboAura.SelfModulate = capsuleTop.SelfModulate;
        sold = newKnight.SellMarked;

        // GenerateCapsule leaves the knight hidden; RevealKnight is what shows it and enables the
        // button.
        knight.Visible = false;
    }

    public void UpdateKnight(Knight updatedKnight)
    {
        knight.LoadKnight(updatedKnight, Enums.KnightDisplayModes.CAPSULE);
        sold = updatedKnight.SellMarked;
        knight.Visible = false;
    }

    public void StartRolling()
    {
        myPlayer.Play("RollRight");
    }

    public void StartBouncing()
    {
        myPlayer.Play("Bounce");
    }

    public void ShowKnight()
    {
        myPlayer.Play("Open");
    }

    public void ShowCombo(int ColorCode, int upgradeLevel)
    {
        // Show animations always run at speed 1 whatever SetSpeed chose; ComboEnd puts the stored
        // speed back.
        myPlayer.PlaybackSpeed = 1;
        // A negative color code selects gold instead of a palette entry.
        if (ColorCode >= 0)
        {
            comboAura.SelfModulate = Constants.ColorData.normalCapsuleColors[ColorCode];
        }
        else
        {
            comboAura.SelfModulate = Colors.Gold;
        }
        // upgradeLevel must be a valid index into the upgrade sprite table; ShowBonus has the same
        // requirement for boostType.
        bonusUpgrade.Texture = (Texture)GD.Load(Constants.ResourcePaths.upgradeSprites[upgradeLevel]);
        ResetCapsule();
        myPlayer.Play("ComboShow");
    }

    public void ShowBonus(int boostType)
    {
        myPlayer.PlaybackSpeed = 1;
        bonusUpgrade.Texture = (Texture)GD.Load(Constants.ResourcePaths.upgradeSprites[boostType]);
        ResetCapsule();
        myPlayer.Play("BonusShow");
    }

    private void ResetCapsule()
    {
        // Clears any offset or rotation on the capsule node so the show animation starts from a
        // neutral pose.
        capsuleParent.Position = new Vector2(0, 0);
        capsuleParent.RotationDegrees = 0;
    }

    public void RevealKnight()
    {
        if (sold)
        {
            SellWord.Visible = true;
        }
        else
        {
            SellWord.Visible = false;
        }

        // Only rare capsules have particles, so this check skips normal ones.
        if (shinyParticles != null)
        {
            shinyParticles.Visible = false;
        }


        button.Disabled = false;
        knight.Visible = true;
    }

    public void HideKnight(bool hide)
    {
        knight.Visible = !hide;
    }

    public void UpdateSellStatus(bool sell)
    {
        sold = sell;

        if (sold)
        {
            SellWord.Visible = true;
        }
        else
        {
            SellWord.Visible = false;
        }
    }

    public void KnightClick()
    {
        // Listeners receive the index given to GenerateCapsule together with this capsule.
        EmitSignal("KnightClicked", knightIndex, this);
    }

    public void ComboEnd()
    {
        myPlayer.PlaybackSpeed = animSpeed;
        EmitSignal("ComboShowEnd");
    }

    public override void _ExitTree()
    {
        base._ExitTree();

        QueueFree();
    }
}
