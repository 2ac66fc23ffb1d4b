// Stand-in for the Godot 3 engine (see README.md): resources and loading. A loaded resource only
// keeps its path (a Texture for images, a PackedScene for scenes); nothing is read from disk and
// no art ships. PackedScene.Instance<T>() makes a new T.
using System;

namespace Godot
{
    public class Reference : Object
    {
    }

    public class Resource : Reference
    {
        public string ResourcePath { get; internal set; } = "";
    }

    public class Texture : Resource
    {
    }

    public class PackedScene : Resource
    {
        public T Instance<T>(int editState = 0) where T : class
        {
            return (T)Activator.CreateInstance(typeof(T));
        }
    }

    public static class ResourceLoader
    {
        public static T Load<T>(string path, string typeHint = "", bool noCache = false) where T : class
        {
            Resource resource = (Resource)Activator.CreateInstance(typeof(T));
            resource.ResourcePath = path;
            return (T)(object)resource;
        }
    }

    public static class GD
    {
        public static Resource Load(string path)
        {
            return path.EndsWith(".tscn") ? ResourceLoader.Load<PackedScene>(path) : (Resource)ResourceLoader.Load<Texture>(path);
        }

        public static T Load<T>(string path) where T : class
        {
            return ResourceLoader.Load<T>(path);
        }

        public static void Print(params object[] what)
        {
            Console.WriteLine(string.Concat(what));
        }
    }
}
