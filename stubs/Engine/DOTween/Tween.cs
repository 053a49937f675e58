// Stand-in for DOTween: tweens and sequences that run over their duration in frames (ticked with Time.deltaTime after Update), ease, loop, then set the end value and call OnComplete; playing finite tweens count as pending work.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        OutSine,
        InOutSine,
        OutCubic,
    }

    public enum LoopType
    {
        Restart,
        Incremental,
    }

    public enum RotateMode
    {
        Fast,
    }

    public abstract class Tween
    {
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool isPlaying = true;
        internal bool isKilled;
        internal bool isNested;
        internal UnityEngine.Object target;
        internal bool hasTarget;

        bool m_Started;
        float m_DelayElapsed;
        float m_Elapsed;
        int m_CompletedLoops;

        protected Tween()
        {
            TweenManager.Add(this);
        }

        internal abstract float Duration { get; }

        // Time the tween takes with its delay and all its loops (infinite: -1).
        internal float FullDuration => loops < 0 ? -1f : delay + Duration * loops;

        internal bool IsInfinite => loops < 0;

        // A tween of a destroyed object stops without completing.
        internal virtual bool TargetLost => hasTarget && target == null;

        // Reads the start values; runs when the tween first moves (after its delay).
        protected virtual void Startup() { }

        // Puts the value at the eased position t of the current loop.
        protected abstract void Apply(float t);

        // A new loop starts: incremental loops carry on from where the last one ended.
        protected virtual void NextLoop() { }

        // Frame times summed in floats fall a little short of a whole duration.
        const float Slack = 1e-4f;

        // Advances by dt; returns true when the tween has completed.
        internal bool Advance(float dt)
        {
            if (isKilled)
                return true;
            if (m_DelayElapsed < delay)
            {
                m_DelayElapsed += dt;
                if (m_DelayElapsed < delay - Slack)
                    return false;
                dt = Mathf.Max(m_DelayElapsed - delay, 0f);
                m_DelayElapsed = delay;
            }
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            float duration = Duration;
            m_Elapsed += dt;
            while (true)
            {
                if (duration > 0f && m_Elapsed < duration - Slack)
                {
                    Apply(Evaluate(m_Elapsed / duration));
                    return false;
                }
                Apply(Evaluate(1f));
                m_CompletedLoops++;
                if (loops >= 0 && m_CompletedLoops >= loops)
                    return true;
                if (duration <= 0f)
                    return loops >= 0;
                m_Elapsed = Mathf.Max(m_Elapsed - duration, 0f);
                NextLoop();
            }
        }

        float Evaluate(float t)
        {
            t = Mathf.Clamp01(t);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) * 0.5f;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        internal void Complete()
        {
            isKilled = true;
            if (onComplete == null)
                return;
            try
            {
                onComplete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value read and written through a getter and a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> m_Getter;
        readonly Action<T> m_Setter;
        readonly Func<T, T> m_EndFromStart;
        readonly Func<T, T, float, T> m_Lerp;
        readonly Func<T, T, T> m_Continue;
        readonly float m_Duration;
        T m_Start;
        T m_End;

        // endFromStart gives the end value from the value read at start; continueFrom gives the
        // end of the next incremental loop from (start, end).
        public ValueTweener(UnityEngine.Object target, Func<T> getter, Action<T> setter, Func<T, T> endFromStart, float duration, Func<T, T, float, T> lerp, Func<T, T, T> continueFrom = null)
        {
            this.target = target;
            hasTarget = true;
            m_Getter = getter;
            m_Setter = setter;
            m_EndFromStart = endFromStart;
            m_Duration = duration;
            m_Lerp = lerp;
            m_Continue = continueFrom;
        }

        internal override float Duration => m_Duration;

        protected override void Startup()
        {
            m_Start = m_Getter();
            m_End = m_EndFromStart(m_Start);
        }

        protected override void Apply(float t)
        {
            m_Setter(m_Lerp(m_Start, m_End, t));
        }

        protected override void NextLoop()
        {
            if (loopType == LoopType.Incremental && m_Continue != null)
            {
                var next = m_Continue(m_Start, m_End);
                m_Start = m_End;
                m_End = next;
            }
        }
    }

    // A tween that adds its change to the value step by step, so other changes made meanwhile stay.
    internal sealed class BlendableTweener<T> : Tweener
    {
        readonly Action<T, T> m_AddStep;
        readonly Func<T, float, T> m_Scale;
        readonly T m_By;
        readonly float m_Duration;
        T m_Applied;

        // addStep(from, to) moves the value by the change between two amounts already applied.
        public BlendableTweener(UnityEngine.Object target, T by, float duration, Func<T, float, T> scale, Action<T, T> addStep)
        {
            this.target = target;
            hasTarget = true;
            m_By = by;
            m_Duration = duration;
            m_Scale = scale;
            m_AddStep = addStep;
        }

        internal override float Duration => m_Duration;

        protected override void Startup()
        {
            m_Applied = m_Scale(m_By, 0f);
        }

        protected override void Apply(float t)
        {
            var amount = m_Scale(m_By, t);
            m_AddStep(m_Applied, amount);
            m_Applied = amount;
        }

        protected override void NextLoop()
        {
            m_Applied = m_Scale(m_By, 0f);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> m_Children = new List<KeyValuePair<float, Tween>>();
        float m_Length;
        float m_Position;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal override float Duration => m_Length;

        internal override bool TargetLost => m_Children.Count > 0 && m_Children.TrueForAll(c => c.Value.TargetLost);

        internal void AppendChild(Tween t)
        {
            if (t == null || t.isNested)
                return;
            t.isNested = true;
            TweenManager.Remove(t);
            m_Children.Add(new KeyValuePair<float, Tween>(m_Length, t));
            float full = t.FullDuration;
            if (full > 0f)
                m_Length += full;
        }

        protected override void Apply(float t)
        {
            float position = t * m_Length;
            float step = position - m_Position;
            m_Position = position;
            foreach (var child in m_Children)
            {
                var tween = child.Value;
                if (tween.isKilled || position < child.Key)
                    continue;
                if (tween.TargetLost)
                {
                    tween.isKilled = true;
                    continue;
                }
                // A child reached in this step gets the part of the step past its start time; at the
                // sequence's end every finite child is run to its end.
                bool done = tween.Advance(Mathf.Min(step, position - child.Key));
                if (!done && t >= 1f && !tween.IsInfinite)
                    done = tween.Advance(float.MaxValue / 4f);
                if (done)
                    tween.Complete();
            }
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Registered;

        internal static void Add(Tween t)
        {
            Register();
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            s_Tweens.Remove(t);
        }

        static void Register()
        {
            if (s_Registered)
                return;
            s_Registered = true;
            EngineHost.RegisterFrameCallback(Tick);
            EngineHost.RegisterPendingSource(Pending);
        }

        static int Pending()
        {
            int n = 0;
            foreach (var t in s_Tweens)
                if (!t.isKilled && t.isPlaying && !t.IsInfinite && !t.TargetLost)
                    n++;
            return n;
        }

        static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (var t in s_Tweens.ToArray())
            {
                if (t.isKilled)
                {
                    s_Tweens.Remove(t);
                    continue;
                }
                if (t.TargetLost)
                {
                    t.isKilled = true;
                    s_Tweens.Remove(t);
                    continue;
                }
                if (!t.isPlaying)
                    continue;
                bool done;
                try
                {
                    done = t.Advance(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    s_Tweens.Remove(t);
                    t.Complete();
                }
            }
        }
    }
}
