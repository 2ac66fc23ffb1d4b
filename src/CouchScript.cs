/*
 * Plays a touch animation on the couch and launches one coin per given index. Each coin is cloned
 * from a single instance built in _Ready that is never added to the tree itself. While no
 * animation runs and the couch button is held, each frame calls TouchCouch on the parent.
 */
using Godot;
using System.Collections.Generic;

public class CouchScript : Node2D
{
    CoinScript coinScene;
    AnimationPlayer animationPlayer;
    Sprite couchSprite;
    TextureButton couchButton;

    public override void _Ready()
    {
        couchSprite = GetNode<Sprite>("CouchSprite");
        animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        animationPlayer.Stop(true);
        couchButton = GetNode<TextureButton>("CouchButton");
        coinScene = GD.Load<PackedScene>(Constants.ResourcePaths.coinScene).Instance<CoinScript>();
        SetProcess(true);
    }

    public void TouchCouch(List<int> coinIndexes)
    {
        animationPlayer.Play("Couch_Touch");

        foreach (int index in coinIndexes)
        {

            CoinScript coinClone = (CoinScript)coinScene.Duplicate((int)(Node.DuplicateFlags.Signals | Node.DuplicateFlags.Groups | Node.DuplicateFlags.Scripts));
            // The clone is added first so its _Ready fetches its child nodes before SetCoin uses
            // them.
            AddChild(coinClone);
            coinClone.GlobalPosition = couchSprite.GlobalPosition;
            coinClone.SetCoin(index);
        }
    }

    public override void _Process(float delta)
    {
        if (!animationPlayer.IsPlaying() && couchButton.Pressed)
        {
            GetParent().Call("TouchCouch");
        }
    }

    public void TouchEvent()
    {
        
    }

}
