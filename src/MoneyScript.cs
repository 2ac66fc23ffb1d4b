/*
 * Shows a money amount, formatted by BigNumbers.GetText, in the MoneyCount label.
 */
using Godot;
using Utils;

public class MoneyScript : TextureRect
{
	Label moneyText;

	public override void _Ready()
	{
		moneyText = GetNode<Label>("MoneyCount");
	}

	public void UpdateMoney(double amount)
	{
		moneyText.Text = BigNumbers.GetText(amount);
	}
}
