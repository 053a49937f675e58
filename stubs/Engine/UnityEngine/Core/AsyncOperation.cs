// Stand-in for UnityEngine (core): AsyncOperation, an operation that other stand-ins complete; its completed event runs on the main thread.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_IsDone;
        Action<AsyncOperation> m_Completed;
        bool m_CompletedRaised;
        readonly object m_Lock = new object();

        internal AsyncOperation() { }

        public bool isDone => m_IsDone;

        public event Action<AsyncOperation> completed
        {
            add
            {
                bool now;
                lock (m_Lock)
                {
                    now = m_CompletedRaised;
                    if (!now) m_Completed += value;
                }
                if (now) value?.Invoke(this);
            }
            remove { lock (m_Lock) m_Completed -= value; }
        }

        // For other stand-ins: marks the operation done; the completed event is raised on the main thread.
        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            if (MainThread.IsCurrent) RaiseCompleted();
            else MainThread.Post(RaiseCompleted);
        }

        void RaiseCompleted()
        {
            Action<AsyncOperation> handlers;
            lock (m_Lock)
            {
                if (m_CompletedRaised) return;
                m_CompletedRaised = true;
                handlers = m_Completed;
                m_Completed = null;
            }
            if (handlers == null) return;
            try { handlers(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
