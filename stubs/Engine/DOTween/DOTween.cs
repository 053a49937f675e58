// Stand-in for DOTween: the DOTween entry point and the settings and control methods the project calls on tweens.
namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
                t.ease = ease;
            return t;
        }

        // loops -1: forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null)
            {
                // Loops change here even on a tween that has already started, and -1 stays
                // infinite inside a Sequence; DOTween ignores SetLoops once a tween has started
                // and applies no infinite loops in a Sequence.
                t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null)
                t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null)
                s.AppendChild(t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
                t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
                t.isPlaying = false;
            return t;
        }
    }
}
