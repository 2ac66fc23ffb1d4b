using System;
using System.IO;
using System.Reflection;
using Classes;
using Enums;
using Godot;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

// The player is a process-wide singleton and the user data dir an environment variable.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh user data dir for each test class.
    /// </summary>
    public sealed class DataDir : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(Path))
            {
                Directory.Delete(Path, true);
            }
        }
    }

    /// <summary>
    /// Starts the game through the host, as a player does, and reads what the player sees.
    /// </summary>
    public abstract class GameTest : IClassFixture<DataDir>
    {
        protected Game game;

        protected GameTest(DataDir dataDir)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataDir.Path);
        }

        protected static string SaveFile(string name = "knight.json")
        {
            return System.IO.Path.Combine(OS.GetUserDataDir(), name);
        }

        /// <summary>
        /// Starts the scene as a new process would: no player in memory yet.
        /// </summary>
        protected Game Start(string scene = Game.BootScene)
        {
            typeof(Player).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            game = new Game(scene);
            return game;
        }

        /// <summary>
        /// Starts with no save at all.
        /// </summary>
        protected Game StartFresh()
        {
            Game.WaitForSave();
            foreach (string file in Directory.GetFiles(OS.GetUserDataDir()))
            {
                File.Delete(file);
            }
            return Start();
        }

        /// <summary>
        /// Writes the save an earlier session would have left: a fresh player's save, changed.
        /// </summary>
        protected static void WriteSave(Action<JObject> change)
        {
            JObject save = JObject.Parse(File.ReadAllText(SaveFile()));
            save["LastSaveDate"] = new DateTime(2000, 1, 1);
            change(save);
            File.WriteAllText(SaveFile(), save.ToString());
        }

        /// <summary>
        /// A fresh player's save with money and upgrade levels, loaded by a new start.
        /// </summary>
        protected Game StartWith(Action<JObject> change)
        {
            StartFresh();
            game.Quit();
            WriteSave(change);
            return Start();
        }

        /// <summary>
        /// A plain-capsule knight with every part at one rarity and index 0, as a save holds it.
        /// </summary>
        protected static Knight Craft(int rarity, int color = 0)
        {
            JArray parts = new JArray();
            for (int i = 0; i < (int)KnightPartEnum.PART_COUNT; i++)
            {
                parts.Add(new JObject { ["index"] = 0, ["rarity"] = rarity });
            }
            Knight knight = new JObject { ["parts"] = parts, ["capsuleColorIndex"] = color }.ToObject<Knight>();
            knight.UpdateData();
            return knight;
        }

        protected static JArray Knights(params Knight[] knights)
        {
            JArray array = new JArray();
            foreach (Knight knight in knights)
            {
                array.Add(JToken.FromObject(knight));
            }
            return array;
        }

        protected string Run(params string[] lines)
        {
            string output = null;
            foreach (string line in lines)
            {
                output = game.Run(line);
            }
            return output;
        }

        protected T Node<T>(string path) where T : class
        {
            return game.Scene.GetNodeOrNull<T>(path);
        }

        protected string Text(string path)
        {
            return Node<Label>(path).Text;
        }

        protected bool Shown(string path)
        {
            return Node<CanvasItem>(path).IsVisibleInTree();
        }
    }
}
