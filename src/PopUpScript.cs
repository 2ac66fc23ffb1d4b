/*
 * A warning pop-up that shows either yes and no buttons or a single OK button, and is shown and
 * hidden by animations. Every button hides it. The PopUpAnswer signal is emitted only when the
 * last ShowWarning call asked for a response.
 */
using Godot;

public class PopUpScript : Control
{
	[Signal]
    delegate void PopUpAnswer(bool result);

	AnimationPlayer myAnimation;
	Label warningLabel;
	TextureButton yesButton;
	TextureButton noButton;
	TextureButton okButton;

	/// <summary>
	/// Set on each ShowWarning call; when false, the buttons only close the pop-up.
	/// </summary>
	bool sendResponse;
	
	public override void _Ready()
	{
		myAnimation = GetNode<AnimationPlayer>("AnimationPlayer");
		warningLabel = GetNode<Label>("PopUp/WarningLabel");
		yesButton = GetNode<TextureButton>("PopUp/YesButton");
		yesButton.Connect("pressed", this, "YesPressed");
		noButton = GetNode<TextureButton>("PopUp/NoButton");
		noButton.Connect("pressed", this, "NoPressed");
		okButton = GetNode<TextureButton>("PopUp/OKButton");
		okButton.Connect("pressed", this, "OkPressed");
	}

	/// <summary>
	/// choiceType true shows yes and no; false shows only OK.
	/// </summary>
	public void ShowWarning(bool choiceType, bool responseBack, string message = "")
	{
		sendResponse = responseBack;
		if(choiceType)
		{
			okButton.Visible = false;
			yesButton.Visible = true;
			noButton.Visible = true;
		}
		else
		{
			okButton.Visible = true;
			yesButton.Visible = false;
			noButton.Visible = false;
		}
		warningLabel.Text = message;
		myAnimation.Play("Show");
	}

	public void HideWarning()
	{
		myAnimation.Play("Hide");
	}

	public void YesPressed()
	{
		HideWarning();
		if(sendResponse)
			EmitSignal("PopUpAnswer", true);
	}

	public void NoPressed()
	{
		HideWarning();
		if(sendResponse)
			EmitSignal("PopUpAnswer", false);
	}

	/// <summary>
	/// OK reports true, the same answer as yes.
	/// </summary>
	public void OkPressed()
	{
		HideWarning();
		if(sendResponse)
			EmitSignal("PopUpAnswer", true);
	}
}
