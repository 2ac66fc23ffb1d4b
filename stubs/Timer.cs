// Stand-in for the Godot 3 engine (see README.md): Timer, advanced by the frame step.
namespace Godot
{
    /// <summary>
    /// Autostart starts it on every entry into the tree while stopped, whereas Godot's starts it
    /// once, when it becomes ready.
    /// </summary>
    public class Timer : Node
    {
        private double timeLeft;
        private bool running;

        public float WaitTime { get; set; } = 1;

        public bool OneShot { get; set; }

        public bool Autostart { get; set; }

        public void Start(float timeSec = -1)
        {
            if (timeSec > 0)
            {
                WaitTime = timeSec;
            }
            timeLeft = WaitTime;
            running = true;
        }

        public void Stop()
        {
            running = false;
        }

        internal override void EnteredTree()
        {
            if (Autostart && !running)
            {
                Start();
            }
        }

        internal override void InternalProcess(double delta)
        {
            if (!running)
            {
                return;
            }
            timeLeft -= delta;
            if (timeLeft <= 1e-6)
            {
                if (OneShot)
                {
                    running = false;
                }
                else
                {
                    timeLeft += WaitTime;
                }
                EmitSignal("timeout");
            }
        }
    }
}
