// Stand-in for UnityEngine (core): the player loop the host drives (scene load, frames, idle detection, quit, reset).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly object s_Lock = new object();
        static readonly List<Func<int>> s_Sources = new List<Func<int>>();
        static readonly List<Action> s_FrameCallbacks = new List<Action>();
        static readonly List<Action> s_EndOfFrameCallbacks = new List<Action>();
        static volatile bool s_QuitRequested;
        static bool s_QuitHandled;
        internal static bool s_InFrame;
        internal static bool s_AtEndOfFrame;

        // The name of the scene last loaded, and how many scenes have loaded.
        internal static string ActiveSceneName { get; private set; } = "";
        internal static int s_SceneLoads;

        // Objects made inside this scope are prefab-like: not in the scene, no lifecycle, not found by Find*; Instantiate copies them into the scene.
        public static IDisposable BeginPrefab() => Lifecycle.PrefabScope();

        // Runs build() with lifecycle deferred, then applies the scene-load rule to every component, then Awake+OnEnable
        // (active objects, creation order), then [RuntimeInitializeOnLoadMethod] methods of build's assembly.
        public static void LoadScene(string sceneName, Action build)
        {
            MainThread.Capture();
            foreach (var go in ObjectRegistry.GameObjects(true))
                if ((object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad && go.IsAlive)
                    Lifecycle.DestroyNow(go);
            ActiveSceneName = sceneName ?? "";
            s_SceneLoads++;
            var before = new HashSet<Object>(ObjectRegistry.Snapshot(), ReferenceEqualityComparer.Instance);
            Lifecycle.BeginDefer();
            List<Object> built;
            try
            {
                build?.Invoke();
                built = NewSince(before);
                SceneLoader.Apply(built);
            }
            finally
            {
                Lifecycle.EndDefer();
            }
            foreach (var o in NewSince(before))
            {
                if (!(o is GameObject go) || !go.IsAlive || !go.m_InScene) continue;
                foreach (var c in go.ComponentsSnapshot())
                    if (go.activeInHierarchy) Lifecycle.Sync(c);
            }
            // Unlike Unity, which runs [RuntimeInitializeOnLoadMethod] methods once per run for
            // every loaded assembly, this stub runs them again on every LoadScene call and only
            // for the assembly that declares build; a null build runs none.
            if (build != null) RunInitializeMethods(build.Method.DeclaringType?.Assembly);
        }

        static List<Object> NewSince(HashSet<Object> before)
        {
            var list = new List<Object>();
            foreach (var o in ObjectRegistry.Snapshot())
                if (!before.Contains(o)) list.Add(o);
            return list;
        }

        static void RunInitializeMethods(Assembly assembly)
        {
            if (assembly == null) return;
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
            foreach (var t in types)
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() == null || m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
        }

        // One frame (Time.deltaTime = 1/60).
        public static void Frame()
        {
            MainThread.Capture();
            s_InFrame = true;
            s_AtEndOfFrame = false;
            try
            {
                Time.Advance();
                Lifecycle.RunStarts();
                while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time)
                {
                    Time.s_FixedTime += Time.s_FixedDeltaTime;
                    Time.s_InFixedUpdate = true;
                    try { Lifecycle.RunMessage("FixedUpdate"); }
                    finally { Time.s_InFixedUpdate = false; }
                }
                Lifecycle.RunMessage("Update");
                Coroutines.RunUpdatePhase();
                Waits.Run(false);
                MainThread.Drain();
                RunCallbacks(s_FrameCallbacks);
                Lifecycle.RunMessage("LateUpdate");
                Lifecycle.ProcessDestroyQueue();
                s_AtEndOfFrame = true;
                Coroutines.RunEndOfFramePhase();
                Waits.Run(true);
                RunCallbacks(s_EndOfFrameCallbacks);
                Lifecycle.ProcessDestroyQueue();
                if (s_QuitRequested) HandleQuit();
            }
            finally
            {
                s_InFrame = false;
                s_AtEndOfFrame = false;
            }
        }

        static void RunCallbacks(List<Action> list)
        {
            Action[] callbacks;
            lock (s_Lock) callbacks = list.ToArray();
            foreach (var cb in callbacks)
            {
                try { cb(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static int SourcesPending()
        {
            Func<int>[] sources;
            lock (s_Lock) sources = s_Sources.ToArray();
            int n = 0;
            foreach (var s in sources)
            {
                try { n += Math.Max(0, s()); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return n;
        }

        static int MainThreadPending =>
            Coroutines.MainThreadCount + MainThread.QueuedCount + Waits.MainThreadCount
            + Lifecycle.PendingDestroyCount + Lifecycle.PendingStartCount;

        static int OffThreadPending => Coroutines.OperationWaitCount + (Waits.Count - Waits.MainThreadCount) + MainThread.Operations + SourcesPending();

        // The engine's own pending work plus the registered sources.
        public static int PendingWork => MainThreadPending + OffThreadPending;

        // Frames until idle (nothing pending for a couple of frames); true if idle before the time cap.
        public static bool RunUntilIdle(double maxRealSeconds = 30)
        {
            var sw = Stopwatch.StartNew();
            int idle = 0;
            while (true)
            {
                Frame();
                int main = MainThreadPending;
                int off = OffThreadPending;
                if (main + off == 0)
                {
                    if (++idle >= 2) return true;
                }
                else idle = 0;
                if (sw.Elapsed.TotalSeconds >= maxRealSeconds) return false;
                if (main == 0 && off > 0) Thread.Sleep(1);
            }
        }

        public static void RunFor(double gameSeconds)
        {
            int frames = (int)Math.Ceiling(gameSeconds * 60.0 - 1e-6);
            for (int i = 0; i < frames; i++) Frame();
        }

        // Set by Application.Quit.
        public static bool QuitRequested => s_QuitRequested;

        internal static void RequestQuit()
        {
            s_QuitRequested = true;
            if (MainThread.IsCurrent && !s_InFrame) HandleQuit();
        }

        static void HandleQuit()
        {
            if (s_QuitHandled) return;
            s_QuitHandled = true;
            Lifecycle.RunApplicationQuit();
        }

        // Destroys everything and clears the queues and time (for tests).
        public static void Reset()
        {
            // Async methods the objects' OnDisable/OnDestroy start belong to the context retired below.
            MainThread.Capture();
            foreach (var go in ObjectRegistry.GameObjects(true))
                if (go.IsAlive && (object)go.m_Transform.m_Parent == null)
                {
                    try { Lifecycle.DestroyNow(go); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            foreach (var o in ObjectRegistry.Snapshot()) o.m_Destroyed = true;
            ObjectRegistry.Clear();
            Coroutines.Reset();
            Waits.Reset();
            Lifecycle.Reset();
            MainThread.Reset();
            Time.Reset();
            s_QuitRequested = false;
            s_QuitHandled = false;
            ActiveSceneName = "";
        }

        public static void RegisterPendingSource(Func<int> pendingCount)
        {
            if (pendingCount == null) return;
            lock (s_Lock) s_Sources.Add(pendingCount);
        }

        // Each frame after Update, before LateUpdate.
        public static void RegisterFrameCallback(Action tick)
        {
            if (tick == null) return;
            lock (s_Lock) s_FrameCallbacks.Add(tick);
        }

        // Each frame at its very end.
        public static void RegisterEndOfFrameCallback(Action tick)
        {
            if (tick == null) return;
            lock (s_Lock) s_EndOfFrameCallbacks.Add(tick);
        }
    }
}
