/*
 * Queries the player singleton once, discarding the result, then switches to the main scene.
 */
using Godot;
using Classes;

public class Loading : Node
{
    public override void _Ready()
    {
        Player.Instance.GetCurrentUpgradeLevel(Enums.UpgradeType.NONE);
        GetTree().ChangeScene("res://Scenes/MainScene.tscn");
    }
}
