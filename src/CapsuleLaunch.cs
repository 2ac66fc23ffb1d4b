/*
 * Runs a capsule draw screen. SetDrawParameters sizes the grid and title and takes the knight
 * list, then DrawCapsules rolls one capsule in on each row. Each finished tween calls
 * EndSingleTween, which rolls the next capsule to its left until the row is full, so rows fill in
 * parallel but each row fills one capsule at a time. When all rows are done, combos are detected
 * and played one by one, with each capsule's ComboShowEnd counting down waitingCount before the
 * next starts. The reveal button then opens every capsule, and a second press frees them and emits
 * DrawClosing.
 */
using System;
using Godot;
using System.Collections.Generic;
using Classes;
using Enums;
using Constants;
using Utils;

public class CapsuleLaunch : TextureRect
{
    [Signal]
    private delegate void DrawClosing();

    [Signal]
    private delegate void ShowKnightCard(int index, KnightDisplayModes mode);

    /// <summary>
    /// Start x of every rolling capsule; only the y of its target position is kept.
    /// </summary>
    private float originX = -200;
    private float capsuleOffset = 100;
    /// <summary>
    /// Per-column time factor: column x rolls for totalTime * timeShort^x / DispenserSpeed, e.g.
    /// 0.5 * 0.81 = 0.405 s for column 2 at speed 1.
    /// </summary>
    private float timeShort = 0.9f;
    private float totalTime = 0.5f;

    private int maxColumns = 10;

    private CapsuleScript capsuleScene;

    /// <summary>
    /// lastPosition is the end position of the next row's first capsule; DrawCapsules advances it
    /// by capsuleOffset per row, so SetDrawParameters has to reset it before each draw.
    /// </summary>
    private Vector2 lastPosition, capsuleSize;
    /// <summary>
    /// linesFinished counts rows whose last column has arrived; combo detection or the reveal
    /// starts once it reaches maxRows.
    /// </summary>
    private int maxRows, linesFinished;

    /// <summary>
    /// False while capsules are sealed; once true, the reveal button quits and _Process updates
    /// knight visibility.
    /// </summary>
    private bool quitMode = false;

    private Tween myTween;
    private Label buttonLabel, titleLabel;

    private VBoxContainer capsuleContainer;
    private ScrollContainer capsuleScrollView;
    private TextureButton revealButton;

    /// <summary>
    /// Next entry of knightList to hand to a capsule. It rises in spawn order, which follows tween
    /// completion across rows rather than grid order.
    /// </summary>
    private int knightIndex = 0;

    /// <summary>
    /// Indexed [column, row]; each sized draw allocates 5 columns, which the diagonal checks rely
    /// on.
    /// </summary>
    private CapsuleScript[,] capsuleArray;
    private List<Combo> combos;
    private CapsuleScript lastClickedCapsule;

    private List<Knight> knightList = new List<Knight>();

    /// <summary>
    /// Capsule combo animations still running for the current combo; CapsuleComboEnded calls
    /// ShowCombo again when it reaches zero.
    /// </summary>
    private int waitingCount = 0;

    public override void _Ready()
    {
        myTween = GetNode<Tween>("Tween");
        capsuleContainer = GetNode<VBoxContainer>("ScrollContainer/VBoxContainer");
        capsuleScrollView = GetNode<ScrollContainer>("ScrollContainer");
        revealButton = GetNode<TextureButton>("RevealButton");
        revealButton.Connect("pressed", this, "RevealCapsules");
        buttonLabel = GetNode<Label>("RevealButton/ButtonLabel");
        titleLabel = GetNode<Label>("Title");

        myTween.Connect("tween_completed", this, "EndSingleTween");

        // One instance kept as a template that RollNewCapsule duplicates for each capsule; it is
        // not added to the tree here.
        capsuleScene = GD.Load<PackedScene>(ResourcePaths.capsuleScene).Instance<CapsuleScript>();
    }

    //Draw capsules node.
    public void DrawCapsules()
    {
        // Resets the per-draw state. SetDrawParameters must run first, because it supplies
        // maxRows, lastPosition, capsuleArray and knightList.
        capsuleScrollView.ScrollVertical = 0;

        knightIndex = 0;
        linesFinished = 0;

        revealButton.Disabled = true;
        quitMode = false;
        buttonLabel.Text = "CAPSULE_REVEAL";
        buttonLabel.SelfModulate = Colors.Red;

        for (int i = 0; i < maxRows; i++)
        {
            // Only column 0 of each row is rolled here, staggered by row: at DispenserSpeed 2, row
            // 3 waits 3 * 0.5 / 2 = 0.75 s. The other columns follow from EndSingleTween.
            RollNewCapsule(lastPosition, 0, i, (i * 0.5f) / Player.Instance.DispenserSpeed);
            lastPosition.y += capsuleOffset;
        }
    }

    public void SetDrawParameters(CapsuleDrawSizes drawType, List<Knight> knights)
    {
        // The row-count and panel-height tables are indexed by the draw size value minus one.
        int index = (int)drawType - 1;

        knightList = knights;

        lastPosition = CapsuleDrawData.endPosition;
        capsuleSize = CapsuleDrawData.size;
        capsuleOffset = CapsuleDrawData.offset;

        maxColumns = CapsuleDrawData.columnNumber;
        maxRows = CapsuleDrawData.rowNumbers[index];

        // The container's minimum height sets how far the scroll view can scroll for this draw.
        capsuleContainer.RectMinSize = new Vector2(1080, CapsuleDrawData.panelHeight[index]);

        int drawCount = 0;

        switch (drawType)
        {
            case CapsuleDrawSizes.DRAW_100:
                drawCount = 100;
                capsuleArray = new CapsuleScript[5, 20];
                break;
            case CapsuleDrawSizes.DRAW_50:
                drawCount = 50;
                capsuleArray = new CapsuleScript[5, 10];
                break;
            case CapsuleDrawSizes.DRAW_25:
                drawCount = 25;
                capsuleArray = new CapsuleScript[5, 5];
                break;
            case CapsuleDrawSizes.DRAW_10:
                drawCount = 10;
                capsuleArray = new CapsuleScript[5, 2];
                break;
            case CapsuleDrawSizes.DRAW_5:
                drawCount = 5;
                capsuleArray = new CapsuleScript[5, 1];
                break;
            // The default case only sets the title count and does not allocate capsuleArray.
            default:
                drawCount = 1;
                break;
        }

        var title = Tr("CAPSULE_TITLE");

        // The translated title carries an {amount} placeholder, which is filled with the draw
        // count.
        titleLabel.Text = title.Replace("{amount}", drawCount.ToString());
    }

    //end of rows movement homing
    public void EndSingleTween(Godot.Object target, string nodePath)
    {
        // Connected to tween_completed, so it runs once per finished position tween; the only
        // tweens started in this class move capsules.
        CapsuleScript node = (CapsuleScript)target;

        node.StartBouncing();

        if (node.XCoord < maxColumns - 1) //go to the next capsule
        {
            Vector2 nextPosition = node.Position;
            // Each next column sits capsuleOffset further left, so column 0 is the rightmost
            // capsule of its row.
            nextPosition.x -= capsuleOffset;

            RollNewCapsule(nextPosition, node.XCoord + 1, node.YCoord);
        }
        else //next line going down
        {
            linesFinished++;

            // With combos, the reveal button stays disabled until ShowCombo runs out of combos and
            // calls SetReveal.
            if (linesFinished >= maxRows)
            {
                if (Player.Instance.CanCombo)
                {
                    DetectCapsuleCombos();
                }
                else
                {
                    SetReveal();
                }
            }
        }
    }

    /// <summary>
    /// Rolls the capsule for cell (xCoord, yCoord) from x = originX on the target row to
    /// endPosition. knightList needs an entry for every cell, since knightIndex advances on each
    /// spawn.
    /// </summary>
    private void RollNewCapsule(Vector2 endPosition, int xCoord, int yCoord, float delay = 0)
    {
        Vector2 originalPositon = endPosition;
        originalPositon.x = originX;

        // Duplicating with the Scripts flag keeps the template's script on the copy, so the cast
        // to CapsuleScript holds.
        CapsuleScript newCapsule = (CapsuleScript)capsuleScene.Duplicate((int)(DuplicateFlags.Signals | DuplicateFlags.Groups | DuplicateFlags.Scripts));

        newCapsule.Connect("KnightClicked", this, "KnightClicked");
        // ComboShowEnd drives the waitingCount countdown in CapsuleComboEnded.
        newCapsule.Connect("ComboShowEnd", this, "CapsuleComboEnded");

        newCapsule.Scale = capsuleSize;
        newCapsule.Position = originalPositon;

        capsuleContainer.AddChild(newCapsule);
        newCapsule.SetSpeed(Player.Instance.DispenserSpeed);
        newCapsule.GenerateCapsule(knightList[knightIndex], xCoord, yCoord, knightIndex);
        // Combo detection, reveal and quit all read capsules back from this grid slot.
        capsuleArray[xCoord, yCoord] = newCapsule;
        knightIndex++;

        newCapsule.StartRolling();

        // Later columns roll faster: at speed 1, column 0 takes 0.5 s and column 4 takes 0.5 *
        // 0.9^4 ≈ 0.33 s. Only the first capsule of a row is given a delay.
        myTween.InterpolateProperty(newCapsule, "position", originalPositon, endPosition, (totalTime * (float)Math.Pow(timeShort, xCoord)) / Player.Instance.DispenserSpeed, Tween.TransitionType.Linear, Tween.EaseType.InOut, delay);
        myTween.Start();
    }

    /// <summary>
    /// The button toggles: the first press opens every capsule and relabels the button, and the
    /// second frees all capsules and signals DrawClosing.
    /// </summary>
    private void RevealCapsules()
    {
        if (quitMode) //quit the scene
        {
            revealButton.Disabled = true;
            foreach (CapsuleScript capsule in capsuleArray)
            {
                capsule.QueueFree();
            }

            // With the grid dropped, a later draw needs SetDrawParameters to allocate a new one.
            capsuleArray = null;

            EmitSignal("DrawClosing");
        }
        else //reveal Knights
        {
            quitMode = true;
            buttonLabel.Text = "CAPSULE_QUIT";

            foreach (CapsuleScript capsule in capsuleArray)
            {
                capsule.ShowKnight();
            }
        }
    }

    public void UpdateCapsule(bool sellStatus)
    {
        // Applies a sell decision to the capsule last opened through KnightClicked; it does
        // nothing if no capsule was clicked.
        if (lastClickedCapsule != null)
        {
            lastClickedCapsule.UpdateSellStatus(sellStatus);
        }
    }

    public override void _Process(float delta)
    {
        if (quitMode)
        {
            // Every child of the container is cast to CapsuleScript, so the container must hold
            // only capsules.
            for (int i = 0; i < capsuleContainer.GetChildCount(); i++)
            {
                CapsuleScript node = (CapsuleScript)capsuleContainer.GetChild(i);

                // Compares the capsule's band of half capsuleOffset above and below its y with the
                // scroll view's vertical extent; the knight is hidden only when both tests fail.
                if (node.Position.y + (capsuleOffset / 2) > capsuleScrollView.RectPosition.y || node.Position.y - (capsuleOffset / 2) < capsuleScrollView.RectPosition.y + capsuleScrollView.RectSize.y)
                {
                    node.HideKnight(false);
                }
                else
                {
                    node.HideKnight(true);
                }
            }
        }
    }

    public void KnightClicked(int index, CapsuleScript capsuleRef)
    {
        // Kept so that UpdateCapsule can later change the sell status of this capsule.
        lastClickedCapsule = capsuleRef;
        EmitSignal("ShowKnightCard", index, KnightDisplayModes.CAPSULE);
    }

    private void DetectCapsuleCombos()
    {
        // Scans the filled grid once, row by row, for full rows, five-cell diagonals and vertical
        // runs of five or more, then passes the list to ShowCombo. Bonus colours match anything.
        // Each Combo records its start, end, type, colour and length.
        combos = new List<Combo>();

        //Horizontal and vertical detection
        bool isHorizontalCombo = false;
        int horizontalComboDetection = 0;

        // verticalIndexes[x] is the row where column x's current run began, and
        // verticalComboDetections[x] is that run's colour, seeded from row 0.
        int[] verticalIndexes = new int[capsuleArray.GetLength(0)];
        int[] verticalComboDetections = new int[capsuleArray.GetLength(0)];

        //Diagonal Detection
        int leftDiagCombo = 0;
        int rightDiagCombo = 0;

        bool isLeftDiagCombo = false;
        bool isRightDiagCombo = false;

        for (int y = 0; y < capsuleArray.GetLength(0); y++)
        {
            verticalIndexes[y] = 0;
            verticalComboDetections[y] = capsuleArray[y, 0].ColorIndex;
        }

        for (int i = 0; i < capsuleArray.GetLength(1); i++)
        {
            isHorizontalCombo = true;
            // The value -1 seeds the row colour. While the tracked colour tests as a bonus colour,
            // the current cell's colour replaces it, and two different non-bonus colours break the
            // row.
            horizontalComboDetection = -1;

            // A five-cell diagonal starting at row i needs rows i to i + 4, so with 1 or 2 rows
            // (DRAW_5, DRAW_10) no diagonal is ever checked.
            if (i < capsuleArray.GetLength(1) - 4) //to account for how much capsule missing from the diagonal line 
            {
                leftDiagCombo = -1;
                rightDiagCombo = -1;
                isLeftDiagCombo = true;
                isRightDiagCombo = true;
            }
            else
            {
                isLeftDiagCombo = false;
                isRightDiagCombo = false;
            }

            for (int j = 0; j < capsuleArray.GetLength(0); j++)
            {
                int currentColor = capsuleArray[j, i].ColorIndex;

                //horizontal combo
                if (CapsuleDrawData.IsBonusColor(horizontalComboDetection))
                {
                    horizontalComboDetection = currentColor;
                }
                else if (!CapsuleDrawData.IsBonusColor(currentColor) && horizontalComboDetection != currentColor)
                {
                    isHorizontalCombo = false;
                }

                //vertical combo
                if (i > 0)
                {
                    // A bonus-coloured run takes on the current colour but keeps its start row, so
                    // bonus cells at the top of a run count toward its length.
                    if (CapsuleDrawData.IsBonusColor(verticalComboDetections[j]))
                    {
                        verticalComboDetections[j] = currentColor;
                    }
                    else if (!CapsuleDrawData.IsBonusColor(currentColor) && verticalComboDetections[j] != currentColor)
                    {
                        // A run ends on a colour change, or at the last row below, and counts
                        // only if it is at least 5 long.
                        if (i - verticalIndexes[j] >= 5)
                        {
                            combos.Add(new Combo(new Coord(j, verticalIndexes[j]), new Coord(j, i - 1), ComboEnum.VERTICAL, verticalComboDetections[j], i - verticalIndexes[j]));
                        }

                        // The new run starts at this row; any bonus cells just above it count only
                        // for the previous run.
                        verticalIndexes[j] = i;
                        verticalComboDetections[j] = currentColor;
                    }
                }

                //diagonal combos
                if (i < capsuleArray.GetLength(1) - 4)
                {
                    //left to right
                    currentColor = capsuleArray[j, (i + j)].ColorIndex;

                    // Left diagonal cells are (j, i + j), stepping right and down.
                    if (CapsuleDrawData.IsBonusColor(leftDiagCombo))
                    {
                        leftDiagCombo = currentColor;
                    }
                    else if (!CapsuleDrawData.IsBonusColor(currentColor) && leftDiagCombo != currentColor)
                    {
                        isLeftDiagCombo = false;
                    }

                    //right to left
                    currentColor = capsuleArray[(4 - j), (j + i)].ColorIndex;

                    // The right diagonal reads (4 - j, i + j), starting at the last of 5 columns
                    // and stepping left and down.
                    if (CapsuleDrawData.IsBonusColor(rightDiagCombo))
                    {
                        rightDiagCombo = currentColor;
                    }
                    else if (!CapsuleDrawData.IsBonusColor(currentColor) && rightDiagCombo != currentColor)
                    {
                        isRightDiagCombo = false;
                    }
                }
            }

            if (isHorizontalCombo)
            {
                combos.Add(new Combo(new Coord(0, i), new Coord(capsuleArray.GetLength(0) - 1, i), ComboEnum.HORIZONTAL, horizontalComboDetection, capsuleArray.GetLength(0)));
            }

            if (isLeftDiagCombo)
            {
                // For 5 columns, the left diagonal runs from (0, i) to (4, i + 4) and the right
                // one from (4, i) to (0, i + 4).
                combos.Add(new Combo(new Coord(0, i), new Coord(capsuleArray.GetLength(0) - 1, capsuleArray.GetLength(0) - 1 + i), ComboEnum.LEFT_DIAGONAL, leftDiagCombo, capsuleArray.GetLength(0)));
            }

            if (isRightDiagCombo)
            {
                combos.Add(new Combo(new Coord(capsuleArray.GetLength(0) - 1, i), new Coord(0, capsuleArray.GetLength(0) - 1 + i), ComboEnum.RIGHT_DIAGONAL, rightDiagCombo, capsuleArray.GetLength(0)));
            }
        }

        // Closes runs still open at the bottom row: in a 20-row grid, a run that began at row 14
        // has 20 - 14 = 6 cells and is added.
        for (int j = 0; j < capsuleArray.GetLength(0); j++)
        {
            if (capsuleArray.GetLength(1) - verticalIndexes[j] >= 5)
            {
                combos.Add(new Combo(new Coord(j, verticalIndexes[j]), new Coord(j, capsuleArray.GetLength(1) - 1), ComboEnum.VERTICAL, verticalComboDetections[j], capsuleArray.GetLength(1) - verticalIndexes[j]));
            }
        }

        ShowCombo();

    }

    private void ShowCombo()
    {
        // Each call plays only combos[0]. waitingCount is the number of capsules it activates, and
        // each capsule's ComboShowEnd leads back here through CapsuleComboEnded until the list is
        // empty and SetReveal runs.
        if (combos.Count > 0)
        {
            List<Coord> previousCapsules = new List<Coord>();

            buttonLabel.Text = "COMBO_FOUND";
            buttonLabel.SelfModulate = Colors.Gold;

            waitingCount = combos[0].Length;

            bool shouldPropagate = false;
            // comboLevel is the player's combo level made zero-based, plus the colour bonus added
            // below; ActivateCapsule clamps it to the probability table.
            int posX = 0, posY = 0, comboLevel = Player.Instance.ComboLevel - 1;
            int colorCode = combos[0].ColorCode;

            if(Player.Instance.CanComboPropagate)
            {
                shouldPropagate = true;
            }

            comboLevel += CapsuleDrawData.GetColorBonus(colorCode);

            for (int i = 0; i < waitingCount; i++)
            {
                // Walks the combo from its start: vertical goes down, left diagonal right and
                // down, right diagonal left and down, and the default (horizontal) goes right.
                switch (combos[0].Type)
                {
                    case ComboEnum.VERTICAL:
                        posX = combos[0].Start.X;
                        posY = combos[0].Start.Y + i;
                        break;
                    case ComboEnum.LEFT_DIAGONAL:
                        posX = combos[0].Start.X + i;
                        posY = combos[0].Start.Y + i;
                        break;
                    case ComboEnum.RIGHT_DIAGONAL:
                        posX = combos[0].Start.X - i;
                        posY = combos[0].Start.Y + i;
                        break;
                    default:
                        posX = combos[0].Start.X + i;
                        posY = combos[0].Start.Y;
                        break;
                }

                var currentCapsule = new Coord(posX, posY);

                previousCapsules.Add(currentCapsule);

                // At the fourth cell, the view scrolls so that this capsule sits half a view
                // height plus 200 pixels below the top.
                if(i == 3)
                {
                    capsuleScrollView.ScrollVertical = (int)capsuleArray[posX, posY].Position.y - ((int)capsuleScrollView.RectSize.y / 2) - 200;
                }

                ActivateCapsule(currentCapsule, comboLevel);
            }

            if (shouldPropagate)
            {
                // previousCapsules grows inside this loop and Count is read on each pass, so newly
                // added cells are expanded too, giving a flood fill over the four neighbours. Each
                // added cell raises waitingCount so its animation is awaited.
                for (int i = 0; i < previousCapsules.Count; i++)
                {
                    var capsule = new Coord(previousCapsules[i].X + 1, previousCapsules[i].Y);

                    // If the combo colour is a bonus colour, ActivateNextCapsule accepts every
                    // neighbour, and the fill reaches every cell.
                    if (capsule.X < capsuleArray.GetLength(0) && !previousCapsules.Contains(capsule) && ActivateNextCapsule(colorCode, capsule, comboLevel))
                    {
                        waitingCount++;
                        previousCapsules.Add(capsule);
                    }

                    capsule = new Coord(previousCapsules[i].X - 1, previousCapsules[i].Y);

                    if (capsule.X >= 0 && !previousCapsules.Contains(capsule) && ActivateNextCapsule(colorCode, capsule, comboLevel))
                    {
                        waitingCount++;
                        previousCapsules.Add(capsule);
                    }

                    capsule = new Coord(previousCapsules[i].X, previousCapsules[i].Y + 1);

                    if (capsule.Y < capsuleArray.GetLength(1) && !previousCapsules.Contains(capsule) && ActivateNextCapsule(colorCode, capsule, comboLevel))
                    {
                        waitingCount++;
                        previousCapsules.Add(capsule);
                    }

                    capsule = new Coord(previousCapsules[i].X, previousCapsules[i].Y - 1);
                    if (capsule.Y >= 0 && !previousCapsules.Contains(capsule) && ActivateNextCapsule(colorCode, capsule, comboLevel))
                    {
                        waitingCount++;
                        previousCapsules.Add(capsule);
                    }

                }
            }

            // Removed only after all activations, because ActivateCapsule reads
            // combos[0].ColorCode.
            combos.RemoveAt(0);

        }
        else
        {
            SetReveal();
        }
    }

    private bool ActivateNextCapsule(int colorCode, Coord capsuleCoord, int comboLevel)
    {
        // Activates the neighbour when either colour is a bonus colour or the two match, and
        // reports whether it did so the caller can count it.
        int index = capsuleArray[capsuleCoord.X, capsuleCoord.Y].ColorIndex;
        if (CapsuleDrawData.IsBonusColor(index) || CapsuleDrawData.IsBonusColor(colorCode) || index == colorCode)
        {
            ActivateCapsule(capsuleCoord, comboLevel);
            return true;
        }

        return false;
    }

    private void ActivateCapsule(Coord capsuleCoord, int comboLevel)
    {
        // Levels past the table's last row use that last row.
        if (comboLevel >= Probability.upgradesProbabilities.GetLength(0))
        {
            comboLevel = Probability.upgradesProbabilities.GetLength(0) - 1;
        }

        var boostAward = GetRandomBoost(comboLevel);

        // Shows the colour of the combo being played, not the capsule's own colour.
        capsuleArray[capsuleCoord.X, capsuleCoord.Y].ShowCombo(combos[0].ColorCode, boostAward);

        //update knight value from Comobo
        int knightPos = capsuleArray[capsuleCoord.X, capsuleCoord.Y].KnightIndex;

        // The boost index is cast to CapsuleBoosts, so table columns follow that enum's order; the
        // capsule is then refreshed with the upgraded knight.
        Player.Instance.UpgradePurchasedKnight(knightPos, (CapsuleBoosts)boostAward);
        capsuleArray[capsuleCoord.X, capsuleCoord.Y].UpdateKnight(Player.Instance.GetPurchasedKnight(knightPos));
    }

    private int GetRandomBoost(int comboLevel)
    {
        var luck = Randomizer.Range(9999, 0);
        // Walks the level's row from the last column toward the first and returns the first column
        // whose threshold is not below luck. With illustrative thresholds 9999, 3000 and 500 and a
        // luck of 2000, the 500 column is passed and column 1 is returned.
        int pos = Probability.upgradesProbabilities.GetLength(1) - 1;

        while (luck > Probability.upgradesProbabilities[comboLevel, pos])
        {
            pos--;
        }

        return pos;
    }


    private void SetReveal()
    {
        buttonLabel.Text = "CAPSULE_REVEAL";
        // Reveal is enabled only here, once the roll and any combos have finished.
        revealButton.Disabled = false;
        buttonLabel.SelfModulate = Colors.White;
    }


    public void CapsuleComboEnded()
    {
        // Runs once per capsule ComboShowEnd; at zero, the next combo follows, or the reveal if
        // none are left.
        waitingCount--;

        if (waitingCount <= 0)
        {
            ShowCombo();
        }
    }

    private void FreeCapsules()
    {

    }
}
