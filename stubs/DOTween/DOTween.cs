// Stand-in for DOTween (DG.Tweening): value tweens advanced once a frame by the engine stand-in,
// with the eases, delays, loops, callbacks and unscaled-time option the game uses.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eases exist here, while DOTween offers many more.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        InExpo,
        InOutSine,
        OutCirc,
        OutCubic
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal bool Killed;
        internal bool Started;
        internal bool Independent;
        internal float Delay;
        internal float Duration;
        internal float Elapsed;
        internal int Loops = 1;
        internal LoopType LoopType;
        internal Ease Ease = Ease.OutQuad;
        internal TweenCallback Completed;

        /// <summary>Applies the tween at an eased position from 0 (start) to 1 (end).</summary>
        internal abstract void Apply(float position);

        internal abstract void Begin();

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.OutCubic: return 1f + (t - 1f) * (t - 1f) * (t - 1f);
                default: return -t * (t - 2f);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _end;
        private readonly Func<T, T, float, T> _lerp;
        private T _start;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _end = end;
            _lerp = lerp;
            Duration = duration;
        }

        internal override void Begin() { _start = _getter(); }

        internal override void Apply(float position) { _setter(_lerp(_start, _end, position)); }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new ValueTweener<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new ValueTweener<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new ValueTweener<Color>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        private static Tweener Add(Tweener tween)
        {
            _tweens.Add(tween);
            return tween;
        }

        /// <summary>Called by the engine once a frame. A tween whose target throws is killed, as DOTween's safe mode does.</summary>
        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var tween in _tweens.ToList())
            {
                if (tween.Killed) continue;
                float step = tween.Independent ? unscaledDeltaTime : deltaTime;
                try
                {
                    Advance(tween, step);
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogWarning("DOTween: tween killed: " + ex.Message);
                    tween.Killed = true;
                }
            }
            _tweens.RemoveAll(t => t.Killed);
        }

        private static void Advance(Tween tween, float step)
        {
            if (tween.Delay > 0f)
            {
                tween.Delay -= step;
                if (tween.Delay > 0f) return;
                step = -tween.Delay;
            }
            if (!tween.Started)
            {
                tween.Started = true;
                tween.Begin();
            }
            tween.Elapsed += step;
            float loops = tween.Duration > 0f ? tween.Elapsed / tween.Duration : float.MaxValue;
            if (loops >= tween.Loops)
            {
                bool backAtStart = tween.LoopType == LoopType.Yoyo && tween.Loops % 2 == 0;
                tween.Apply(backAtStart ? 0f : 1f);
                tween.Killed = true;
                if (tween.Completed != null) tween.Completed();
                return;
            }
            int loop = (int)loops;
            float t = loops - loop;
            tween.Apply(tween.LoopType == LoopType.Yoyo && loop % 2 == 1 ? Tween.Evaluate(tween.Ease, 1f - t) : Tween.Evaluate(tween.Ease, t));
        }

        internal static void Clear()
        {
            _tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>True runs the tween on unscaled time, so it moves while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.Independent = isIndependentUpdate;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.Ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        /// <summary>
        /// DOTween treats -1 loops as repeating forever. In this stub, Loops of 0 or less makes
        /// Advance finish the tween on its first step. The elapsed loop count is never below 0, so
        /// it is already at least Loops, and the end value is applied at once.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loops = loops;
            t.LoopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.Completed = action;
            return t;
        }
    }

    /// <summary>
    /// Kill ignores its complete argument here. In DOTween, Kill(true) first sends the tween to its
    /// end value and fires OnComplete.
    /// </summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is; its OnComplete is not called.</summary>
        public static void Kill(this Tween t, bool complete = false) { t.Killed = true; }

        public static bool IsPlaying(this Tween t) { return !t.Killed; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration);
        }
    }
}
