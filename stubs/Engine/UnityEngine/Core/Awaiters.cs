// Stand-in for the AsyncAwaitUtil package: awaiting WaitForSeconds, WaitForEndOfFrame, WaitUntil,
// AsyncOperation and Process; the continuation runs on the main thread in a later frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class EngineAwaiter : INotifyCompletion
    {
        readonly Func<bool> m_Ready;
        readonly bool m_EndOfFrame;
        readonly bool m_OffThread;
        volatile bool m_Done;

        internal EngineAwaiter(Func<bool> ready, bool endOfFrame, bool offThread)
        {
            m_Ready = ready;
            m_EndOfFrame = endOfFrame;
            m_OffThread = offThread;
        }

        public bool IsCompleted => m_Done;

        public void OnCompleted(Action continuation) => Waits.Add(m_Ready, () => { m_Done = true; continuation(); }, m_EndOfFrame, m_OffThread);

        public void GetResult() { }
    }

    public sealed class EngineAwaiter<T> : INotifyCompletion
    {
        readonly Func<bool> m_Ready;
        readonly Func<T> m_Result;
        readonly bool m_OffThread;
        volatile bool m_Done;

        internal EngineAwaiter(Func<bool> ready, Func<T> result, bool offThread)
        {
            m_Ready = ready;
            m_Result = result;
            m_OffThread = offThread;
        }

        public bool IsCompleted => m_Done;

        public void OnCompleted(Action continuation) => Waits.Add(m_Ready, () => { m_Done = true; continuation(); }, false, m_OffThread);

        public T GetResult() => m_Result();
    }

    public static class AwaitExtensions
    {
        public static EngineAwaiter GetAwaiter(this WaitForSeconds instruction)
        {
            double until = Time.s_Time + instruction.m_Seconds;
            return new EngineAwaiter(() => Time.s_Time >= until, false, false);
        }

        public static EngineAwaiter GetAwaiter(this WaitForEndOfFrame instruction) => new EngineAwaiter(() => true, true, false);

        public static EngineAwaiter GetAwaiter(this WaitUntil instruction) => new EngineAwaiter(() => !instruction.keepWaiting, false, false);

        public static EngineAwaiter<AsyncOperation> GetAwaiter(this AsyncOperation operation) => new EngineAwaiter<AsyncOperation>(() => operation.isDone, () => operation, true);

        public static EngineAwaiter<int> GetAwaiter(this Process process) => new EngineAwaiter<int>(() =>
        {
            try { return process.HasExited; }
            catch (Exception) { return true; }
        }, () =>
        {
            try { return process.ExitCode; }
            catch (Exception) { return -1; }
        }, true);
    }

    // The awaits in progress, checked each frame on the main thread.
    internal static class Waits
    {
        sealed class Entry
        {
            internal Func<bool> Ready;
            internal Action Continuation;
            internal bool EndOfFrame;
            internal bool OffThread;
            internal int MinFrame;
        }

        static readonly object s_Lock = new object();
        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(Func<bool> ready, Action continuation, bool endOfFrame, bool offThread)
        {
            var e = new Entry { Ready = ready, Continuation = continuation, EndOfFrame = endOfFrame, OffThread = offThread };
            lock (s_Lock)
            {
                e.MinFrame = Time.s_FrameCount + 1;
                s_Entries.Add(e);
            }
        }

        internal static int Count
        {
            get { lock (s_Lock) return s_Entries.Count; }
        }

        // Awaits on the main thread's own work (time, conditions, the frame's end); the rest wait on other threads or processes.
        internal static int MainThreadCount
        {
            get
            {
                int n = 0;
                lock (s_Lock)
                    foreach (var e in s_Entries)
                        if (!e.OffThread) n++;
                return n;
            }
        }

        internal static void Run(bool endOfFrame)
        {
            List<Entry> ready = new List<Entry>();
            lock (s_Lock)
            {
                foreach (var e in s_Entries)
                {
                    if (e.EndOfFrame != endOfFrame || Time.s_FrameCount < e.MinFrame) continue;
                    ready.Add(e);
                }
            }
            foreach (var e in ready)
            {
                bool ok;
                try { ok = e.Ready(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    ok = true;
                }
                if (!ok) continue;
                lock (s_Lock) s_Entries.Remove(e);
                try { e.Continuation(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        internal static void Reset()
        {
            lock (s_Lock) s_Entries.Clear();
        }
    }
}
