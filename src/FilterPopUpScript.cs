/*
 * Offers seven filter buttons in a popup and reports the choice through FilterPopUpAnswer. A
 * button press hides the popup and emits that button's index, 0 to 6. A left-click press on the
 * background cancels it and emits -1.
 */
using Godot;

public class FilterPopUpScript : Control
{
	[Signal]
	delegate void FilterPopUpAnswer(int value);

	Panel backgroundPanel;
	AnimationPlayer myAnimation;
	TextureButton[] filterButtons;

	public override void _Ready()
	{
		myAnimation = GetNode<AnimationPlayer>("AnimationPlayer");
		backgroundPanel = GetNode<Panel>("Background");
		backgroundPanel.Connect("gui_input", this, "BackgroundClicked");
		filterButtons = new TextureButton[7];
		filterButtons[0] = GetNode<TextureButton>("PopUp/NoneButton");
		filterButtons[1] = GetNode<TextureButton>("PopUp/StarButton");
		filterButtons[2] = GetNode<TextureButton>("PopUp/SquareButton");
		filterButtons[3] = GetNode<TextureButton>("PopUp/HeartButton");
		filterButtons[4] = GetNode<TextureButton>("PopUp/CrossButton");
		filterButtons[5] = GetNode<TextureButton>("PopUp/CircleButton");
		filterButtons[6] = GetNode<TextureButton>("PopUp/OctoButton");

		for(int i = 0; i < filterButtons.Length; i++)
		{
			// The bound array adds i as an extra argument, so ButtonPressed receives the index of
			// the button that was pressed.
			filterButtons[i].Connect("pressed", this, "ButtonPressed", new Godot.Collections.Array{i});
		}
	}

	public void ShowWindow()
	{
		myAnimation.Play("Show");
	}

	public void HideWindow()
	{
		myAnimation.Play("Hide");
	}

	public void ButtonPressed(int index)
	{
		HideWindow();
		EmitSignal("FilterPopUpAnswer", index);
	}

	public void BackgroundClicked(InputEvent clickEvent)
	{
		// Only mouse button events count: a press, not a release, and only with the left button.
		if(clickEvent is InputEventMouseButton)
		{
			// Canceling
			if(clickEvent.IsPressed() && 
				((InputEventMouseButton)clickEvent).ButtonIndex == 
				((int)ButtonList.Left))
			{
				HideWindow();
				EmitSignal("FilterPopUpAnswer", -1);
			}
		}
	}
}
