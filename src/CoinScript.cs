/*
 * Animates one thrown coin or item. SetCoin picks a sprite frame, computes a random landing point
 * and enables _Process. _Process moves the node along a quadratic Bezier arc while growing its
 * scale. Once normalized time passes 1, the node snaps to the landing point, shows its shadow and
 * plays a landing animation. Coins flip and bounce; frames above 5 play a disappear animation
 * instead.
 */
using Godot;
public class CoinScript : Node2D
{
    private bool landed;
    private float time;
    private Vector2 finalPosition;
    private Vector2 midPosition;
    private Vector2 startPosition;

    private float timeMultiplier = 0.8f;
    private bool isCoin = true;

    private AnimationPlayer myAnimationPlayer { get; set; }
    private AnimatedSprite coinSprite { get; set; }
    private Sprite shadowSprite { get; set; }
    private Node2D coinNode { get; set; }

    public override void _Ready()
    {
        myAnimationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        coinNode = GetNode<Node2D>("CoinTransform");
        coinSprite = GetNode<AnimatedSprite>("CoinTransform/CoinSprite");
        shadowSprite = GetNode<Sprite>("CoinTransform/ShadowSprite");
        SetProcess(false);
        myAnimationPlayer.CurrentAnimation = "CoinFlip";
        // Stopping with reset rewinds CoinFlip to its start so the coin waits on its first pose
        // until SetCoin.
        myAnimationPlayer.Stop(true);
    }

    public void SetCoin(int index)
    {
        // Frames above 5 count as non-coins: they skip the flip animation and later play Disapear
        // instead of bouncing.
        if (index > 5)
        {
            isCoin = false;
        }

        shadowSprite.Visible = false;
        coinSprite.Frame = index;
        startPosition = GlobalPosition;
        // The landing point is 500 pixels below the start. The control point sits halfway across
        // in x and 800 pixels above the start, which sends the arc upward first.
        finalPosition = new Vector2(Utils.Randomizer.Range(GetViewport().Size.x - 50f, 50f), GlobalPosition.y + 500f);
        midPosition = new Vector2((GlobalPosition.x + finalPosition.x) / 2, GlobalPosition.y - 800f);
        if (isCoin)
        {
            myAnimationPlayer.Play("CoinFlip");
        }
        time = 0;
        coinNode.Scale = Vector2.One * 0.5f;
        
        coinNode.Visible = true;
        // Dividing delta by this value makes it the flight time in seconds; for example, 0.8
        // reaches time 1 after 0.8 s.
        timeMultiplier = Utils.Randomizer.Range(0.6f, 1.2f);
        SetProcess(true); 
    }
    public override void _Process(float delta)
    {
        time += delta / timeMultiplier;
        if (time <= 1)
        {
            GlobalPosition = QuadraticBezier(startPosition, midPosition, finalPosition, time);
            // Scale follows its own Bezier from 0 through 0.5 to 1.5; at time 0.5 it is 0.25·0 +
            // 0.5·0.5 + 0.25·1.5 = 0.625.
            coinNode.Scale = QuadraticBezier(Vector2.Zero, Vector2.One * 0.5f, Vector2.One * 1.5f, time);
        }
        else
        {
            // The landed flag keeps the landing step from running twice.
            if (!landed)
            {
                SetProcess(false);
                shadowSprite.Visible = true;
                GlobalPosition = finalPosition;
                coinNode.Scale = Vector2.One * 1.5f;
                landed = true;
                if (isCoin)
                {
                    myAnimationPlayer.Play("CoinFlipAndBounce");
                }
                else
                {
                    myAnimationPlayer.Play("Disapear");
                }
            }
        }
        
    }

    public void EraseCoin()
    {
        myAnimationPlayer.Stop(true);
        QueueFree();
    }

    /// <summary>
    /// De Casteljau form: two linear interpolations, then one between their results.
    /// </summary>
    private Vector2 QuadraticBezier(Vector2 p0, Vector2 p1, Vector2 p2, float t)
    {
        Vector2 q1 = p0.LinearInterpolate(p1, t);
        Vector2 q2 = p1.LinearInterpolate(p2, t);
        return q1.LinearInterpolate(q2, t);
    }

    private float Interpolate(float start, float end, float t)
    {
        if (t < 0)
            return start;
        if (t > 1)
            return end;
        return start * (1 - t) + end * t;
    }
}
