// Stand-in for UnityEngine (core): the main thread's SynchronizationContext; work posted from any thread runs inside the host's frames.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class EngineSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => MainThread.Enqueue(d, state);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (MainThread.IsCurrent) { d(state); return; }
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

        public override void OperationStarted() => Interlocked.Increment(ref MainThread.s_Operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref MainThread.s_Operations);
    }

    internal static class MainThread
    {
        static int s_ThreadId;
        static readonly ConcurrentQueue<(SendOrPostCallback d, object state)> s_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        internal static int s_Operations;
        internal static readonly EngineSynchronizationContext Context = new EngineSynchronizationContext();

        internal static bool IsCurrent => s_ThreadId == 0 || Environment.CurrentManagedThreadId == s_ThreadId;

        internal static int QueuedCount => s_Queue.Count;

        // async void methods in flight (they started and have not finished)
        internal static int Operations => Math.Max(0, Volatile.Read(ref s_Operations));

        internal static void Capture()
        {
            s_ThreadId = Environment.CurrentManagedThreadId;
            if (SynchronizationContext.Current != Context) SynchronizationContext.SetSynchronizationContext(Context);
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
            while (s_Queue.TryDequeue(out _)) { }
            Interlocked.Exchange(ref s_Operations, 0);
            s_ThreadId = 0;
        }
    }
}
