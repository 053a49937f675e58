// Stand-in for UnityEngine (core): the coroutine scheduler (yield null, waits on time, conditions, the frame's end, other coroutines and AsyncOperations).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Wait { None, NextFrame, GameTime, EndOfFrame, Routine, Operation }

        internal sealed class Routine
        {
            internal MonoBehaviour Owner;
            internal IEnumerator Root;
            internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            internal Coroutine Handle;
            internal bool Done;
            internal Wait Kind;
            internal int MinFrame;
            internal double Until;
            internal Routine Target;
            internal AsyncOperation Operation;
            internal double StartTime;
            internal bool Recurring;
        }

        // A coroutine running longer than this (game seconds), or one a coroutine of the same method on the same
        // object started for its next round, is a background loop: it runs on but doesn't count as pending work.
        const double BackgroundAfter = 60.0;

        [ThreadStatic] static Routine s_Current;

        static readonly object s_Lock = new object();
        static readonly List<Routine> s_Routines = new List<Routine>();

        static bool Counts(Routine r) => !r.Done && !r.Recurring && Time.s_Time - r.StartTime <= BackgroundAfter;

        // Coroutines waiting on the main thread's own work (time, conditions, frames, other coroutines).
        internal static int MainThreadCount
        {
            get
            {
                int n = 0;
                lock (s_Lock)
                    foreach (var r in s_Routines)
                        if (Counts(r) && !(r.Kind == Wait.Operation && r.Operation != null && !r.Operation.isDone)) n++;
                return n;
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { Owner = owner, Root = routine, StartTime = Time.s_Time };
            var current = s_Current;
            if (current != null && ReferenceEquals(current.Owner, owner) && current.Root.GetType() == routine.GetType()) r.Recurring = true;
            r.Handle = new Coroutine { m_Routine = r };
            r.Stack.Push(routine);
            lock (s_Lock) s_Routines.Add(r);
            Step(r);
            return r.Handle;
        }

        static void Finish(Routine r)
        {
            r.Done = true;
            r.Stack.Clear();
            lock (s_Lock) s_Routines.Remove(r);
        }

        static void Step(Routine r)
        {
            var outer = s_Current;
            s_Current = r;
            try { StepIn(r); }
            finally { s_Current = outer; }
        }

        static void StepIn(Routine r)
        {
            while (!r.Done)
            {
                if (r.Stack.Count == 0)
                {
                    Finish(r);
                    ResumeWaitingOn(r);
                    return;
                }
                if ((object)r.Owner != null && !r.Owner.IsAlive) { Finish(r); return; }
                var top = r.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(r);
                    return;
                }
                if (r.Done) return;
                if (!moved)
                {
                    r.Stack.Pop();
                    continue;
                }
                var y = top.Current;
                int next = Time.s_FrameCount + 1;
                switch (y)
                {
                    case WaitForSeconds ws:
                        r.Kind = Wait.GameTime;
                        r.Until = Time.s_Time + ws.m_Seconds;
                        r.MinFrame = next;
                        return;
                    case WaitForEndOfFrame _:
                        r.Kind = Wait.EndOfFrame;
                        r.MinFrame = EngineHost.s_InFrame && !EngineHost.s_AtEndOfFrame ? Time.s_FrameCount : next;
                        return;
                    case Coroutine c:
                        r.Kind = c.m_Routine == null || c.m_Routine.Done ? Wait.NextFrame : Wait.Routine;
                        r.Target = c.m_Routine;
                        r.MinFrame = next;
                        return;
                    case AsyncOperation op:
                        r.Kind = Wait.Operation;
                        r.Operation = op;
                        r.MinFrame = next;
                        return;
                    case IEnumerator nested:
                        r.Stack.Push(nested);
                        continue;
                    default:
                        r.Kind = Wait.NextFrame;
                        r.MinFrame = next;
                        return;
                }
            }
        }

        // A coroutine that yielded this one goes on at once, in the same frame.
        static void ResumeWaitingOn(Routine done)
        {
            foreach (var w in Snapshot())
                if (!w.Done && w.Kind == Wait.Routine && ReferenceEquals(w.Target, done))
                {
                    w.Kind = Wait.None;
                    Step(w);
                }
        }

        // Coroutines waiting on an AsyncOperation (work done off the main thread).
        internal static int OperationWaitCount
        {
            get
            {
                int n = 0;
                lock (s_Lock)
                    foreach (var r in s_Routines)
                        if (Counts(r) && r.Kind == Wait.Operation && r.Operation != null && !r.Operation.isDone) n++;
                return n;
            }
        }

        static List<Routine> Snapshot()
        {
            lock (s_Lock) return new List<Routine>(s_Routines);
        }

        // After Update: every coroutine whose wait is over (all but the frame's end).
        internal static void RunUpdatePhase()
        {
            foreach (var r in Snapshot())
            {
                if (r.Done || r.Kind == Wait.EndOfFrame || Time.s_FrameCount < r.MinFrame) continue;
                bool ready = r.Kind switch
                {
                    Wait.GameTime => Time.s_Time >= r.Until,
                    Wait.Routine => r.Target == null || r.Target.Done,
                    Wait.Operation => r.Operation == null || r.Operation.isDone,
                    _ => true
                };
                if (ready) Step(r);
            }
        }

        internal static void RunEndOfFramePhase()
        {
            foreach (var r in Snapshot())
                if (!r.Done && r.Kind == Wait.EndOfFrame && Time.s_FrameCount >= r.MinFrame) Step(r);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine handle)
        {
            if (handle?.m_Routine != null && ReferenceEquals(handle.m_Routine.Owner, owner)) Finish(handle.m_Routine);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var r in Snapshot())
                if (ReferenceEquals(r.Owner, owner) && ReferenceEquals(r.Root, routine)) Finish(r);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var r in Snapshot())
                if (ReferenceEquals(r.Owner, owner)) Finish(r);
        }

        internal static void Reset()
        {
            foreach (var r in Snapshot()) r.Done = true;
            lock (s_Lock) s_Routines.Clear();
        }
    }
}
