// Stand-in for the Godot 3 engine (see README.md): 2D canvas nodes. Nothing is drawn; they hold
// the properties that the scripts read and set.
namespace Godot
{
    /// <summary>
    /// Duplicate copies only Visible among these nodes' properties, whereas Godot's duplicate also
    /// copies stored properties such as Modulate, Position and Texture.
    /// </summary>
    public class CanvasItem : Node
    {
        private bool visible = true;

        /// <summary>
        /// Emits visibility_changed when the value changes inside the tree.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    if (InsideTree)
                    {
                        EmitSignal("visibility_changed");
                    }
                }
            }
        }

        public Color Modulate { get; set; } = Colors.White;

        public Color SelfModulate { get; set; } = Colors.White;

        public bool IsVisibleInTree()
        {
            if (!InsideTree)
            {
                return false;
            }
            for (Node node = this; node != null; node = node.GetParent())
            {
                if (node is CanvasItem item && !item.Visible)
                {
                    return false;
                }
            }
            return true;
        }

        internal override void CopyProperties(Node copy)
        {
            ((CanvasItem)copy).visible = visible;
        }
    }

    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }

        public Vector2 Scale { get; set; } = Vector2.One;

        public float RotationDegrees { get; set; }

        /// <summary>
        /// Its own position plus its Node2D ancestors'.
        /// </summary>
        public Vector2 GlobalPosition
        {
            get
            {
                // Only positions are added up, unlike Godot, where a parent's scale and rotation
                // also transform where the child lands.
                return GetParent() is Node2D parent ? parent.GlobalPosition + Position : Position;
            }
            set
            {
                Position = GetParent() is Node2D parent ? value - parent.GlobalPosition : value;
            }
        }
    }

    public class Sprite : Node2D
    {
        public Texture Texture { get; set; }
    }

    public class AnimatedSprite : Node2D
    {
        public int Frame { get; set; }
    }

    public class Particles2D : Node2D
    {
    }

    public class CollisionObject2D : Node2D
    {
        public virtual void _InputEvent(Object viewport, InputEvent @event, int shapeIdx)
        {
        }
    }

    public class Area2D : CollisionObject2D
    {
    }
}
