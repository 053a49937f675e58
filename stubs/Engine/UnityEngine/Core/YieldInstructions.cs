// Stand-in for UnityEngine (core): the values a coroutine yields (Coroutine, waits on game and real time, on conditions, on the frame's end).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal Coroutines.Routine m_Routine;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }
}
