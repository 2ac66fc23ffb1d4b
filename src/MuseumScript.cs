/*
 * Shows museum pedestals, their knights and a piggy bank. _Ready finds pedestals by numbered node
 * names and fills parallel lists that are indexed by pedestal number. UpdateData reveals pedestals
 * up to the player's museum level, and SetKnight fills or empties one pedestal. Pedestal buttons
 * emit KnightSelection with their index. While the node is visible, a timer shakes the piggy bank
 * at random intervals; pressing the bank collects its money and emits a floating money signal.
 */
using Godot;
using Classes;
using System;
using System.Collections.Generic;

public class MuseumScript : Node2D
{
    [Signal]
    private delegate void FloatMoneyPiggy(Vector2 position, double amount, bool down);

    [Signal]
    private delegate void KnightSelection(int index, Enums.KnightDisplayModes mode);

    private AnimationPlayer myPlayer;

    private TextureButton autoButton;
    private List<KnightScript> knights;
    private List<Sprite> pedestals;
    private List<Node2D> knightHolders;
    private List<Node2D> ClickArrows;
    private List<TextureButton> knightButtons;

    private TextureButton piggyButton;
    private Sprite piggyBankSprite;
    private Timer piggyShakeTimer;

    public override void _Ready()
    {
        int i = 0;
        knights = new List<KnightScript>();
        knightHolders = new List<Node2D>();
        ClickArrows = new List<Node2D>();
        knightButtons = new List<TextureButton>();
        pedestals = new List<Sprite>();

        // Probing Pedestal0, Pedestal1 and so on stops at the first missing number, so pedestals
        // must be numbered from 0 without gaps.
        while (GetNodeOrNull<Node2D>("Pedestal/Pedestal" + i) != null)
        {
            pedestals.Add(GetNode<Sprite>("Pedestal/Pedestal" + i));
            knightHolders.Add(GetNode<Node2D>("Pedestal/Pedestal" + i + "/KnightPlace"));
            knights.Add(GetNode<KnightScript>("Pedestal/Pedestal" + i + "/KnightPlace/Knight"));
            ClickArrows.Add(GetNode<Node2D>("Pedestal/Pedestal" + i + "/ClickMeArrow"));

            // Everything starts hidden except the click arrows; UpdateData and SetKnight decide
            // what to show.
            knightHolders[i].Visible = false;
            ClickArrows[i].Visible = true;
            pedestals[i].Visible = false;

            knightButtons.Add(GetNode<TextureButton>("Pedestal/KnightButton" + i));
            // The extra argument binds the pedestal number, so KnightButtonPressed receives it as
            // index.
            knightButtons[i].Connect("pressed", this, "KnightButtonPressed", new Godot.Collections.Array { i });
            knightButtons[i].Visible = false;

            i++;
        }

        piggyButton = GetNode<TextureButton>("Pedestal/PiggyButton");
        piggyButton.Connect("pressed", this, "PiggyPressed");

        piggyBankSprite = GetNode<Sprite>("Pedestal/Bank");

        piggyShakeTimer = GetNode<Timer>("Timer");
        piggyShakeTimer.Connect("timeout", this, "ShakeAgain");

        this.Connect("visibility_changed", this, "OnVisible");

        myPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        autoButton = GetNode<TextureButton>("AutoButton");
        autoButton.Connect("pressed", this, "AutoMuseum");
    }

    public void UpdateData()
    {
        if (Player.Instance.PiggyBankFull)
        {
            piggyBankSprite.Texture = (Texture)GD.Load(Constants.ResourcePaths.fullPiggyPath);
        }
        else
        {
            piggyBankSprite.Texture = (Texture)GD.Load(Constants.ResourcePaths.normalPiggyPath);
        }
        // MuseumLevel must not exceed the pedestal count. Pedestals at or above the level are left
        // as they are, not hidden.
        for (int i = 0; i < Player.Instance.MuseumLevel; i++)
        {
            pedestals[i].Visible = true;
            knightButtons[i].Visible = true;
        }

        if (Player.Instance.CanOptimize)
        {
            autoButton.Visible = true;
        }
        else
        {
            autoButton.Visible = false;
        }

    }

    public void PiggyPressed()
    {
        myPlayer.Play("PiggyClick");
        double amount = Player.Instance.GetPiggyMoney();
        // UpdateData runs after the collection so the bank texture reflects the new state; no
        // money floats when the amount is zero or less.
        UpdateData();
        if (amount > 0)
            EmitSignal("FloatMoneyPiggy", new Vector2(540, 1205), amount, false);
    }

    public void SetKnight(Knight newKnight, int index)
    {
        if (index < 0 || index >= knights.Count)
            return;

        // A null knight empties the pedestal and brings back its click arrow.
        if (newKnight != null)
        {
            knights[index].LoadKnight(newKnight, Enums.KnightDisplayModes.DISPENSER);
            knightHolders[index].Visible = true;
            ClickArrows[index].Visible = false;
        }
        else
        {
            knightHolders[index].Visible = false;
            ClickArrows[index].Visible = true;
        }
    }

    public void KnightButtonPressed(int index)
    {
        EmitSignal("KnightSelection", index, Enums.KnightDisplayModes.MUSEUM);
    }

    public void ShakeAgain()
    {
        // The timer is stopped and restarted with a fresh random wait each time, so shakes come at
        // irregular intervals. An empty bank skips the animation but keeps the timer running.
        piggyShakeTimer.Stop();
        if (!Player.Instance.PiggyBankEmpty)
        {
            if (Utils.Randomizer.Range(1, 0) > 0)
            {
                myPlayer.Play("PiggyShake");
            }
            else
            {
                myPlayer.Play("PiggyShake2");
            }
        }
        piggyShakeTimer.Start(Utils.Randomizer.Range(1f, 4f));
    }

    public void OnVisible()
    {
        if (Visible == true)
        {
            // Showing the museum starts the shake timer after a short random delay; hiding it
            // stops the timer, so shaking only happens while visible.
            piggyShakeTimer.Start(Utils.Randomizer.Range(0.5f, 1.5f));
        }
        else
        {
            piggyShakeTimer.Stop();
        }
    }
    public void AutoMuseum()
    {
        Player.Instance.AutoSetKnightInMuseum();
        // The player picks which knights go on display, then this view is refreshed from the
        // player.
        Player.Instance.UpdateMuseum(this);
    }

}
