// Stand-in for UnityEngine (core): Instantiate, copying a GameObject tree with its components and their serialised values,
// references inside the tree pointing at the copies.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCopier
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || !original.IsAlive) throw new ArgumentException("The Object you want to instantiate is null.");
            if ((object)parent != null && !parent) parent = null;
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).m_GameObject;
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                GameObject clone;
                bool toScene = !Lifecycle.BuildingPrefab;
                using (Lifecycle.PrefabScope())
                {
                    clone = CreateTree(srcGo, map);
                    foreach (var pair in map)
                        if (pair.Key is Component sc && !(pair.Key is Transform)) CopyFields(sc, pair.Value, map);
                    clone.name = srcGo.name + "(Clone)";
                    var src = srcGo.m_Transform;
                    var dst = clone.m_Transform;
                    if (position.HasValue)
                    {
                        if ((object)parent != null) AttachQuiet(dst, parent);
                        dst.position = position.Value;
                        dst.rotation = rotation ?? Quaternion.identity;
                    }
                    else if ((object)parent != null)
                    {
                        if (worldPositionStays)
                        {
                            var wp = src.position;
                            var wr = src.rotation;
                            AttachQuiet(dst, parent);
                            dst.rotation = wr;
                            dst.position = wp;
                        }
                        else AttachQuiet(dst, parent);
                    }
                    else
                    {
                        dst.m_LocalPosition = src.position;
                        dst.m_LocalRotation = src.rotation;
                    }
                }
                if (toScene && ((object)parent == null || parent.m_GameObject.m_InScene))
                {
                    SetInScene(clone, true);
                    // Off the main thread, the clone's Awake and OnEnable are posted to the main
                    // thread. Unity throws when Instantiate is called from another thread.
                    if (MainThread.IsCurrent) Lifecycle.SyncTree(clone);
                    else MainThread.Post(() => Lifecycle.SyncTree(clone));
                }
                return original is GameObject ? clone : map[original];
            }
            return CloneObject(original);
        }

        static void AttachQuiet(Transform t, Transform parent)
        {
            t.m_Parent = parent;
            lock (parent.m_Children) parent.m_Children.Add(t);
        }

        static void SetInScene(GameObject go, bool inScene)
        {
            go.m_InScene = inScene;
            foreach (var c in go.m_Transform.ChildrenSnapshot()) SetInScene(c.m_GameObject, inScene);
        }

        static GameObject CreateTree(GameObject src, Dictionary<Object, Object> map)
        {
            bool rect = src.m_Transform is RectTransform;
            var dst = rect ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            var st = src.m_Transform;
            var dt = dst.m_Transform;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (rect) ((RectTransform)dt).CopyRectFrom((RectTransform)st);
            map[st] = dt;
            foreach (var sc in src.ComponentsSnapshot())
            {
                if (sc is Transform) continue;
                var dc = Lifecycle.CreateComponent(sc.GetType(), dst);
                lock (dst.m_Components) dst.m_Components.Add(dc);
                if (sc is Behaviour sb) ((Behaviour)dc).m_Enabled = sb.m_Enabled;
                map[sc] = dc;
            }
            foreach (var child in st.ChildrenSnapshot())
            {
                var dc = CreateTree(child.m_GameObject, map);
                dc.m_Transform.m_Parent = dt;
                lock (dt.m_Children) dt.m_Children.Add(dc.m_Transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerialFields.CopiedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, 0);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        static Object CloneObject(Object original)
        {
            var clone = (Object)Activator.CreateInstance(original.GetType(), true);
            clone.name = original.name + "(Clone)";
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance) { [original] = clone };
            CopyFields(original, clone, map);
            if (clone is ScriptableObject so) Lifecycle.OnScriptableObjectCreated(so);
            return clone;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Delegate) return Skip;
            // Past ten levels, the original object is shared with the clone rather than copied.
            // Unity's serializer instead stops at its depth limit of ten and does not hand the
            // clone the original object.
            if (depth > 10) return v;
            if (v is Array arr)
            {
                var a = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    var e = CopyValue(arr.GetValue(i), map, depth + 1);
                    if (!ReferenceEquals(e, Skip)) a.SetValue(e, i);
                }
                return a;
            }
            if (t.IsGenericType)
            {
                var def = t.GetGenericTypeDefinition();
                // Dictionary, HashSet and Queue values are copied into the clone here. Unity's
                // serializer does not carry these types, so a clone made by Unity does not receive
                // their contents.
                if (def == typeof(List<>) || def == typeof(HashSet<>) || def == typeof(Queue<>) || def == typeof(Dictionary<,>))
                {
                    if (def == typeof(Dictionary<,>))
                    {
                        var d = (IDictionary)Activator.CreateInstance(t);
                        foreach (DictionaryEntry e in (IDictionary)v)
                        {
                            var k = CopyValue(e.Key, map, depth + 1);
                            var val = CopyValue(e.Value, map, depth + 1);
                            if (!ReferenceEquals(k, Skip) && !ReferenceEquals(val, Skip)) d[k] = val;
                        }
                        return d;
                    }
                    var items = new List<object>();
                    foreach (var e in (IEnumerable)v)
                    {
                        var c = CopyValue(e, map, depth + 1);
                        if (!ReferenceEquals(c, Skip)) items.Add(c);
                    }
                    var elem = t.GetGenericArguments()[0];
                    var typed = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++) typed.SetValue(items[i], i);
                    return Activator.CreateInstance(t, typed);
                }
            }
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System"))
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); }
                catch (Exception) { copy = RuntimeHelpers.GetUninitializedObject(t); }
                foreach (var f in SerialFields.CopiedFields(t))
                {
                    var fv = CopyValue(f.GetValue(v), map, depth + 1);
                    if (!ReferenceEquals(fv, Skip)) f.SetValue(copy, fv);
                }
                return copy;
            }
            // Other objects an engine stand-in holds are shared, as a reference kept by the engine would be.
            return v;
        }
    }
}
