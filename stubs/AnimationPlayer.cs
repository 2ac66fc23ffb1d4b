// Stand-in for the Godot 3 engine (see README.md): AnimationPlayer. Nothing is animated; an
// animation lasts its length (from the host's scene data, default 1 s) divided by PlaybackSpeed.
// At its end it calls the methods that the scene data lists for it on the player's parent
// (Godot's default root node), emits animation_finished, and stops, or starts over if it loops.
using System.Collections.Generic;

namespace Godot
{
    public class AnimationPlayer : Node
    {
        /// <summary>
        /// What the unwritten scenes say of an animation, by name; filled by the host.
        /// </summary>
        public class AnimationData
        {
            public float Length = 1;
            public string[] Methods = new string[0];
            public bool Loop;
        }

        public static readonly Dictionary<string, AnimationData> SceneData = new Dictionary<string, AnimationData>();

        private string assigned = "";
        private double position;
        private bool playing;

        public float PlaybackSpeed { get; set; } = 1;

        /// <summary>
        /// Setting it plays that animation; it reads "" while nothing plays.
        /// </summary>
        public string CurrentAnimation
        {
            get
            {
                return playing ? assigned : "";
            }
            set
            {
                if (value == "")
                {
                    Stop();
                }
                else
                {
                    Play(value);
                }
            }
        }

        public void Play(string name = "", float customBlend = -1, float customSpeed = 1, bool fromEnd = false)
        {
            if (name == "")
            {
                name = assigned;
            }
            if (name != assigned || position >= Data(name).Length)
            {
                position = 0;
            }
            assigned = name;
            playing = true;
        }

        public void Stop(bool reset = true)
        {
            playing = false;
            if (reset)
            {
                position = 0;
            }
        }

        public bool IsPlaying()
        {
            return playing;
        }

        internal override void InternalProcess(double delta)
        {
            if (!playing)
            {
                return;
            }
            AnimationData data = Data(assigned);
            position += delta * PlaybackSpeed;
            if (position >= data.Length - 1e-6)
            {
                string name = assigned;
                if (data.Loop)
                {
                    position = 0;
                }
                else
                {
                    position = data.Length;
                    playing = false;
                }
                foreach (string method in data.Methods)
                {
                    GetParent().Call(method);
                }
                EmitSignal("animation_finished", name);
            }
        }

        private static AnimationData Data(string name)
        {
            return SceneData.TryGetValue(name, out AnimationData data) ? data : new AnimationData();
        }
    }
}
