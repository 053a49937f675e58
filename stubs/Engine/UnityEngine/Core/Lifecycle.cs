// Stand-in for UnityEngine (core): the lifecycle of components (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) and deferred destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly object s_Lock = new object();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<(Object obj, double due)> s_DestroyQueue = new List<(Object, double)>();
        static int s_DeferDepth;
        [ThreadStatic] static int s_PrefabDepth;

        internal static bool Deferred => s_DeferDepth > 0;
        internal static bool BuildingPrefab => s_PrefabDepth > 0;

        internal static void BeginDefer() { lock (s_Lock) s_DeferDepth++; }
        internal static void EndDefer() { lock (s_Lock) s_DeferDepth--; }

        sealed class Scope : IDisposable
        {
            bool m_Done;
            public void Dispose()
            {
                if (m_Done) return;
                m_Done = true;
                s_PrefabDepth--;
            }
        }

        internal static IDisposable PrefabScope()
        {
            s_PrefabDepth++;
            return new Scope();
        }

        internal static List<Behaviour> BehavioursSnapshot()
        {
            lock (s_Lock) return new List<Behaviour>(s_Behaviours);
        }

        internal static int PendingDestroyCount
        {
            get { lock (s_Lock) return s_DestroyQueue.Count; }
        }

        internal static int PendingStartCount
        {
            get
            {
                int n = 0;
                lock (s_Lock)
                    foreach (var b in s_Behaviours)
                        if (!b.m_Started && b.m_EnableCalled && !b.m_Destroyed && Messages.Has(b, "Start")) n++;
                return n;
            }
        }

        // ---- creation ----
        internal static Component CreateComponent(Type type, GameObject go)
        {
            Component c;
            Object.s_CreatingComponent++;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
            finally
            {
                Object.s_CreatingComponent--;
            }
            c.m_GameObject = go;
            if (c is Behaviour b) lock (s_Lock) s_Behaviours.Add(b);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type.Name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) ToRectTransform(go);
                return go.m_Transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null) AddComponent(go, t);
            var c = CreateComponent(type, go);
            lock (go.m_Components) go.m_Components.Add(c);
            // Off the main thread, this stub still adds the component and posts its Awake and
            // OnEnable to the main thread. Unity throws a UnityException when AddComponent is
            // called from any other thread.
            if (MainThread.IsCurrent) Sync(c);
            else MainThread.Post(() => Sync(c));
            return c;
        }

        static void ToRectTransform(GameObject go)
        {
            var old = go.m_Transform;
            var rt = (RectTransform)CreateComponent(typeof(RectTransform), go);
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null)
                lock (old.m_Parent.m_Children)
                {
                    int i = old.m_Parent.m_Children.IndexOf(old);
                    old.m_Parent.m_Children[i] = rt;
                }
            foreach (var child in old.ChildrenSnapshot())
            {
                child.m_Parent = rt;
                lock (rt.m_Children) rt.m_Children.Add(child);
            }
            lock (go.m_Components) go.m_Components[0] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            ObjectRegistry.Remove(old);
        }

        internal static void OnGameObjectCreated(GameObject go) { }

        internal static void OnScriptableObjectCreated(ScriptableObject so)
        {
            CallObjectMessage(so, "Awake");
            CallObjectMessage(so, "OnEnable");
        }

        static void CallObjectMessage(Object o, string name)
        {
            var m = Messages.Find(o.GetType(), name);
            if (m == null) return;
            try { m.Invoke(o, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // ---- activation ----
        internal static void SetActive(GameObject go, bool value)
        {
            bool was = go.activeInHierarchy;
            go.m_ActiveSelf = value;
            OnHierarchyActiveMaybeChanged(go, was);
        }

        internal static void OnHierarchyActiveMaybeChanged(GameObject go, bool wasActive)
        {
            if (!wasActive && !go.activeInHierarchy) return;
            // A call from another thread is accepted here, and its OnEnable or OnDisable messages
            // are posted to the main thread. Unity allows SetActive only on the main thread and
            // throws elsewhere.
            if (MainThread.IsCurrent) SyncTree(go);
            else MainThread.Post(() => SyncTree(go));
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (MainThread.IsCurrent) Sync(b);
            else MainThread.Post(() => Sync(b));
        }

        // Brings a tree's components in line with their active and enabled state (Awake, OnEnable, OnDisable).
        internal static void SyncTree(GameObject go)
        {
            if ((object)go == null || go.m_Destroyed) return;
            foreach (var c in go.ComponentsSnapshot()) Sync(c);
            foreach (var child in go.m_Transform.ChildrenSnapshot()) SyncTree(child.m_GameObject);
        }

        internal static void Sync(Component c)
        {
            var go = c.m_GameObject;
            if ((object)go == null || c.m_Destroyed || go.m_Destroyed || !go.m_InScene || Deferred) return;
            bool active = go.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is Behaviour) Messages.Call(c, "Awake");
                active = go.activeInHierarchy;
            }
            if (!(c is Behaviour b)) return;
            bool want = active && b.m_Enabled && !b.m_Destroyed && b.m_Awoken;
            if (want && !b.m_EnableCalled)
            {
                b.m_EnableCalled = true;
                Messages.Call(b, "OnEnable");
            }
            else if (!want && b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                Messages.Call(b, "OnDisable");
            }
            if (!go.activeInHierarchy && b is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        // ---- the frame's messages ----
        internal static void RunStarts()
        {
            foreach (var b in BehavioursSnapshot())
            {
                if (b.m_Started || !b.m_EnableCalled || b.m_Destroyed) continue;
                b.m_Started = true;
                Messages.Call(b, "Start");
            }
        }

        internal static void RunMessage(string name)
        {
            foreach (var b in BehavioursSnapshot())
            {
                if (!b.m_Started || !b.m_EnableCalled || b.m_Destroyed) continue;
                Messages.Call(b, name);
            }
        }

        internal static void RunApplicationQuit()
        {
            foreach (var b in BehavioursSnapshot())
                if (b.m_Awoken && !b.m_Destroyed) Messages.Call(b, "OnApplicationQuit");
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            // Any thread may queue a destruction here under the lock. Unity throws when Destroy is
            // called off the main thread.
            lock (s_Lock)
            {
                double due = t > 0f ? Time.s_Time + t : -1;
                s_DestroyQueue.Add((obj, due));
                obj.m_DestroyQueued = true;
            }
        }

        internal static void ProcessDestroyQueue()
        {
            for (int round = 0; round < 10; round++)
            {
                var due = new List<Object>();
                lock (s_Lock)
                {
                    for (int i = 0; i < s_DestroyQueue.Count; i++)
                        if (s_DestroyQueue[i].due <= Time.s_Time)
                        {
                            due.Add(s_DestroyQueue[i].obj);
                            s_DestroyQueue.RemoveAt(i--);
                        }
                }
                if (due.Count == 0) return;
                foreach (var o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all)
                    foreach (var c in g.ComponentsSnapshot())
                        if (c is Behaviour b && b.m_EnableCalled)
                        {
                            b.m_EnableCalled = false;
                            Messages.Call(b, "OnDisable");
                        }
                foreach (var g in all)
                    foreach (var c in g.ComponentsSnapshot())
                        if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed)
                            Messages.Call(b, "OnDestroy");
                var parent = go.m_Transform.m_Parent;
                if ((object)parent != null) lock (parent.m_Children) parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                foreach (var g in all)
                {
                    foreach (var c in g.ComponentsSnapshot()) MarkDestroyed(c);
                    MarkDestroyed(g);
                }
                return;
            }
            if (obj is Component comp)
            {
                if (comp is Transform) return;
                if (comp is Behaviour b)
                {
                    if (b.m_EnableCalled)
                    {
                        b.m_EnableCalled = false;
                        Messages.Call(b, "OnDisable");
                    }
                    if (b.m_Awoken) Messages.Call(b, "OnDestroy");
                }
                var owner = comp.m_GameObject;
                if ((object)owner != null) lock (owner.m_Components) owner.m_Components.Remove(comp);
                MarkDestroyed(comp);
                return;
            }
            if (obj is ScriptableObject)
            {
                CallObjectMessage(obj, "OnDisable");
                CallObjectMessage(obj, "OnDestroy");
            }
            MarkDestroyed(obj);
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.m_Transform.ChildrenSnapshot()) Collect(child.m_GameObject, all);
        }

        static void MarkDestroyed(Object o)
        {
            o.m_Destroyed = true;
            ObjectRegistry.Remove(o);
            if (o is Behaviour b)
            {
                lock (s_Lock) s_Behaviours.Remove(b);
                if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
        }

        internal static void Reset()
        {
            lock (s_Lock)
            {
                s_Behaviours.Clear();
                s_DestroyQueue.Clear();
                s_DeferDepth = 0;
            }
        }
    }
}
