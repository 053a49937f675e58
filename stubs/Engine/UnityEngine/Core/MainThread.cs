// Stand-in for UnityEngine (core): the main thread's SynchronizationContext; work posted from any thread runs inside the host's frames.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    // One per EngineHost.Reset: work of a context retired by Reset is dropped, and its async methods no longer count.
    internal sealed class EngineSynchronizationContext : SynchronizationContext
    {
        internal int m_Operations;
        internal volatile bool m_Retired;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!m_Retired) MainThread.Enqueue(d, state);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (MainThread.IsCurrent || m_Retired) { d(state); return; }
            using (var done = new ManualResetEventSlim(false))
            {
                Exception error = null;
                MainThread.Enqueue(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
                if (error != null) throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref m_Operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref m_Operations);
    }

    internal static class MainThread
    {
        static int s_ThreadId;
        static readonly ConcurrentQueue<(SendOrPostCallback d, object state)> s_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        static EngineSynchronizationContext s_Context = new EngineSynchronizationContext();

        internal static bool IsCurrent => s_ThreadId == 0 || Environment.CurrentManagedThreadId == s_ThreadId;

        internal static int QueuedCount => s_Queue.Count;

        // async void methods in flight (they started and have not finished)
        internal static int Operations => Math.Max(0, Volatile.Read(ref s_Context.m_Operations));

        internal static void Capture()
        {
            s_ThreadId = Environment.CurrentManagedThreadId;
            if (SynchronizationContext.Current != s_Context) SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        internal static void Enqueue(SendOrPostCallback d, object state) => s_Queue.Enqueue((d, state));

        internal static void Post(Action action) => s_Queue.Enqueue((_ => action(), null));

        // Runs what was queued before this call; work queued while running waits for the next frame.
        internal static void Drain()
        {
            int n = s_Queue.Count;
            for (int i = 0; i < n && s_Queue.TryDequeue(out var item); i++)
            {
                try { item.d(item.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset()
        {
            s_Context.m_Retired = true;
            s_Context = new EngineSynchronizationContext();
            while (s_Queue.TryDequeue(out _)) { }
            if (s_ThreadId == Environment.CurrentManagedThreadId) SynchronizationContext.SetSynchronizationContext(s_Context);
            s_ThreadId = 0;
        }
    }
}
