using Godot;
using System;

public class TouchArea : Area2D
{
    // Called when the node enters the scene tree for the first time.
    public override void _Ready()
    {

    }

    /// <summary>
    /// Forwards only left-button presses to the parent; releases and other buttons are ignored.
    /// </summary>
    public override void _InputEvent(Godot.Object viewport, InputEvent @event, int shapeIdx)
    {
        if(@event is InputEventMouseButton && @event.IsPressed())
        {
            InputEventMouseButton touch = @event as InputEventMouseButton;

            if(touch.ButtonIndex == (int)ButtonList.Left)
            {
                // The parent must define a TouchEvent method.
                GetParent().Call("TouchEvent");
            }
        }
    }
}
