// Stand-in for the Unity engine's message calls (not a UnityEngine type): finds a method of a behaviour by name,
// public or not, declared on its class or a base class, and calls it; an exception is printed as Unity prints it
// and the loop goes on. A Start that returns IEnumerator runs as a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, MethodInfo[]> s_Cache = new Dictionary<string, MethodInfo[]>();

        /// <summary>The methods of that name with no or one parameter, most derived first.</summary>
        private static MethodInfo[] Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo[] found;
            if (s_Cache.TryGetValue(key, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
            found = list.ToArray();
            s_Cache[key] = found;
            return found;
        }

        /// <summary>Calls a message with no argument, if the behaviour has it.</summary>
        public static void Call(MonoBehaviour target, string name)
        {
            bool found;
            Invoke(target, name, null, out found);
        }

        /// <summary>Calls the method of that name with the value (or with none when it takes none).</summary>
        public static object Invoke(MonoBehaviour target, string name, object value, out bool found)
        {
            MethodInfo[] methods = Find(target.GetType(), name);
            found = methods.Length > 0;
            if (!found) return null;
            MethodInfo method = methods.FirstOrDefault(m => Accepts(m, value)) ?? methods[0];
            ParameterInfo[] ps = method.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            object result;
            try { result = method.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
            catch (ArgumentException e) { Report(e); return null; }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && name == "Start") Coroutines.Start(target, routine, name);
            return result;
        }

        private static bool Accepts(MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (value == null) return ps.Length == 0 || !ps[0].ParameterType.IsValueType;
            return ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value);
        }

        /// <summary>Prints an exception from game code as the Unity console does, and carries on.</summary>
        public static void Report(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
