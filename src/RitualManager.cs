/*
 * Runs the ritual screen: four knight slots, a selectable rune part, a boost level and a sacrifice
 * button. Empty slots show a selection ring instead of a shadow, and RitualUpdate fills slot 3
 * from the player's ritual knight. UpdatePartList reloads the allowed parts from the player.
 * UpdateRuneUI and UpdatePrice redraw the icon, cost and probability for the chosen part and boost
 * level. A successful SacrificePressed sets ritualing, which locks the controls until RitualEnd
 * empties slots 0 to 2 and refreshes from the player.
 */
using Godot;
using Classes;
using System;
using System.Collections.Generic;

public class RitualManager : Node2D
{
    [Signal]
    private delegate void FloatMoneyPaid(Vector2 position, double amount, bool down);

    [Signal]
    private delegate void KnightSelection(int index, Enums.KnightDisplayModes mode);

    [Signal]
    private delegate void RitualStarting(bool start);

    [Signal]
    private delegate void ShowPopUp(Enums.PopUpTypeEnum type, string message, int number);

    private Sprite runeIcon;
    private KnightScript[] knights;
    private Sprite[] knightShadows;
    private AnimatedSprite[] selectionCircle;

    private TextureButton[] knightButtons;
    private TextureButton sacrificeButton;
    private TextureButton partTypeButton;
    private TextureButton helpButton;
    private TextureButton percentButton;

    private TextureRect partTypeIcon;

    private Label costLabel;
    private Label probaLabel;
    private AnimationPlayer myPlayer;

    private List<Enums.KnightPartEnum> possibleParts = new List<Enums.KnightPartEnum>();
    private int partIndex;
    /// <summary>
    /// Boost level used for price, probability and the ritual itself; it cycles from 0 up to the
    /// player's ritual boost level.
    /// </summary>
    private int currentBoostLevel;

    /// <summary>
    /// True from a successful StartRitual until RitualEnd. While it is set, the sacrifice, part and
    /// probability buttons do nothing.
    /// </summary>
    private bool ritualing;

    public override void _Ready()
    {
        myPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        runeIcon = GetNode<Sprite>("RuneSprite");
        knights = new KnightScript[4];
        knightShadows = new Sprite[4];
        knightButtons = new TextureButton[4];
        selectionCircle = new AnimatedSprite[4];

        // All four arrays share slot numbers 0 to 3, and each button binds its slot number for
        // KnightPressed.
        for (int i = 0; i < 4; i++)
        {
            knights[i] = GetNode<KnightScript>("Knight" + i);
            knights[i].Visible = false;

            knightShadows[i] = GetNode<Sprite>("KnightShadow" + i);
            knightShadows[i].Visible = false;

            knightButtons[i] = GetNode<TextureButton>("KnightButton" + i);
            knightButtons[i].Connect("pressed", this, "KnightPressed", new Godot.Collections.Array { i });

            selectionCircle[i] = GetNode<AnimatedSprite>("LightRing" + i);
        }

        sacrificeButton = GetNode<TextureButton>("DispenserPanel/SacrificeButton");
        sacrificeButton.Connect("pressed", this, "SacrificePressed");

        helpButton = GetNode<TextureButton>("DispenserPanel/HelpButton");
        helpButton.Connect("pressed", this, "HelpPressed");

        percentButton = GetNode<TextureButton>("DispenserPanel/ProbabilityButton");
        percentButton.Connect("pressed", this, "ProbabilityPressed");
        probaLabel = GetNode<Label>("DispenserPanel/ProbabilityButton/ProbabilityLabel");

        partTypeButton = GetNode<TextureButton>("DispenserPanel/PartTypeButton");
        partTypeButton.Connect("pressed", this, "PartTypePressed");
        partTypeIcon = GetNode<TextureRect>("DispenserPanel/PartTypeButton/IconPart");

        costLabel = GetNode<Label>("DispenserPanel/PriceLabel");

        partTypeIcon.Texture = null;
        costLabel.Text = "0";
        probaLabel.Text = "0%";

        runeIcon.Texture = null;
        runeIcon.Visible = false;

        // Seeding NONE keeps the list non-empty until UpdatePartList replaces it at the end of
        // _Ready.
        possibleParts.Add(Enums.KnightPartEnum.NONE);
        partIndex = 0;

        myPlayer.Play("RESET");

        UpdatePartList();
    }

    public void SetKnight(Knight newKnight, int index, bool updateUI = true)
    {
        // Indexes outside 0 to 3 are ignored.
        if (index < 0 || index >= knights.Length)
            return;

        if (newKnight != null)
        {
            // Loading re-applies the slot's fixed white tint, position and rotation, overwriting
            // whatever the node had before.
            knights[index].LoadKnight(newKnight, Enums.KnightDisplayModes.RITUAL);
            knights[index].Modulate = Colors.White;
            knights[index].Position = Constants.GameData.ritualKnightPositions[index];
            knights[index].RotationDegrees = Constants.GameData.ritualKnightsRotations[index];

            // Filled slots show a shadow; empty ones hide the knight and show the selection ring
            // instead.
            knightShadows[index].Visible = true;
            selectionCircle[index].Visible = false;
        }
        else
        {
            knights[index].Visible = false;
            knightShadows[index].Visible = false;
            selectionCircle[index].Visible = true;
        }

        // Refreshing the part list resets partIndex to 0 and the boost level to the player's
        // maximum, so callers pass false to keep the current choice.
        if (updateUI)
        {
            UpdatePartList();
        }
        
    }

    public void UpdatePartList()
    {
        currentBoostLevel = Player.Instance.RitualBoostLevel;
        partIndex = 0;
        possibleParts = Player.Instance.GetRitualList();

        // With no parts available, NONE is added, which shows the empty icon and a price of 0.
        if (possibleParts.Count == 0)
        {
            possibleParts.Add(Enums.KnightPartEnum.NONE);
        }

        UpdateRuneUI();
    }

    public void UpdateRuneUI()
    {
        // SHINYNESS uses sprite 9. NONE puts sprite 10 on the button only and hides the rune. Any
        // other part uses the sprite at its enum value; for example, a part whose value is 3 loads
        // runeSprites[3].
        switch (possibleParts[partIndex])
        {
            case Enums.KnightPartEnum.SHINYNESS:
                runeIcon.Texture = (Texture)GD.Load(Constants.ResourcePaths.runeSprites[9]);
                partTypeIcon.Texture = runeIcon.Texture;
                runeIcon.Visible = true;
                break;
            case Enums.KnightPartEnum.NONE:
                partTypeIcon.Texture = (Texture)GD.Load(Constants.ResourcePaths.runeSprites[10]);
                runeIcon.Visible = false;
                break;
            default:
                runeIcon.Texture = (Texture)GD.Load(Constants.ResourcePaths.runeSprites[(int)possibleParts[partIndex]]);
                partTypeIcon.Texture = runeIcon.Texture;
                runeIcon.Visible = true;
                break;
        }

        UpdatePrice();
    }

    private void UpdatePrice()
    {
        // Cost and probability both depend on the selected part and boost level, so any change to
        // either must end here.
        if (possibleParts[partIndex] != Enums.KnightPartEnum.NONE)
        {
            double moneyCost = Player.Instance.GetRitualPrice(possibleParts[partIndex], currentBoostLevel);
            costLabel.Text = Utils.BigNumbers.GetText(moneyCost);
            probaLabel.Text = Player.Instance.GetRitualProbability(possibleParts[partIndex], currentBoostLevel).ToString() + "%";
        }
        else
        {
            costLabel.Text = "0";
            probaLabel.Text = "0%";
        }
    }

    public void KnightPressed(int index)
    {
        EmitSignal("KnightSelection", index, Enums.KnightDisplayModes.RITUAL);
    }

    public void SacrificePressed()
    {
        if (!ritualing)
        {
            bool ritualSuccess;
            double cost;
            // StartRitual reports an error code, whether the ritual succeeded, and its cost; the
            // cost is also used for the not-enough-money message.
            Enums.GameErrors res = Player.Instance.StartRitual(possibleParts[partIndex], currentBoostLevel, out ritualSuccess, out cost);

            switch (res)
            {
                case Enums.GameErrors.NO_SPACE:
                    // NO_SPACE and any code not listed here produce no feedback.
                    break;
                case Enums.GameErrors.NO_ERROR:
                    ritualing = true;
                    // The cost is negated so it is reported as a loss, with the down flag set.
                    EmitSignal("FloatMoneyPaid", new Vector2(804, 449), cost * -1, true);
                    EmitSignal("RitualStarting", true);

                    if (ritualSuccess)
                    {
                        myPlayer.Play("Fire");
                    }
                    else
                    {
                        myPlayer.Play("FireFail");
                    }

                    break;
                case Enums.GameErrors.NO_MONEY:
                    string message = Tr("CANT_PAY_RITUAL");
                    // The translated text carries a {money} placeholder, which is replaced by the
                    // formatted cost.
                    message = message.Replace("{money}", Utils.BigNumbers.GetText(cost));
                    EmitSignal("ShowPopUp", Enums.PopUpTypeEnum.ERROR, message, 0);
                    break;
                case Enums.GameErrors.MISSING_KNIGHT:
                    EmitSignal("ShowPopUp", Enums.PopUpTypeEnum.ERROR, "CANT_DO_RITUAL", 0);
                    break;
                case Enums.GameErrors.NO_RITUAL:
                    EmitSignal("ShowPopUp", Enums.PopUpTypeEnum.ERROR, "NO_RITUAL", 0);
                    break;
            }
        }
    }

    public void RitualUpdate()
    {
        // Slot 3 shows the player's ritual knight; passing false keeps the current part and boost
        // selection.
        SetKnight(Player.Instance.RitualKnight, 3, false);
    }

    public void RitualEnd()
    {
        EmitSignal("RitualStarting", false);
        myPlayer.Play("RESET");
        
        // Only slots 0 to 2 are emptied here, and each call refreshes the part list; slot 3 is not
        // cleared.
        for (int i = 0; i < 3; i++)
        {
            SetKnight(null, i);
        }


        Player.Instance.UpdateRitual(this);

        // The lock is released last, so no button acts during the cleanup.
        ritualing = false;
    }

    public void HelpPressed()
    {
        EmitSignal("ShowPopUp", Enums.PopUpTypeEnum.ERROR, "HELP_RITUAL", 0);
    }

    public void PartTypePressed()
    {
        if (!ritualing)
        {
            // Cycles through the list and wraps around; with three parts the index goes 0, 1, 2,
            // 0.
            if (partIndex < possibleParts.Count - 1)
            {
                partIndex += 1;
            } 
            else
            {
                partIndex = 0;
            }
            UpdateRuneUI();
        }
    }

    public void ProbabilityPressed()
    {
        if (!ritualing)
        {
            // Cycles from 0 up to the player's level inclusive. With level 2, the sequence from a
            // fresh list is 2, 0, 1, 2, because UpdatePartList starts at the maximum.
            if (currentBoostLevel < Player.Instance.RitualBoostLevel)
            {
                currentBoostLevel += 1;
            }
            else
            {
                currentBoostLevel = 0;
            }
            UpdatePrice();
        }
    }

}
