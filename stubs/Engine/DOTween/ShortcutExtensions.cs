// Stand-in for DOTween: the DO… shortcuts the project calls, each a tween of one property of a Transform, RectTransform, Image or CanvasGroup.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);

        static Vector3 Continue(Vector3 a, Vector3 b) => b + (b - a);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.position, v => target.position = v, s => endValue, duration, Lerp, Continue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v, s => endValue, duration, Lerp, Continue);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.localPosition.z,
                v => { var p = target.localPosition; p.z = v; target.localPosition = p; },
                s => endValue, duration, Mathf.LerpUnclamped, (a, b) => b + (b - a));
        }

        // Fast: the shortest way round to the end rotation.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is ignored: the rotation always slerps to
            // Quaternion.Euler(endValue) the shortest way, as RotateMode.Fast does in DOTween,
            // whereas DOTween's other modes can turn past 360 degrees or add the value to the
            // current rotation.
            return new ValueTweener<Quaternion>(target, () => target.rotation, q => target.rotation = q,
                s => Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped);
        }

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration)
        {
            return new BlendableTweener<Vector3>(target, byValue, duration, (by, t) => by * t,
                (from, to) => target.localRotation = target.localRotation * Quaternion.Inverse(Quaternion.Euler(from)) * Quaternion.Euler(to));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.anchoredPosition.x,
                v => { var p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; },
                s => endValue, duration, Mathf.LerpUnclamped, (a, b) => b + (b - a));
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, () => target.color, c => target.color = c, s => endValue, duration, Color.LerpUnclamped);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.alpha, a => target.alpha = a, s => endValue, duration, Mathf.LerpUnclamped);
        }
    }
}
