// Stand-in for the DOTween tween library (DG.Tweening): shortcut tweens on Transform, RectTransform and Graphic.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, duration, () => target.position, v => target.position = v,
                endValue, LerpV);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, duration, () => target.localPosition,
                v => target.localPosition = v, endValue, LerpV);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, duration, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v;
                target.localPosition = p;
            }, endValue, LerpF);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, duration, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, LerpF);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, duration, () => target.localScale, v => target.localScale = v,
                endValue, LerpV);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Fast: the shortest way to the end angles; FastBeyond360: the full way from the start angles;
        // WorldAxisAdd/LocalAxisAdd: endValue is added to the start rotation, around world or local axes.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            bool add = mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd;
            Quaternion from = Quaternion.identity;
            TweenerCore<Vector3> t = new TweenerCore<Vector3>(target, duration,
                () => add ? Vector3.zero : target.eulerAngles, v =>
                {
                    if (mode == RotateMode.WorldAxisAdd)
                    {
                        target.rotation = Quaternion.Euler(v) * from;
                    }
                    else if (mode == RotateMode.LocalAxisAdd)
                    {
                        target.rotation = from * Quaternion.Euler(v);
                    }
                    else
                    {
                        target.rotation = Quaternion.Euler(v);
                    }
                }, endValue, LerpV);
            t.onStartup = c =>
            {
                from = target.rotation;
                if (mode == RotateMode.Fast)
                {
                    Vector3 s = c.startValue;
                    c.endValue = new Vector3(s.x + Shortest(endValue.x, s.x), s.y + Shortest(endValue.y, s.y),
                        s.z + Shortest(endValue.z, s.z));
                }
            };
            return t;
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, duration, () => target.anchoredPosition3D,
                v => target.anchoredPosition3D = v, endValue, LerpV);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, duration, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, LerpF);
        }

        // Kills every tween whose target is this component; returns how many were killed.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        private static Vector3 LerpV(Vector3 a, Vector3 b, float k)
        {
            return a + (b - a) * k;
        }

        private static float LerpF(float a, float b, float k)
        {
            return a + (b - a) * k;
        }

        // The change from start to end angle, taken the short way round when it exceeds half a turn.
        private static float Shortest(float end, float start)
        {
            if (end > 360f)
            {
                end %= 360f;
            }
            float d = end - start;
            float abs = Math.Abs(d);
            return abs > 180f ? (d > 0f ? -(360f - abs) : 360f - abs) : d;
        }
    }
}
