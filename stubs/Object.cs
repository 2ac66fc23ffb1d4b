// Stand-in for the Godot 3 engine (see README.md): Godot.Object with signals, Call and Tr.
// Signals and calls reach the target's method, public or not, with the arguments then the
// bound values; missing trailing optional parameters take their defaults.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Godot
{
    /// <summary>
    /// Connect keeps every connection, duplicates included, and ignores its flags, whereas Godot
    /// refuses a duplicate connection and honors flags such as one-shot and deferred.
    /// </summary>
    [AttributeUsage(AttributeTargets.Delegate)]
    public class SignalAttribute : Attribute
    {
    }

    public enum Error
    {
        Ok,
        /// <summary>
        /// Its value is 1 here, unlike Godot, where it is 7.
        /// </summary>
        FileNotFound,
    }

    public class Object
    {
        private class Connection
        {
            public Object Target;
            public string Method;
            public object[] Binds;
        }

        private readonly Dictionary<string, List<Connection>> connections = new Dictionary<string, List<Connection>>();

        internal bool Freed { get; set; }

        public static bool IsInstanceValid(Object instance)
        {
            return instance != null && !instance.Freed;
        }

        public Error Connect(string signal, Object target, string method, Collections.Array binds = null, uint flags = 0)
        {
            if (!connections.TryGetValue(signal, out List<Connection> list))
            {
                list = new List<Connection>();
                connections[signal] = list;
            }
            list.Add(new Connection { Target = target, Method = method, Binds = binds == null ? new object[0] : new List<object>(binds).ToArray() });
            return Error.Ok;
        }

        public void EmitSignal(string signal, params object[] args)
        {
            if (!connections.TryGetValue(signal, out List<Connection> list))
            {
                return;
            }
            foreach (Connection connection in list.ToArray())
            {
                if (IsInstanceValid(connection.Target))
                {
                    object[] all = new object[args.Length + connection.Binds.Length];
                    args.CopyTo(all, 0);
                    connection.Binds.CopyTo(all, args.Length);
                    connection.Target.Call(connection.Method, all);
                }
            }
        }

        public object Call(string method, params object[] args)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo info in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object[] values = info.Name == method ? Bind(info.GetParameters(), args) : null;
                    if (values != null)
                    {
                        object result = null;
                        Guard(() => result = info.Invoke(this, values));
                        return result;
                    }
                }
            }
            Console.Error.WriteLine("ERROR: method '" + method + "' not found on " + GetType().Name);
            return null;
        }

        /// <summary>
        /// Returns the message unchanged, whereas Godot looks it up in the loaded translations.
        /// </summary>
        public string Tr(string message)
        {
            return message;
        }

        public virtual void _Notification(int what)
        {
        }

        /// <summary>
        /// Like the engine, an exception thrown by a script is printed and the game goes on.
        /// </summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ERROR: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
        }

        internal static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(value));
            }
            if (value is IConvertible && type.IsPrimitive)
            {
                return Convert.ChangeType(value, type);
            }
            return value;
        }

        private static object[] Bind(ParameterInfo[] parameters, object[] args)
        {
            if (args.Length > parameters.Length)
            {
                return null;
            }
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i < args.Length)
                {
                    values[i] = Coerce(args[i], parameters[i].ParameterType);
                }
                else if (parameters[i].HasDefaultValue)
                {
                    values[i] = Coerce(parameters[i].DefaultValue, parameters[i].ParameterType);
                }
                else
                {
                    return null;
                }
            }
            return values;
        }
    }
}
