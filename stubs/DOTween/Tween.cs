// Stand-in for the DOTween tween library (DG.Tweening): tweens, their settings, eases and the update loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum UpdateType { Normal, Late, Fixed, Manual }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float duration, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal UpdateType updateType = UpdateType.Normal;
        internal bool isIndependentUpdate, active = true, started;
        internal TweenCallback onComplete;

        internal abstract void Startup();
        internal abstract void Apply(float k);

        internal bool TargetGone
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        internal void Advance(float dt)
        {
            if (!active)
            {
                return;
            }
            if (TargetGone)
            {
                active = false;
                return;
            }
            if (!started && !DoStartup())
            {
                return;
            }
            position += dt;
            while (position >= duration)
            {
                if (loops != -1 && completedLoops >= loops - 1)
                {
                    Finish();
                    return;
                }
                if (duration <= 0f)
                {
                    position = 0f;
                    break;
                }
                position -= duration;
                completedLoops++;
            }
            Render();
        }

        internal void Kill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete && loops != -1 && !TargetGone && (started || DoStartup()))
            {
                Finish();
            }
            active = false;
        }

        private bool DoStartup()
        {
            started = true;
            try
            {
                Startup();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target could not be read, the tween was killed: " + e);
                active = false;
                return false;
            }
        }

        // Puts the tween at its end, kills it (auto-kill) and fires OnComplete once.
        private void Finish()
        {
            completedLoops = loops - 1;
            position = duration;
            Render();
            active = false;
            if (onComplete != null)
            {
                try
                {
                    onComplete();
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
                }
            }
        }

        private void Render()
        {
            if (!active)
            {
                return;
            }
            float f = duration > 0f ? Math.Min(1f, Math.Max(0f, position / duration)) : 1f;
            if (loopType == LoopType.Yoyo && (completedLoops & 1) == 1)
            {
                f = 1f - f;
            }
            float e = EaseCurve.Evaluate(ease, f);
            try
            {
                Apply(loopType == LoopType.Incremental ? completedLoops + e : e);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("DOTween: a tween's target could not be set, the tween was killed: " + ex);
                active = false;
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value of type T between the value read at startup and endValue.
    internal sealed class TweenerCore<T> : Tweener
    {
        internal Func<T> getter;
        internal Action<T> setter;
        internal Func<T, T, float, T> lerp;
        internal T startValue, endValue;
        internal Action<TweenerCore<T>> onStartup;

        internal TweenerCore(object target, float duration, Func<T> getter, Action<T> setter, T endValue,
            Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.duration = duration;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            startValue = getter();
            if (onStartup != null)
            {
                onStartup(this);
            }
        }

        internal override void Apply(float k)
        {
            setter(lerp(startValue, endValue, k));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active)
            {
                t.ease = ease;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active)
            {
                t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active)
            {
                t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        // true: the tween runs on unscaled time (Time.timeScale 0 does not stop it).
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active)
            {
                t.updateType = UpdateType.Normal;
                t.isIndependentUpdate = isIndependentUpdate;
            }
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween
        {
            if (t != null && t.active)
            {
                t.updateType = updateType;
                t.isIndependentUpdate = false;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onComplete = action;
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        // complete: the tween jumps to its end and fires OnComplete before dying (not for infinite loops).
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.Kill(complete);
            }
        }
    }

    // The live tweens and the hidden "[DOTween]" object whose Update/LateUpdate/FixedUpdate drive them.
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent instance;

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Update(UpdateType type, float deltaTime, float unscaledDeltaTime)
        {
            if (tweens.Count == 0)
            {
                return;
            }
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && t.updateType == type)
                {
                    t.Advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            tweens.RemoveAll(t => !t.active);
            return count;
        }

        internal static void Detach(DOTweenComponent component)
        {
            if (ReferenceEquals(instance, component))
            {
                instance = null;
                foreach (Tween t in tweens)
                {
                    t.active = false;
                }
                tweens.Clear();
            }
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void LateUpdate()
        {
            TweenManager.Update(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void FixedUpdate()
        {
            TweenManager.Update(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedDeltaTime);
        }

        private void OnDestroy()
        {
            TweenManager.Detach(this);
        }
    }

    // Robert Penner's easing curves: each family's In curve, with Out and InOut made from it.
    internal static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease < Ease.InSine || ease > Ease.InOutBounce)
            {
                return t;
            }
            int family = (ease - Ease.InSine) / 3;
            switch ((ease - Ease.InSine) % 3)
            {
                case 0:
                    return In(family, t);
                case 1:
                    return 1f - In(family, 1f - t);
                default:
                    return t < 0.5f ? In(family, 2f * t) * 0.5f : 1f - In(family, 2f - 2f * t) * 0.5f;
            }
        }

        private static float In(int family, float t)
        {
            switch (family)
            {
                case 0:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 5:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case 6:
                    return 1f - (float)Math.Sqrt(1f - t * t);
                case 7:
                    return t <= 0f || t >= 1f ? t
                        : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - 0.075) * 2 * Math.PI / 0.3));
                case 8:
                    return t * t * (2.70158f * t - 1.70158f);
                case 9:
                    return 1f - OutBounce(1f - t);
                default:
                    return (float)Math.Pow(t, family + 1);
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
