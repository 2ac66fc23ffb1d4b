/*
 * Plays the UpDown animation on itself as soon as the node is ready.
 */
using Godot;

public class ClickMeArrow : AnimationPlayer
{
    public override void _Ready()
    {
        Play("UpDown");
    }
}
