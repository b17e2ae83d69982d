// Stand-in for DOTween (DG.Tweening, Demigiant): tweens advanced by the engine's frame loop (EngineHost.OnFrame, Time.deltaTime).
// Each tween takes its start value when it starts (after its delay), ends exactly on its end value, then calls OnComplete.
// A tween whose target is destroyed stops; DOKill stops a target's tweens; EngineHost.Reset drops every tween.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens kept in one list and stepped once per engine frame, after Update, coroutines and
    /// invokes: each waits out its delay, reads its start value through begin, applies the eased
    /// fraction until that reaches one, then sets the exact end value and calls onComplete.
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eleven eases exist here; DOTween's Ease also has Linear and many more.
    /// </summary>
    public enum Ease
    {
        OutQuad, InCubic, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, OutElastic, InBack, OutBack, OutBounce,
    }

    /// <summary>
    /// Unlike DOTween's Tween, this one has no Kill, Pause, Play or Complete methods. It stops only
    /// through DOKill, when its target is destroyed, or when EngineHost.Reset clears the list.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative;
        internal TweenCallback onComplete;
        internal Func<Action<float>> begin;
        internal Action<float> apply;
        internal bool active = true;

        internal void Step(float deltaTime)
        {
            if (target is Object o && o == null)
            {
                active = false;
                return;
            }
            elapsed += deltaTime;
            if (elapsed < delay) return;
            if (apply == null) apply = begin?.Invoke() ?? (_ => { });
            var t = duration <= 0f ? 1f : (elapsed - delay) / duration;
            if (t < 1f)
            {
                apply(Evaluate(ease, t));
                return;
            }
            active = false;
            apply(1f);
            onComplete?.Invoke();
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            float u = 1f - t;
            switch (ease)
            {
                case Ease.InCubic: return t * t * t;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1f - u * u * u * u * u;
                case Ease.InOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - MathF.Pow(2f * u, 5f) / 2f;
                case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.OutElastic: return MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f - c3 * u * u * u + c1 * u * u;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                    if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                    return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
                default: return 1f - u * u;
            }
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>The end value is taken as an offset from the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>The object DOKill finds the tween by (and whose destruction stops it).</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineHost.OnFrame += Update;
            EngineHost.OnReset += tweens.Clear;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        private static void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.active) tween.Step(Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }

        /// <summary>Stops every running tween of that target, without completing it.</summary>
        internal static void Kill(object target)
        {
            tweens.FindAll(t => Equals(t.target, target)).ForEach(t => t.active = false);
        }

        /// <summary>A tween of a Vector3 (axis -1) or of one of its axes (0 x, 1 y, 2 z), leaving the other axes as they are.</summary>
        internal static Tweener To(Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, int axis = -1)
        {
            var tween = new Tweener { target = target, duration = duration };
            tween.begin = () =>
            {
                Vector3 from = getter(), to = tween.isRelative ? from + endValue : endValue;
                return e =>
                {
                    Vector3 v = getter(), at = e >= 1f ? to : from + (to - from) * e;
                    if (axis < 0 || axis == 0) v.x = at.x;
                    if (axis < 0 || axis == 1) v.y = at.y;
                    if (axis < 0 || axis == 2) v.z = at.z;
                    setter(v);
                };
            };
            return Add(tween);
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback after delay seconds.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
            => DOTween.Add(new Tweener { duration = delay, onComplete = callback });
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => Move(t, endValue, duration);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) => Move(t, Vector3.one * endValue, duration, 0);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) => Move(t, Vector3.one * endValue, duration, 1);
        public static Tweener DOMoveZ(this Transform t, float endValue, float duration) => Move(t, Vector3.one * endValue, duration, 2);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
            => DOTween.To(t, () => t.localPosition, v => t.localPosition = v, Vector3.one * endValue, duration, 1);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => Scale(t, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => Scale(t, Vector3.one * endValue, duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) => Scale(t, Vector3.one * endValue, duration, 0);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) => Scale(t, Vector3.one * endValue, duration, 1);
        public static Tweener DOScaleZ(this Transform t, float endValue, float duration) => Scale(t, Vector3.one * endValue, duration, 2);
        /// <summary>
        /// DOTween's DOKill takes a complete flag and returns how many tweens it killed. This one
        /// returns nothing and never completes the tweens it stops.
        /// </summary>
        public static void DOKill(this Component target) => DOTween.Kill(target);
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.To(target, () => Vector3.one * target.alpha, v => target.alpha = v.x, Vector3.one * endValue, duration, 0);

        private static Tweener Move(Transform t, Vector3 end, float duration, int axis = -1)
            => DOTween.To(t, () => t.position, v => t.position = v, end, duration, axis);

        private static Tweener Scale(Transform t, Vector3 end, float duration, int axis = -1)
            => DOTween.To(t, () => t.localScale, v => t.localScale = v, end, duration, axis);
    }
}
