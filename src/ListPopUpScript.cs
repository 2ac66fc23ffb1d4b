/*
 * Lets the user step through a list of box indexes with arrow buttons, showing each box's name
 * from Classes.Player.Instance. The choice is reported through the ListAnswer signal: the selected
 * index on OK, or -1 on cancel. ShowList must run first, since the arrow and OK handlers read
 * indexesList.
 */
using Godot;
using System;
using System.Collections.Generic;

public class ListPopUpScript : Control
{
	AnimationPlayer myAnimation;
	Label listLabel;
	TextureButton okButton;
	TextureButton nokButton;
	TextureButton leftButton;
	TextureButton rightButton;

	List<int> indexesList;
	int currentIndex;

	[Signal]
    delegate void ListAnswer(int index);
	
	public override void _Ready()
	{
		myAnimation = GetNode<AnimationPlayer>("AnimationPlayer");
		listLabel = GetNode<Label>("PopUp/BoxLabel");

		okButton = GetNode<TextureButton>("PopUp/OKButton");
		// The bound argument tells OkPressed whether OK (true) or cancel (false) was pressed.
		okButton.Connect("pressed", this, "OkPressed",new Godot.Collections.Array { true } );
		nokButton = GetNode<TextureButton>("PopUp/NOKButton");
		nokButton.Connect("pressed", this, "OkPressed",new Godot.Collections.Array { false } );

		leftButton = GetNode<TextureButton>("PopUp/LeftButton");
		// The bound argument is true for left and false for right.
		leftButton.Connect("pressed", this, "ArrowPressed",new Godot.Collections.Array { true } );
		rightButton = GetNode<TextureButton>("PopUp/RightButton");
		rightButton.Connect("pressed", this, "ArrowPressed",new Godot.Collections.Array { false } );
	}

	public void ShowList(List<int> newList)
	{
		indexesList = newList;
		currentIndex = 0;
		// An empty list throws here, because entry 0 is read at once.
		listLabel.Text = Classes.Player.Instance.BoxName(indexesList[currentIndex]);
		myAnimation.Play("Show");
	}

	public void HideList()
	{
		myAnimation.Play("Hide");
	}

	public void ArrowPressed(bool left)
	{
		// The index wraps around: with 3 entries, left from 0 gives 2 and right from 2 gives 0.
		if(left)
		{
			if(currentIndex > 0)
				currentIndex--;
			else
				currentIndex = indexesList.Count - 1;
		}
		else
		{
			if(currentIndex < indexesList.Count - 1)
				currentIndex++;
			else
				currentIndex = 0;
		}

		listLabel.Text = Classes.Player.Instance.BoxName(indexesList[currentIndex]);
	}

	public void OkPressed(bool ok)
	{
		// The pop-up starts hiding before the answer is emitted.
		HideList();
		if(ok)
			EmitSignal("ListAnswer", indexesList[currentIndex]);
		else
			EmitSignal("ListAnswer", -1);
	}
}
