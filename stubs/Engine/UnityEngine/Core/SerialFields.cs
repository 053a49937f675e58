// Stand-in for UnityEngine (core): which fields Unity serialises (public or [SerializeField], of serialisable types), for the scene-load rule and Instantiate.
#pragma warning disable SYSLIB0050
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerialFields
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Serialized = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Copied = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static bool IsEngineType(Type t) => t.Assembly == s_EngineAssembly;

        internal static bool IsProjectType(Type t) => !IsEngineType(t) && !t.Assembly.GetName().Name.StartsWith("System");

        // The engine's own base classes, whose state the engine keeps itself.
        static bool IsCoreBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);

        // Fields Unity serialises, declared in the type or its bases (the engine's core bases excluded).
        internal static FieldInfo[] SerializedFields(Type type) => s_Serialized.GetOrAdd(type, t =>
        {
            var list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (var x = t; x != null && x != typeof(object) && !IsCoreBase(x); x = x.BaseType) chain.Add(x);
            chain.Reverse();
            foreach (var x in chain)
                foreach (var f in x.GetFields(Flags))
                    if (IsSerializedField(f)) list.Add(f);
            return list.ToArray();
        });

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            bool marked = f.IsDefined(typeof(SerializeField), false);
            if (!f.IsPublic && !marked) return false;
            if (f.IsDefined(typeof(CompilerGeneratedAttribute), false) && !marked) return false;
            return IsSerializableType(f.FieldType, 0);
        }

        internal static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 2) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && !IsCollection(t.GetElementType()) && IsSerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var e = t.GetGenericArguments()[0];
                return !IsCollection(e) && IsSerializableType(e, depth + 1);
            }
            if (t.IsValueType) return IsEngineType(t) || (t.Attributes & TypeAttributes.Serializable) != 0;
            if (t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static bool IsCollection(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        // Fields Instantiate copies: the serialised ones of project types, and all of the engine stand-ins' own state
        // (engine components keep their serialised state in fields of their own).
        internal static FieldInfo[] CopiedFields(Type type) => s_Copied.GetOrAdd(type, t =>
        {
            var list = new List<FieldInfo>();
            for (var x = t; x != null && x != typeof(object) && !IsCoreBase(x); x = x.BaseType)
            {
                foreach (var f in x.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (IsEngineType(x))
                    {
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                        list.Add(f);
                    }
                    else if (IsSerializedField(f)) list.Add(f);
                }
            }
            return list.ToArray();
        });
    }
}
