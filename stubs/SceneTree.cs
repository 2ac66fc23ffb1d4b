// Stand-in for the Godot 3 engine (see README.md): the main loop. Scene paths are resolved
// through the scene data that the host hands in, in place of the unwritten .tscn files.
using System;
using System.Collections.Generic;

namespace Godot
{
    public class SceneTree : Object
    {
        private readonly Dictionary<string, Func<Node>> scenes;
        private string pendingScene;

        public Viewport Root { get; } = new Viewport { Name = "root" };

        public Node CurrentScene { get; private set; }

        public SceneTree(Dictionary<string, Func<Node>> sceneData)
        {
            scenes = sceneData;
            Root.Enter(this);
        }

        /// <summary>
        /// Like the engine, the scene changes at the end of the frame.
        /// </summary>
        public Error ChangeScene(string path)
        {
            if (!scenes.ContainsKey(path))
            {
                return Error.FileNotFound;
            }
            pendingScene = path;
            return Error.Ok;
        }

        /// <summary>
        /// One frame: timers, tweens and animation players advance, then the nodes that process
        /// run _Process; queued frees and a scene change happen at the end.
        /// </summary>
        public bool Idle(float delta)
        {
            List<Node> nodes = new List<Node>();
            Root.Collect(nodes);
            foreach (Node node in nodes)
            {
                if (!node.Freed && node.GetTree() == this)
                {
                    node.InternalProcess(delta);
                }
            }
            foreach (Node node in nodes)
            {
                if (!node.Freed && node.GetTree() == this && node.Processing)
                {
                    Guard(() => node._Process(delta));
                }
            }
            FlushFrame();
            return false;
        }

        /// <summary>
        /// Sends an input event to the nodes that override _Input, last node first.
        /// </summary>
        public void Input(InputEvent @event)
        {
            List<Node> nodes = new List<Node>();
            Root.Collect(nodes);
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                Node node = nodes[i];
                if (!node.Freed && node.Overrides("_Input"))
                {
                    Guard(() => node._Input(@event));
                }
            }
        }

        private void FlushFrame()
        {
            while (Node.FreeQueue.Count > 0 || pendingScene != null)
            {
                while (Node.FreeQueue.Count > 0)
                {
                    Node node = Node.FreeQueue[0];
                    Node.FreeQueue.RemoveAt(0);
                    node.Free();
                }
                if (pendingScene != null)
                {
                    string path = pendingScene;
                    pendingScene = null;
                    CurrentScene?.Free();
                    CurrentScene = scenes[path]();
                    Root.AddChild(CurrentScene);
                }
            }
        }
    }
}
