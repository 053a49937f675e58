// Stand-in for UnityEngine (core): the scene-load rule, filling what the scene asset held: serialised non-Object fields are
// never null, and unassigned Object fields get the scene's object of that type or a fresh one named after the field; a prefab's
// field gets the prefab's own object, stays empty where only the scene holds one, else gets a fresh one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SceneLoader
    {
        // built: the objects the scene builder made, in creation order.
        internal static void Apply(List<Object> built)
        {
            var byBuilder = new HashSet<Object>(built, ReferenceEqualityComparer.Instance);
            var queue = new Queue<Component>();
            var seen = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            var rulePrefabs = new Dictionary<Type, Object>();
            int made = 0;
            foreach (var o in built)
            {
                if (o is GameObject go)
                    foreach (var c in go.ComponentsSnapshot())
                        if (seen.Add(c)) queue.Enqueue(c);
                if (o is ScriptableObject so) FillInside(so, 0);
            }
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                if (!c.IsAlive) continue;
                foreach (var f in SerialFields.SerializedFields(c.GetType()))
                {
                    var ft = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if (f.GetValue(c) != null) continue;
                        var value = ObjectFor(c, f, byBuilder, rulePrefabs);
                        if (prefabFieldName(f) && !rulePrefabs.ContainsKey(ft) && (object)value != null) rulePrefabs[ft] = value;
                        if (++made > 20000) return;
                        if ((object)value == null) continue;
                        f.SetValue(c, value);
                        var newGo = (value as GameObject) ?? (value as Component)?.m_GameObject;
                        if ((object)newGo != null && !byBuilder.Contains(newGo))
                            foreach (var nc in AllComponents(newGo))
                                if (seen.Add(nc)) queue.Enqueue(nc);
                    }
                    else FillValue(c, f, 0);
                }
            }
        }

        static bool prefabFieldName(FieldInfo f) => f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;

        // A widget belongs to one panel: the builder's widgets are not shared out to other fields.
        static bool IsWidget(Object o) => o is UI.Selectable || o is UI.Graphic || o is CanvasGroup;

        static bool SameRoot(GameObject a, GameObject b) => ReferenceEquals(a.m_Transform.Root, b.m_Transform.Root);

        static IEnumerable<Component> AllComponents(GameObject go)
        {
            foreach (var c in go.ComponentsSnapshot()) yield return c;
            foreach (var child in go.m_Transform.ChildrenSnapshot())
                foreach (var c in AllComponents(child.m_GameObject)) yield return c;
        }

        static Object ObjectFor(Component owner, FieldInfo f, HashSet<Object> byBuilder, Dictionary<Type, Object> rulePrefabs)
        {
            var ft = f.FieldType;
            bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            bool sceneKind = ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft);
            bool sceneOnly = false;
            if (!(prefab && sceneKind) && ft != typeof(GameObject) && ft != typeof(Transform) && ft != typeof(RectTransform))
            {
                foreach (var o in ObjectRegistry.Snapshot())
                {
                    if (!o.IsAlive || !ft.IsInstanceOfType(o)) continue;
                    bool project = SerialFields.IsProjectType(o.GetType());
                    if (o is Component oc)
                    {
                        var go = oc.m_GameObject;
                        if ((object)go == null) continue;
                        if (go.m_InScene ? (project || (byBuilder.Contains(o) && !IsWidget(o))) : project && SameRoot(go, owner.m_GameObject))
                        {
                            // A prefab can't refer to an object of the scene.
                            if (go.m_InScene && !owner.m_GameObject.m_InScene) sceneOnly = true;
                            else return o;
                        }
                    }
                    else if (project || byBuilder.Contains(o)) return o;
                }
                // The prefab's field stays empty where only the scene holds one.
                if (sceneOnly) return null;
            }
            if (prefab && sceneKind && !owner.m_GameObject.m_InScene && rulePrefabs.TryGetValue(ft, out var made) && made.IsAlive) return made;
            if (ft.IsAbstract || ft.IsInterface) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(ft))
            {
                var so = ScriptableObject.CreateInstance(ft);
                so.name = f.Name;
                FillInside(so, 0);
                return so;
            }
            if (sceneKind)
            {
                bool ownerInScene = owner.m_GameObject.m_InScene;
                GameObject go;
                if (prefab || !ownerInScene)
                {
                    using (Lifecycle.PrefabScope()) go = MakeGameObject(f.Name, ft);
                    if (!prefab) AttachQuiet(go.m_Transform, owner.transform);
                }
                else
                {
                    go = MakeGameObject(f.Name, ft);
                    go.m_Transform.SetParent(owner.transform, false);
                }
                if (ft == typeof(GameObject)) return go;
                if (typeof(Transform).IsAssignableFrom(ft)) return go.m_Transform;
                return go.GetComponent(ft) ?? go.AddComponent(ft);
            }
            return Placeholder(ft, f.Name);
        }

        static GameObject MakeGameObject(string name, Type ft)
        {
            bool rect = ft == typeof(RectTransform) || RequiresRect(ft);
            return rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        }

        static bool RequiresRect(Type t)
        {
            foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 == typeof(RectTransform) || req.m_Type1 == typeof(RectTransform)) return true;
            return false;
        }

        static void AttachQuiet(Transform t, Transform parent)
        {
            t.m_Parent = parent;
            lock (parent.m_Children) parent.m_Children.Add(t);
        }

        // A blank asset named after the field.
        static Object Placeholder(Type t, string name)
        {
            Object o = null;
            try
            {
                var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) o = (Object)ctor.Invoke(null);
                else
                {
                    ConstructorInfo best = null;
                    foreach (var c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (best == null || c.GetParameters().Length < best.GetParameters().Length) best = c;
                    if (best != null)
                    {
                        var ps = best.GetParameters();
                        var args = new object[ps.Length];
                        for (int i = 0; i < ps.Length; i++)
                        {
                            var pt = ps[i].ParameterType;
                            if (pt == typeof(int)) args[i] = 2;
                            else if (pt == typeof(string)) args[i] = name;
                            else if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
                            else args[i] = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                        }
                        o = (Object)best.Invoke(args);
                    }
                }
            }
            catch (Exception)
            {
                o = null;
            }
            if ((object)o != null) o.name = name;
            return o;
        }

        // Serialised non-Object values are never null.
        static void FillValue(object owner, FieldInfo f, int depth)
        {
            var ft = f.FieldType;
            var v = f.GetValue(owner);
            if (v == null)
            {
                v = NewValue(ft);
                if (v == null) return;
                f.SetValue(owner, v);
            }
            FillInside(v, depth);
        }

        static object NewValue(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsValueType) return null;
            try { return Activator.CreateInstance(t, true); }
            catch (Exception)
            {
                try { return RuntimeHelpers.GetUninitializedObject(t); }
                catch (Exception) { return null; }
            }
        }

        static void FillInside(object v, int depth)
        {
            // Filling stops for values more than seven levels below the component's own field,
            // while Unity's serializer goes on to its depth limit of 10.
            if (depth > 7 || v == null || v is string) return;
            var t = v.GetType();
            if (v is IList list && (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (typeof(Object).IsAssignableFrom(et)) return;
                for (int i = 0; i < list.Count; i++)
                {
                    var e = list[i];
                    if (e == null && !et.IsValueType)
                    {
                        e = NewValue(et);
                        if (e == null) continue;
                        list[i] = e;
                    }
                    if (!et.IsValueType) FillInside(e, depth + 1);
                }
                return;
            }
            if (t.IsValueType || t.IsPrimitive) return;
            foreach (var f in SerialFields.SerializedFields(t))
                if (!typeof(Object).IsAssignableFrom(f.FieldType) && !f.FieldType.IsValueType) FillValue(v, f, depth + 1);
        }
    }
}
