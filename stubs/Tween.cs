// Stand-in for the Godot 3 engine (see README.md): Tween. Nothing moves in between; when an
// interpolation's time is up, the property (Godot's snake_case name mapped to the C# property) is
// set to its end value and tween_completed is emitted, then tween_all_completed when none remain.
using System.Collections.Generic;
using System.Reflection;

namespace Godot
{
    /// <summary>
    /// The initial value is never set on the object, and an indexed property such as position:x is
    /// not resolved. Godot starts the property from that value and supports such subpaths.
    /// </summary>
    public class Tween : Node
    {
        public enum TransitionType
        {
            Linear,
            Sine,
            Quint,
            Quart,
            Quad,
            Expo,
            Elastic,
            Cubic,
            Circ,
            Bounce,
            Back,
        }

        public enum EaseType
        {
            In,
            Out,
            InOut,
            OutIn,
        }

        private class Interpolation
        {
            public Object Target;
            public string Property;
            public object FinalValue;
            public double TimeLeft;
        }

        private readonly List<Interpolation> interpolations = new List<Interpolation>();
        private bool active;

        public bool InterpolateProperty(Object @object, string property, object initialVal, object finalVal, float duration, TransitionType transType = TransitionType.Linear, EaseType easeType = EaseType.InOut, float delay = 0)
        {
            interpolations.Add(new Interpolation { Target = @object, Property = property, FinalValue = finalVal, TimeLeft = duration + delay });
            return true;
        }

        public bool Start()
        {
            active = true;
            return true;
        }

        public bool RemoveAll()
        {
            interpolations.Clear();
            active = false;
            return true;
        }

        internal override void InternalProcess(double delta)
        {
            if (!active || interpolations.Count == 0)
            {
                return;
            }
            foreach (Interpolation interpolation in interpolations.ToArray())
            {
                if (!interpolations.Contains(interpolation))
                {
                    continue;
                }
                if (!IsInstanceValid(interpolation.Target))
                {
                    interpolations.Remove(interpolation);
                    continue;
                }
                interpolation.TimeLeft -= delta;
                if (interpolation.TimeLeft <= 1e-6)
                {
                    interpolations.Remove(interpolation);
                    string name = "";
                    foreach (string word in interpolation.Property.Split('_'))
                    {
                        name += char.ToUpperInvariant(word[0]) + word.Substring(1);
                    }
                    PropertyInfo property = interpolation.Target.GetType().GetProperty(name);
                    property.SetValue(interpolation.Target, Coerce(interpolation.FinalValue, property.PropertyType));
                    EmitSignal("tween_completed", interpolation.Target, interpolation.Property);
                    if (interpolations.Count == 0 && active)
                    {
                        active = false;
                        EmitSignal("tween_all_completed");
                    }
                }
            }
        }
    }
}
