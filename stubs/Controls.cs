// Stand-in for the Godot 3 engine (see README.md): UI controls. There is no layout engine, so a
// control's RectSize is the viewport's size.
namespace Godot
{
    /// <summary>
    /// Anchors, margins and RectMinSize are only stored and never change RectSize, and
    /// AddColorOverride keeps no color, whereas Godot uses both for layout and drawing.
    /// </summary>
    public class Control : CanvasItem
    {
        public float MarginLeft { get; set; }

        public float MarginTop { get; set; }

        public float MarginRight { get; set; }

        public float MarginBottom { get; set; }

        public float AnchorLeft { get; set; }

        public float AnchorTop { get; set; }

        public float AnchorRight { get; set; }

        public float AnchorBottom { get; set; }

        public Vector2 RectMinSize { get; set; }

        public Vector2 RectPosition { get; set; }

        public Vector2 RectSize
        {
            get { return Viewport.ScreenSize; }
        }

        public void AddColorOverride(string name, Color color)
        {
        }
    }

    public class TextureRect : Control
    {
        public Texture Texture { get; set; }

        public bool FlipH { get; set; }

        public bool FlipV { get; set; }
    }

    public class BaseButton : Control
    {
        public bool Pressed { get; set; }

        public bool Disabled { get; set; }
    }

    public class TextureButton : BaseButton
    {
    }

    public class Label : Control
    {
        public string Text { get; set; } = "";

        internal override void CopyProperties(Node copy)
        {
            base.CopyProperties(copy);
            ((Label)copy).Text = Text;
        }
    }

    public class Panel : Control
    {
    }

    public class Container : Control
    {
    }

    public class ScrollContainer : Container
    {
        public int ScrollHorizontal { get; set; }

        public int ScrollVertical { get; set; }
    }

    public class BoxContainer : Container
    {
    }

    public class HBoxContainer : BoxContainer
    {
    }

    public class VBoxContainer : BoxContainer
    {
    }

    public class Range : Control
    {
        public float MinValue { get; set; }

        public float MaxValue { get; set; } = 100;

        /// <summary>
        /// Not clamped between MinValue and MaxValue, unlike Godot's Range.
        /// </summary>
        public float Value { get; set; }
    }

    public class TextureProgress : Range
    {
        public Texture TextureOver { get; set; }
    }
}
