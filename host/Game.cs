// The host (see README.md): does what the Godot executable and the unwritten .tscn files would do.
// It holds the scene data that the scripts rely on, starts a scene on the Godot stand-in and runs
// the player's commands. Tests start the game through it too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Godot;

namespace Host
{
    /// <summary>
    /// Drives the game from text commands: it builds the scene tree, steps it in 1/60-second frames
    /// and turns each command into signals, input events or property changes on nodes of the
    /// current scene.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// These three paths are the only keys of the scene factory in the constructor, so any
        /// other scene name makes the constructor throw.
        /// </summary>
        public const string BootScene = "res://Scenes/Loading.tscn";
        public const string MainScene = "res://Scenes/MainScene.tscn";
        public const string LuckStatisticsScene = "res://Scenes/TestKnightValues.tscn";

        public SceneTree Tree { get; }

        /// <summary>
        /// Node paths in commands are looked up relative to this scene, so they change meaning when
        /// the tree changes scene.
        /// </summary>
        public Node Scene
        {
            get { return Tree.CurrentScene; }
        }

        /// <summary>
        /// Runs once, before any Game is built, so the animation table is filled before the first
        /// scene plays an animation.
        /// </summary>
        static Game()
        {
            OS.ProjectName = "Game";
            // Each entry stores, under an animation name, the method names listed after it; UpDown
            // stores no methods but is marked to loop.
            Animation("InsertCoin", "EndOpening");
            Animation("Fall", "EndJunk");
            Animation("Open", "RevealKnight");
            Animation("ComboShow", "ComboEnd");
            Animation("BonusShow", "ComboEnd");
            Animation("CoinFlipAndBounce", "EraseCoin");
            Animation("Disapear", "EraseCoin");
            Animation("Float", "Destroy");
            Animation("FloatDown", "Destroy");
            Animation("Fire", "RitualUpdate", "RitualEnd");
            Animation("FireFail", "RitualEnd");
            AnimationPlayer.SceneData["UpDown"] = new AnimationPlayer.AnimationData { Loop = true };
        }

        /// <summary>
        /// Program catches the ArgumentException below and exits with code 1.
        /// </summary>
        public Game(string scene = BootScene)
        {
            Tree = new SceneTree(new Dictionary<string, Func<Node>>
            {
                { BootScene, () => new Loading() },
                { MainScene, BuildMainScene },
                { LuckStatisticsScene, () => new TestKnightValues() },
            });
            if (Tree.ChangeScene(scene) != Error.Ok)
            {
                throw new ArgumentException("no such scene: " + scene);
            }
            // One zero-length frame is stepped before the timed frames start.
            Tree.Idle(0);
            // The first second of frames, in which the main scene slides in, passes before the
            // first command, as it would before a player's first touch.
            Wait("1");
        }

        /// <summary>
        /// Runs one command line; returns what it prints, or null.
        /// </summary>
        public string Run(string line)
        {
            // Runs of spaces are dropped, so "  wait   2 " splits into "wait" and "2"; a blank
            // line gives no words and prints nothing.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return null;
            }
            // Every command takes an argument, so a lone word is ignored.
            if (words.Length < 2)
            {
                return "ignored: " + line;
            }
            try
            {
                // The second word is looked up as a node path even for swipe and wait, which read
                // it as a number and never use the node.
                return Run(words, Scene.GetNodeOrNull<Node>(words[1]), line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                return "ignored: " + line;
            }
        }

        private string Run(string[] words, Node node, string line)
        {
            switch (words[0])
            {
                case "press":
                case "toggle":
                case "hold":
                    BaseButton button = node as BaseButton;
                    // Hidden and disabled buttons are refused, as a player could not reach them.
                    if (button == null || !button.IsVisibleInTree() || button.Disabled)
                    {
                        return "ignored: " + line + " (no visible, enabled button there)";
                    }
                    // Hold keeps Pressed set for the given seconds of frames, then clears it, and
                    // emits no pressed signal.
                    if (words[0] == "hold")
                    {
                        button.Pressed = true;
                        Wait(words[2]);
                        button.Pressed = false;
                        return null;
                    }
                    if (words[0] == "toggle")
                    {
                        // Pressed is flipped before the signal, so the handler reads the new
                        // state.
                        button.Pressed = !button.Pressed;
                    }
                    button.EmitSignal("pressed");
                    return null;
                case "click":
                    InputEventMouseButton click = new InputEventMouseButton { ButtonIndex = (int)ButtonList.Left, Pressed = true };
                    if (node is Control control && control.IsVisibleInTree())
                    {
                        control.EmitSignal("gui_input", click);
                        return null;
                    }
                    // An area gets its input handler called directly, with the root viewport and
                    // shape index 0.
                    if (node is CollisionObject2D area && area.IsVisibleInTree())
                    {
                        area._InputEvent(Tree.Root, click, 0);
                        return null;
                    }
                    return "ignored: " + line + " (no visible control or area there)";
                case "swipe":
                    // The drag runs horizontally through x 540 at y 960; swipe 200 presses at
                    // (440, 960) and releases at (640, 960), and a negative width drags leftwards.
                    float dx = float.Parse(words[1], CultureInfo.InvariantCulture);
                    Tree.Input(new InputEventMouseButton { ButtonIndex = (int)ButtonList.Left, Pressed = true, Position = new Vector2(540 - dx / 2, 960) });
                    Tree.Input(new InputEventMouseButton { ButtonIndex = (int)ButtonList.Left, Pressed = false, Position = new Vector2(540 + dx / 2, 960) });
                    return null;
                case "wait":
                    Wait(words[1]);
                    return null;
                // A Label prints its text; any other node prints whether it is visible in the tree
                // and its children's names.
                case "print":
                    if (node is Label label)
                    {
                        return label.Text;
                    }
                    if (node == null)
                    {
                        return "ignored: " + line + " (no node there)";
                    }
                    List<string> children = new List<string>();
                    for (int i = 0; i < node.GetChildCount(); i++)
                    {
                        children.Add(node.GetChild(i).Name);
                    }
                    // A node that is not a CanvasItem always reads as visible.
                    string visibility = node is CanvasItem item && !item.IsVisibleInTree() ? "hidden" : "visible";
                    return visibility + ": " + string.Join(", ", children);
            }
            // Unknown command words end here.
            return "ignored: " + line;
        }

        /// <summary>
        /// Sends the quit request and lets the save that it starts finish.
        /// </summary>
        public void Quit()
        {
            // The quit notification goes to every node under the root, the same path a window
            // close takes; a save it starts runs in the background, hence the wait after it.
            Tree.Root.PropagateNotification(Node.NotificationWmQuitRequest);
            WaitForSave();
        }

        /// <summary>
        /// Waits until the save running in the background, if any, is written.
        /// </summary>
        public static void WaitForSave()
        {
            // The private static saving flag is read through reflection and polled every 10 ms, at
            // most 1000 times, so the wait gives up after about 10 seconds.
            FieldInfo saving = typeof(Utils.SaveManager).GetField("saving", BindingFlags.NonPublic | BindingFlags.Static);
            for (int i = 0; i < 1000 && (bool)saving.GetValue(null); i++)
            {
                System.Threading.Thread.Sleep(10);
            }
        }

        private void Wait(string seconds)
        {
            // Seconds are rounded to whole 60 fps frames: "0.5" gives 30 frames and "0.01" gives
            // 0.6, rounded to 1; a negative value steps none.
            int frames = (int)Math.Round(float.Parse(seconds, CultureInfo.InvariantCulture) * 60);
            for (int i = 0; i < frames; i++)
            {
                Tree.Idle(1 / 60f);
            }
        }

        private static void Animation(string name, params string[] methods)
        {
            AnimationPlayer.SceneData[name] = new AnimationPlayer.AnimationData { Methods = methods };
        }

        /// <summary>
        /// What MainScene.tscn holds that the scripts rely on; GetNode makes the rest.
        /// </summary>
        private static Node BuildMainScene()
        {
            GameManager main = new GameManager { Name = "MainScene" };
            MuseumScript museum = new MuseumScript { Name = "Museum" };
            Node2D pedestals = new Node2D { Name = "Pedestal" };
            // One pedestal is made for each slot of the largest museum size, the last entry of
            // museumSizes, each with a KnightPlace and an arrow holder wrapping the ClickMeArrow
            // script.
            for (int i = 0; i < Constants.UpgradeData.museumSizes[Constants.UpgradeData.museumSizes.Length - 1]; i++)
            {
                Sprite pedestal = new Sprite { Name = "Pedestal" + i };
                Node2D arrow = new Node2D { Name = "ClickMeArrow" };
                arrow.AddChild(new ClickMeArrow { Name = "ClickMeArrow" });
                pedestal.AddChild(new Node2D { Name = "KnightPlace" });
                pedestal.AddChild(arrow);
                pedestals.AddChild(pedestal);
            }
            museum.AddChild(pedestals);
            main.AddChild(museum);
            DispenserScript dispenser = new DispenserScript { Name = "Dispenser" };
            dispenser.AddChild(new TouchArea { Name = "TouchArea" });
            main.AddChild(dispenser);
            // The main timer starts itself and fires every 60 seconds of stepped frames.
            main.AddChild(new Timer { Name = "MainTimer", WaitTime = 60, Autostart = true });
            return main;
        }
    }
}
