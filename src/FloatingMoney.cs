/*
 * Shows a money amount that floats up or down through an animation. The node stays hidden until
 * StartFloating fills in the text and plays it.
 */
using Godot;

public class FloatingMoney : Node2D
{
    private AnimationPlayer myPlayer;
    private Label moneyText;

    public override void _Ready()
    {
        myPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        moneyText = GetNode<Label>("MoneyParent/MoneyLabel");
        Visible = false;
    }

    public void StartFloating(double amount, bool down = false)
    {
        // Negative amounts are red with no added prefix; zero and positive amounts are white with
        // a leading plus sign.
        if (amount < 0)
        {
            moneyText.SelfModulate = Colors.Red;
            moneyText.Text = Utils.BigNumbers.GetText(amount);
        }
        else
        {
            moneyText.SelfModulate = Colors.White;
            moneyText.Text = "+ " + Utils.BigNumbers.GetText(amount);
        }

        if (down)
        {
            myPlayer.Play("FloatDown");
        }
        else
        {
            myPlayer.Play("Float");
        }

        Visible = true;
    }

    public void Destroy()
    {
        QueueFree();
    }

    public override void _ExitTree()
    {
        base._ExitTree();

        QueueFree();
    }
}
