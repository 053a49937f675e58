// Stand-in for UnityEngine (core): the values a coroutine yields (Coroutine, a wait on game time, on a condition, on the frame's end).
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

    // A wait the coroutine runs as a nested enumerator: it goes on while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
}
