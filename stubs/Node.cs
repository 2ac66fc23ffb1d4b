// Stand-in for the Godot 3 engine (see README.md): the node tree. GetNode creates what it does not
// find, in place of the unwritten scene files: the last segment as the asked type, a missing
// intermediate as the Godot class of that name if there is one, else a plain node that is swapped
// for the asked type, children kept, when it is later asked for as another type.
using System;
using System.Collections.Generic;

namespace Godot
{
    /// <summary>
    /// Unlike Godot, GetNode and GetNodeOrNull do not resolve an absolute path from the root. A
    /// leading slash gives an empty first segment that is looked up among this node's children.
    /// </summary>
    public class Node : Object
    {
        public enum DuplicateFlags
        {
            Signals = 1,
            Groups = 2,
            Scripts = 4,
            UseInstancing = 8,
        }

        public const int NotificationWmFocusIn = 1004;
        public const int NotificationWmFocusOut = 1005;
        public const int NotificationWmQuitRequest = 1006;
        public const int NotificationWmGoBackRequest = 1007;
        public const int NotificationAppPaused = 1015;

        internal static readonly List<Node> FreeQueue = new List<Node>();
        private static readonly Dictionary<(Type, string), bool> overrides = new Dictionary<(Type, string), bool>();

        private readonly List<Node> children = new List<Node>();
        private Node parent;
        private SceneTree tree;
        private bool ready;
        private bool? processing;

        public string Name { get; set; } = "";

        public virtual void _Ready()
        {
        }

        public virtual void _Process(float delta)
        {
        }

        public virtual void _Input(InputEvent @event)
        {
        }

        public virtual void _ExitTree()
        {
        }

        public SceneTree GetTree()
        {
            return tree;
        }

        public Viewport GetViewport()
        {
            return tree?.Root;
        }

        public Node GetParent()
        {
            return parent;
        }

        public T GetParent<T>() where T : class
        {
            return parent as T;
        }

        public int GetChildCount()
        {
            return children.Count;
        }

        public Node GetChild(int idx)
        {
            return children[idx];
        }

        public T GetChild<T>(int idx) where T : class
        {
            return (T)(object)children[idx];
        }

        public void SetProcess(bool enable)
        {
            processing = enable;
        }

        public void QueueFree()
        {
            if (!FreeQueue.Contains(this))
            {
                FreeQueue.Add(this);
            }
        }

        public void AddChild(Node node, bool legibleUniqueName = false)
        {
            string name = node.Name == "" ? node.GetType().Name : node.Name;
            node.Name = name;
            // legibleUniqueName is ignored. A clashing name always gets 2, 3 and so on appended,
            // whereas Godot 3 makes names such as @Node@2 unless that argument is true.
            for (int i = 2; FindChild(node.Name) != null; i++)
            {
                node.Name = name + i;
            }
            node.parent = this;
            children.Add(node);
            if (tree != null)
            {
                node.Enter(tree);
            }
        }

        public T GetNode<T>(string path) where T : class
        {
            Node node = this;
            string[] names = path.Split('/');
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == "." || names[i] == "..")
                {
                    node = names[i] == "." ? node : node.parent;
                    continue;
                }
                bool last = i == names.Length - 1;
                Node next = node.FindChild(names[i]);
                if (next == null)
                {
                    Type godotClass = typeof(Node).Assembly.GetType("Godot." + names[i]);
                    Type type = last ? typeof(T) : godotClass != null && typeof(Node).IsAssignableFrom(godotClass) ? godotClass : typeof(Node);
                    next = (Node)Activator.CreateInstance(type);
                    next.Name = names[i];
                    node.AddChild(next);
                }
                else if (last && !(next is T) && next.GetType() == typeof(Node))
                {
                    next = next.SwapFor(typeof(T));
                }
                node = next;
            }
            return (T)(object)node;
        }

        public T GetNodeOrNull<T>(string path) where T : class
        {
            Node node = this;
            foreach (string name in path.Split('/'))
            {
                node = name == "." ? node : name == ".." ? node?.parent : node?.FindChild(name);
            }
            return node as T;
        }

        /// <summary>
        /// The flags are ignored and the copy has no signal connections, whereas Godot's default
        /// flags also copy signals, groups and scripts.
        /// </summary>
        public Node Duplicate(int flags = 15)
        {
            Node copy = (Node)Activator.CreateInstance(GetType());
            copy.Name = Name;
            CopyProperties(copy);
            foreach (Node child in children)
            {
                Node childCopy = child.Duplicate(flags);
                childCopy.parent = copy;
                copy.children.Add(childCopy);
            }
            return copy;
        }

        /// <summary>
        /// Notifies this node, then its children.
        /// </summary>
        public void PropagateNotification(int what)
        {
            Guard(() => _Notification(what));
            foreach (Node child in children.ToArray())
            {
                child.PropagateNotification(what);
            }
        }

        internal bool InsideTree => tree != null;

        internal bool Processing
        {
            get
            {
                return processing ?? Overrides("_Process");
            }
        }

        /// <summary>
        /// Whether the node's class overrides one of Node's virtual methods.
        /// </summary>
        internal bool Overrides(string method)
        {
            if (!overrides.TryGetValue((GetType(), method), out bool result))
            {
                result = GetType().GetMethod(method).DeclaringType != typeof(Node);
                overrides[(GetType(), method)] = result;
            }
            return result;
        }

        internal virtual void CopyProperties(Node copy)
        {
        }

        /// <summary>
        /// Timers, tweens and animation players advance here, before the scripts' _Process.
        /// </summary>
        internal virtual void InternalProcess(double delta)
        {
        }

        internal virtual void EnteredTree()
        {
        }

        internal void Collect(List<Node> nodes)
        {
            nodes.Add(this);
            foreach (Node child in children)
            {
                child.Collect(nodes);
            }
        }

        /// <summary>
        /// Takes the node out of its parent and the tree, and frees it with its children.
        /// </summary>
        internal void Free()
        {
            if (Freed)
            {
                return;
            }
            parent?.children.Remove(this);
            parent = null;
            if (tree != null)
            {
                Exit();
            }
            MarkFreed();
        }

        private Node FindChild(string name)
        {
            foreach (Node child in children)
            {
                if (child.Name == name)
                {
                    return child;
                }
            }
            return null;
        }

        internal void Enter(SceneTree newTree)
        {
            tree = newTree;
            EnteredTree();
            foreach (Node child in children.ToArray())
            {
                child.Enter(newTree);
            }
            if (!ready)
            {
                ready = true;
                Guard(() => _Ready());
            }
        }

        private void Exit()
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                children[i].Exit();
            }
            Guard(() => _ExitTree());
            tree = null;
        }

        private void MarkFreed()
        {
            Freed = true;
            foreach (Node child in children)
            {
                child.MarkFreed();
            }
        }

        private Node SwapFor(Type type)
        {
            Node node = (Node)Activator.CreateInstance(type);
            node.Name = Name;
            node.parent = parent;
            parent.children[parent.children.IndexOf(this)] = node;
            foreach (Node child in children)
            {
                child.parent = node;
                node.children.Add(child);
            }
            children.Clear();
            Freed = true;
            if (tree != null)
            {
                node.Enter(tree);
            }
            return node;
        }
    }

    public class Viewport : Node
    {
        /// <summary>
        /// A fixed portrait size, unlike Godot, where the root viewport follows the window.
        /// </summary>
        internal static readonly Vector2 ScreenSize = new Vector2(1080, 1920);

        public Vector2 Size
        {
            get { return ScreenSize; }
        }
    }
}
