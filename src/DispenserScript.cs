/*
 * Runs a capsule dispenser. _Ready looks up the child nodes, connects the three button signals and
 * creates one knight instance under the capsule, and every draw reuses that instance. InsertCoin
 * plays "InsertCoin", colours the capsule halves by the knight's capsule type and loads the
 * knight. EndOpening and CanOpenAgain, grouped as animation events and not called from this class,
 * then mark the knight ready and allow the next draw. The flags openingCapsule and knightReady
 * gate InsertCoin and DiscardKnight. UpdateData and the panel buttons show the optional multi-buy
 * and auto-sell controls based on Classes.Player.Instance.
 */
using Godot;

public class DispenserScript : Node2D
{
    #region Public properties
    /// <summary>
    /// Check if another capsule can be dispensed.
    /// </summary>
    public bool CanOpenCapsule => !openingCapsule;
    /// <summary>
    /// Check if the knight is ready to be discarded.
    /// </summary>
    public bool KnightIsReady => knightReady;
    #endregion Public properties

    #region Variables
    private KnightScript myKnightScript;
    private AnimationPlayer animationPlayer;
    private Node2D knightParent;
    private Sprite topCapsuleSprite;
    private Sprite botCapsuleSprite;
    private Node2D capsuleNode;
    private Particles2D capsuleParticles;

    private TextureButton dispenserButton;
    private TextureRect dispenserPanel;
    private TextureRect luckIcon;
    private TextureButton multipleBuyButton;
    private TextureButton AutoSellButton;
    private Label luckLabel;
    private Label quantityLabel;
    private Label multiBuyLabel;
    private Label autoSellLabel;

    // Initial values at the beginning, later they will get updated by other methods
    private bool openingCapsule = false;
    /// <summary>
    /// Only EndOpening sets this and only DiscardKnight clears it.
    /// </summary>
    private bool knightReady = false;
    #endregion Variables

    #region Methods
    #region Initialization
    public override void _Ready()
    {
        Utils.Randomizer.Initilize();

        animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        // This speed holds only until UpdateData replaces it with the player's DispenserSpeed.
        animationPlayer.PlaybackSpeed = 2.0f;
        capsuleNode = GetNode<Node2D>("Capsule");
        topCapsuleSprite = GetNode<Sprite>("Capsule/Top");
        botCapsuleSprite = GetNode<Sprite>("Capsule/Bottom");
        knightParent = GetNode<Node2D>("Capsule/KnightParent");

        dispenserButton = GetNode<TextureButton>("DispenserButton");
        dispenserButton.Connect("pressed", this, nameof(TouchEvent));
        dispenserPanel = GetNode<TextureRect>("DispenserPanel");
        multipleBuyButton = GetNode<TextureButton>("DispenserPanel/MultiBuyButton");
        multipleBuyButton.Connect("pressed", this, nameof(MultipleBuy));
        AutoSellButton = GetNode<TextureButton>("DispenserPanel/AutoSellButton");
        AutoSellButton.Connect("pressed", this, nameof(AutoSell));
        luckLabel = GetNode<Label>("DispenserPanel/AutoSellButton/LuckLabel");
        luckIcon = GetNode<TextureRect>("DispenserPanel/AutoSellButton/IconLuck");
        quantityLabel = GetNode<Label>("DispenserPanel/MultiBuyButton/QuantityLabel");
        autoSellLabel = GetNode<Label>("DispenserPanel/AutoSellLabel");
        multiBuyLabel = GetNode<Label>("DispenserPanel/QuantityLabel");

        // The knight is instanced once, and each InsertCoin calls LoadKnight on it instead of
        // creating a new node.
        myKnightScript = GD.Load<PackedScene>(Constants.ResourcePaths.knightScene).Instance<KnightScript>();
        knightParent.AddChild(myKnightScript);
        myKnightScript.Position = Vector2.Zero;
    }

    public void UpdateData()
    {
        animationPlayer.PlaybackSpeed = Classes.Player.Instance.DispenserSpeed;
        int dispenserMulti = Classes.Player.Instance.DispenserMultiLevel;

        // The panel shows if either feature is unlocked, and each half is toggled on its own: with
        // a multi level of 0 and CanAutoSell true, the panel shows but the multi-buy button and
        // label are hidden.
        if (dispenserMulti > 0 || Classes.Player.Instance.CanAutoSell)
        {
            dispenserPanel.Visible = true;
            if (dispenserMulti > 0)
            {
                multiBuyLabel.Visible = true;
                multipleBuyButton.Visible = true;

                UpdateMultiBuy(Classes.Player.Instance.MultiBuyLevel);
            }
            else
            {
                multiBuyLabel.Visible = false;
                multipleBuyButton.Visible = false;
            }

            if (Classes.Player.Instance.CanAutoSell)
            {
                autoSellLabel.Visible = true;
                AutoSellButton.Visible = true;

                UpdateAutoSell(Classes.Player.Instance.AutoSellLevel);
            }
            else
            {
                autoSellLabel.Visible = false;
                AutoSellButton.Visible = false;
            }
        }
        else
        {
            dispenserPanel.Visible = false;
        }
    }
    #endregion Initialization
    #region Methods to Interact
    /// <summary>
    /// Discard the knight skin. Note that it needs to be dispensed before.
    /// </summary>
    public bool DiscardKnight()
    {
        // Returns false when no capsule has finished opening or the knight was already discarded,
        // so a second call does nothing.
        if (knightReady)
        {
            knightReady = false;
            myKnightScript.DiscardKnight();
            return true;
        }

        return false;
    }
    /// <summary>
    /// Dispense a capsule holding the given knight. Only works while no other capsule is being opened.
    /// </summary>
    public bool InsertCoin(Classes.Knight newKnight)
    {
        if (!openingCapsule)
        {
            // Set first. Only CanOpenAgain clears it, so every later call returns false until
            // then.
            openingCapsule = true;
            animationPlayer.Play("InsertCoin");

            // Particles left over from a previous rare capsule are freed before the new capsule
            // type decides whether to create new ones. IsInstanceValid skips a node that has
            // already been freed.
            if (capsuleParticles != null && IsInstanceValid(capsuleParticles))
            {
                capsuleParticles.QueueFree();
            }
            capsuleParticles = null;

            if (newKnight.CapsuleType == Enums.CapsuleTypes.NORMAL)
            {
                topCapsuleSprite.SelfModulate = Constants.ColorData.normalCapsuleColors[newKnight.CapsuleColorIndex];
                botCapsuleSprite.SelfModulate = Colors.LightGray;
            }
            else
            {
                // Rare types index the colour and emitter tables at their numeric value minus one,
                // so a type whose value is 2 uses entry 1 of both arrays.
                topCapsuleSprite.SelfModulate = Constants.ColorData.rareCapsuleColors[(int)newKnight.CapsuleType - 1];
                botCapsuleSprite.SelfModulate = topCapsuleSprite.SelfModulate;
                capsuleParticles = GD.Load<PackedScene>(Constants.ResourcePaths.shinyEmiters[(int)newKnight.CapsuleType - 1]).Instance<Particles2D>();
                capsuleParticles.Scale = new Vector2(0.2f, 0.2f);
                capsuleNode.AddChild(capsuleParticles);
            }

            // Passes the dispenser's current playback speed to LoadKnight, so it gets the value
            // set in _Ready or by UpdateData.
            myKnightScript.Position = Vector2.Zero;
            myKnightScript.LoadKnight(newKnight, Enums.KnightDisplayModes.DISPENSER, animationPlayer.PlaybackSpeed);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ask the parent to show the multiple draw with the current quantity.
    /// </summary>
    public void TouchEvent()
    {
        // Calls the parent by method name, so the parent node must define ShowMultiDraw or the
        // call fails at runtime.
        GetParent().Call("ShowMultiDraw", Classes.Player.Instance.MultiBuyLevel);
    }
    #endregion Methods to Interact

    #region UI Changes
    private void UpdateAutoSell(double value)
    {
        // A value of 0 shows a red "OFF" and hides the luck icon. Any other value is formatted by
        // Utils.BigNumbers.GetText and shown in green.
        if (value == 0)
        {
            luckIcon.Visible = false;
            luckLabel.SelfModulate = Colors.Red;
            luckLabel.Text = "OFF";
        }
        else
        {
            luckIcon.Visible = true;
            luckLabel.SelfModulate = Colors.Green;
            luckLabel.Text = Utils.BigNumbers.GetText(value);
        }
    }

    private void UpdateMultiBuy(int value)
    {
        // Levels 1 to 5 map to x5, x10, x25, x50 and x100. Any other value, including 0 or
        // negative levels, shows x1.
        switch (value)
        {
            case 1:
                quantityLabel.Text = "x5";
                break;
            case 2:
                quantityLabel.Text = "x10";
                break;
            case 3:
                quantityLabel.Text = "x25";
                break;
            case 4:
                quantityLabel.Text = "x50";
                break;
            case 5:
                quantityLabel.Text = "x100";
                break;
            default:
                quantityLabel.Text = "x1";
                break;
        }
    }

    public void AutoSell()
    {
        // Player chooses the next auto-sell value, and this method only relabels the button with
        // the value it returns.
        UpdateAutoSell(Classes.Player.Instance.GetNextAutoSell());
    }

    public void MultipleBuy()
    {
        // The next multi-buy level comes from Player as well, and the label follows the mapping in
        // UpdateMultiBuy.
        UpdateMultiBuy(Classes.Player.Instance.GetNextMultiBuy());
    }
    #endregion

    #region Animation events
    public void EndOpening()
    {
        // The particles are only hidden here. The next InsertCoin frees them.
        if (capsuleParticles != null)
        {
            capsuleParticles.Visible = false;
        }

        // Ready is set before the parent is told to show the card, so a DiscardKnight triggered
        // from that card succeeds.
        knightReady = true;
        myKnightScript.GrowKnight();
        GetParent().Call("ShowKnightCard");
    }

    public void CanOpenAgain()
    {
        // This is the only place that unlocks InsertCoin again.
        openingCapsule = false;
    }
    #endregion Animation events
    #endregion Methods
}
