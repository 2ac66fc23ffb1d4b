/*
 * Shows one knight built from layered sprites, with scale, position and starting animation set by
 * the display mode. _Ready fetches the animation player and sprite nodes and hides everything, so
 * LoadKnight must run after it. LoadKnight assigns textures and tints, and adds a particle emitter
 * for non-normal capsule types. Grow and Fall each play once until EndJunk clears their flags, and
 * in dispenser mode EndJunk also calls a node three levels up.
 */
using Godot;
using System;
using Classes;
using Enums;
using Constants;

public class KnightScript : Node2D
{
    //Knight depictions
    private Sprite[] sprites;

    //nodes
    private Particles2D shinyParticles;
    private AnimationPlayer animPlayer;

    //booleans
    private bool junked;
    private bool grown;
    private KnightDisplayModes currentDisplayMode;

    public override void _Ready()
    {
        SetProcess(false);

        Scale = new Vector2(2, 2);

        //animation nodes
        animPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        // Setting Fall and then stopping leaves the player on that animation without playing it.
        animPlayer.CurrentAnimation = "Fall";
        animPlayer.Stop();

        //Load Sprites
        sprites = new Sprite[(int)KnightSpriteEnum.SPRITE_COUNT];

        // sprites is indexed by KnightSpriteEnum, with one node path per part in
        // ResourcePaths.knightSprites.
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i] = GetNode<Sprite>(ResourcePaths.knightSprites[i]);
            sprites[i].Visible = false;
            sprites[i].SelfModulate = Colors.White;
        }

        //start hidden
        Visible = false;
    }

    public void LoadKnight(Knight knightData, KnightDisplayModes displayMode = KnightDisplayModes.DISPENSER, float animationSpeed = 1f)
    {
        currentDisplayMode = displayMode;

        // CAPSULE and RITUAL only set the scale and keep the previous animation and position.
        switch (currentDisplayMode)
        {
            case KnightDisplayModes.CAPSULE:
                Scale = new Vector2(0.04f, 0.04f);
                break;
            case KnightDisplayModes.DISPENSER:
                Scale = new Vector2(2, 2);
                animPlayer.CurrentAnimation = "Grow";
                Position = new Vector2(0, 0);
                break;
            case KnightDisplayModes.RITUAL:
                Scale = new Vector2(0.8f, 0.8f);
                break;
            case KnightDisplayModes.STORAGE:
                animPlayer.CurrentAnimation = "Show";
                Position = new Vector2(540f, 2400f);
                Scale = new Vector2(1, 1);
                break;
        }

        //setup shiny content
        if (shinyParticles != null && IsInstanceValid(shinyParticles))
        {
            // Frees the previous knight's emitter so that reloading does not stack particles.
            shinyParticles.QueueFree();
        }

        if (knightData.CapsuleType != CapsuleTypes.NORMAL)
        {
            // CapsuleTypes value 1 maps to emitter 0, because NORMAL takes the first enum slot and
            // has no emitter.
            shinyParticles = GD.Load<PackedScene>(ResourcePaths.shinyEmiters[(int)knightData.CapsuleType - 1]).Instance<Particles2D>();
            AddChild(shinyParticles);
        }

        //Set Animation parameters
        animPlayer.Stop();
        // Stopping here means the selected CurrentAnimation waits for ShowKnight, GrowKnight or
        // DiscardKnight.
        animPlayer.PlaybackSpeed = animationSpeed;

        RotationDegrees = 0;

        //attribute textures to sprites
        String texturePath = "";

        for (int i = 0; i < sprites.Length; i++)
        {
            texturePath = knightData.GetTexturePath((KnightSpriteEnum)i);

            // An empty path means the knight lacks that part, so its sprite is hidden.
            if (texturePath != "")
            {
                sprites[i].Visible = true;
                sprites[i].SelfModulate = Colors.White;
                sprites[i].Texture = GD.Load<Texture>(texturePath);

                switch ((KnightSpriteEnum)i)
                {
                    // Only these parts take a colour from the knight data; every other shown part
                    // stays white.
                    case KnightSpriteEnum.CAPE_COLOR:
                    case KnightSpriteEnum.LEFT_HAND_ENCHANT:
                    case KnightSpriteEnum.RIGHT_HAND_ENCHANT:
                        sprites[i].SelfModulate = knightData.GetPartColor((KnightSpriteEnum)i);
                        break;
                }
            }
            else
            {
                sprites[i].Visible = false;
            }
        }

        Visible = true;
    }

    public void ShowKnight()
    {
        animPlayer.Play("Show");
    }

    public void HideKnight()
    {
        animPlayer.Play("Hide");
    }
    public void GrowKnight()
    {
        // The flag stops repeated calls from restarting Grow until EndJunk clears it.
        if (!grown)
        {
            animPlayer.Play("Grow");
            grown = true;
        }
    }

    public void DiscardKnight()
    {
        if (!junked)
        {
            animPlayer.Play("Fall");
            junked = true;
        }
    }

    public void EndJunk()
    {
        junked = false;
        grown = false;

        if (currentDisplayMode == KnightDisplayModes.DISPENSER)
        {
            // Depends on the scene tree depth: the node three parents up must provide
            // CanOpenAgain.
            GetParent().GetParent().GetParent().Call("CanOpenAgain");
        }
    }

    public override void _ExitTree()
    {
        base._ExitTree();

        // Drops node references and queues this node for freeing as it leaves the tree.
        sprites = null;
        shinyParticles = null;
        animPlayer = null;

        QueueFree();
    }
}
