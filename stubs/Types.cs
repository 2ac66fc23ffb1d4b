// Stand-in for the Godot 3 engine (see README.md): value types, input events, random numbers and
// the user data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Godot
{
    public struct Vector2
    {
        public float x;
        public float y;

        public static readonly Vector2 Zero = new Vector2(0, 0);
        public static readonly Vector2 One = new Vector2(1, 1);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float Length()
        {
            return (float)Math.Sqrt(x * x + y * y);
        }

        public Vector2 LinearInterpolate(Vector2 b, float t)
        {
            return new Vector2(x + (b.x - x) * t, y + (b.y - y) * t);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static Vector2 operator *(Vector2 v, float scale)
        {
            return new Vector2(v.x * scale, v.y * scale);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// From an HTML colour, "#rrggbb".
        /// </summary>
        public Color(string rgba)
        {
            // Reads only the first six hex digits as red, green and blue and sets alpha to 1;
            // Godot 3 also takes an eight-digit string, read alpha first (ARGB), which this stub
            // would read with every channel shifted.
            string hex = rgba.TrimStart('#');
            r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
            g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
            b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
            a = 1;
        }
    }

    public static class Colors
    {
        public static Color White { get { return new Color(1, 1, 1); } }
        public static Color Red { get { return new Color(1, 0, 0); } }
        public static Color Green { get { return new Color(0, 1, 0); } }
        public static Color LightGray { get { return new Color(0.83f, 0.83f, 0.83f); } }
        public static Color Gold { get { return new Color(1, 0.84f, 0); } }
    }

    public enum ButtonList
    {
        Left = 1,
        Right = 2,
        Middle = 3,
    }

    public class InputEvent : Resource
    {
        public virtual bool IsPressed()
        {
            return false;
        }
    }

    public class InputEventMouseButton : InputEvent
    {
        public int ButtonIndex { get; set; }

        public bool Pressed { get; set; }

        public Vector2 Position { get; set; }

        public override bool IsPressed()
        {
            return Pressed;
        }
    }

    public class RandomNumberGenerator : Reference
    {
        private Random random = new Random(0);

        public void Randomize()
        {
            random = new Random();
        }

        /// <summary>
        /// Both bounds are inclusive, in either order.
        /// </summary>
        public int RandiRange(int from, int to)
        {
            return (int)random.NextInt64(Math.Min(from, to), (long)Math.Max(from, to) + 1);
        }

        public float RandfRange(float from, float to)
        {
            return from + (float)random.NextDouble() * (to - from);
        }
    }

    public static class OS
    {
        /// <summary>
        /// The project's name, as its settings give it; set by the host.
        /// </summary>
        public static string ProjectName { get; set; } = "";

        /// <summary>
        /// Godot's rule on Linux: $XDG_DATA_HOME (default ~/.local/share)/godot/app_userdata/name.
        /// </summary>
        public static string GetUserDataDir()
        {
            // Uses this Linux path on every platform and creates the folder on each call; Godot 3
            // uses other folders on Windows and macOS and honours a custom user dir from the
            // project settings.
            string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            if (string.IsNullOrEmpty(dataHome))
            {
                dataHome = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", ".local", "share");
            }
            string directory = Path.Combine(dataHome, "godot", "app_userdata", ProjectName);
            Directory.CreateDirectory(directory);
            return directory;
        }
    }
}

namespace Godot.Collections
{
    public class Array : IEnumerable<object>
    {
        private readonly List<object> items = new List<object>();

        public Array(params object[] array)
        {
            items.AddRange(array);
        }

        public void Add(object item)
        {
            items.Add(item);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
