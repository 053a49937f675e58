// Stand-in for UnityEngine (core): finds script messages (Awake, Update, ...) by name, private and inherited ones too, cached per type.
using System;
using System.Collections.Concurrent;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        // A parameterless method of that name, or null.
        internal static MethodInfo Find(Type type, string name) => Find(type, name, 0);

        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            return s_Cache.GetOrAdd((type, name, parameterCount), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(Flags))
                        if (m.Name == key.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length == key.Item3)
                            return m;
                }
                return null;
            });
        }

        // Calls a message; exceptions are logged as Unity does. Returns whether the method exists.
        internal static bool Call(Component target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb && (name == "Start" || name == "Awake" || name == "OnEnable"))
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static bool Has(Component target, string name) => Find(target.GetType(), name) != null;
    }
}
