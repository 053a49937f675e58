// Stand-in for UnityEngine (core): the engine's list of live objects, in creation order, safe from any thread.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class ObjectRegistry
    {
        static readonly object s_Lock = new object();
        static readonly List<Object> s_Objects = new List<Object>();
        static readonly HashSet<Object> s_Set = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        internal static void Add(Object o)
        {
            lock (s_Lock)
            {
                if (s_Set.Add(o)) s_Objects.Add(o);
            }
        }

        internal static void Remove(Object o)
        {
            lock (s_Lock)
            {
                if (s_Set.Remove(o)) s_Objects.Remove(o);
            }
        }

        internal static List<Object> Snapshot()
        {
            lock (s_Lock) return new List<Object>(s_Objects);
        }

        internal static void Clear()
        {
            lock (s_Lock)
            {
                s_Objects.Clear();
                s_Set.Clear();
            }
        }

        internal static List<GameObject> GameObjects(bool includeInactive)
        {
            var result = new List<GameObject>();
            foreach (var o in Snapshot())
                if (o is GameObject go && go.IsAlive && go.m_InScene && (includeInactive || go.activeInHierarchy))
                    result.Add(go);
            return result;
        }

        static bool Matches(Object o, Type type, bool includeInactive)
        {
            if (!o.IsAlive || !type.IsInstanceOfType(o)) return false;
            if (o is Component c)
            {
                var go = c.m_GameObject;
                return (object)go != null && go.IsAlive && go.m_InScene && (includeInactive || go.activeInHierarchy);
            }
            if (o is GameObject g) return g.m_InScene && (includeInactive || g.activeInHierarchy);
            return true;
        }

        internal static Object FindFirst(Type type, bool includeInactive)
        {
            // The first match in creation order is returned. Unity makes no promise about which
            // object FindObjectOfType returns when several match.
            foreach (var o in Snapshot())
                if (Matches(o, type, includeInactive)) return o;
            return null;
        }

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (var o in Snapshot())
                if (Matches(o, type, includeInactive)) result.Add(o);
            return result;
        }
    }
}
