// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO* methods the scripts call on
// Transform, CanvasGroup and UI Graphic (Image, Text). Each makes a tween whose target is the object it
// was called on (what DOTween.IsTweening/Complete and DOComplete look for). Snapping rounds to integers.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static float Lerp(float a, float b, float k, bool snapping = false)
        {
            float v = a + (b - a) * k;
            return snapping ? (float)Math.Round(v) : v;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float k, bool snapping = false)
        {
            return new Vector3(Lerp(a.x, b.x, k, snapping), Lerp(a.y, b.y, k, snapping), Lerp(a.z, b.z, k, snapping));
        }

        // Transform: position, scale, rotation ----------------------------------------------------
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, duration, () =>
            {
                Vector3 start = target.position;
                return k => target.position = Lerp(start, endValue, k, snapping);
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                return k => target.localPosition = Lerp(start, endValue, k, snapping);
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalAxis(target, 0, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalAxis(target, 1, endValue, duration, snapping);
        }

        // One axis of localPosition; the other axes keep whatever they are at each step.
        private static Tweener LocalAxis(Transform target, int axis, float endValue, float duration, bool snapping)
        {
            return DOTween.To(target, duration, () =>
            {
                Vector3 p0 = target.localPosition;
                float start = axis == 0 ? p0.x : p0.y;
                return k =>
                {
                    Vector3 p = target.localPosition;
                    if (axis == 0) p.x = Lerp(start, endValue, k, snapping);
                    else p.y = Lerp(start, endValue, k, snapping);
                    target.localPosition = p;
                };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return k => target.localScale = Lerp(start, endValue, k);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Euler angles, each axis turning the short way round.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                Vector3 start = target.localEulerAngles;
                Vector3 end = new Vector3(start.x + Mathf.DeltaAngle(start.x, endValue.x),
                    start.y + Mathf.DeltaAngle(start.y, endValue.y), start.z + Mathf.DeltaAngle(start.z, endValue.z));
                return k => target.localEulerAngles = Lerp(start, end, k);
            });
        }

        // Moves to endValue while hopping numJumps times jumpPower high (a parabola per hop).
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // Here DOJump returns a Tweener, unlike DOTween, where it returns a Sequence.
            return Jump(target, false, endValue, jumpPower, numJumps, duration, snapping);
        }

        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, true, endValue, jumpPower, numJumps, duration, snapping);
        }

        private static Tweener Jump(Transform target, bool local, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
        {
            int jumps = Math.Max(1, numJumps);
            return DOTween.To(target, duration, () =>
            {
                Vector3 start = local ? target.localPosition : target.position;
                return k =>
                {
                    float hop = k * jumps - (float)Math.Floor(k * jumps);
                    Vector3 p = Lerp(start, endValue, k);
                    p.y += jumpPower * 4f * hop * (1f - hop);
                    if (snapping) p = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z));
                    if (local) target.localPosition = p;
                    else target.position = p;
                };
            });
        }

        // Completes every tween of this target; returns how many.
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target, withCallbacks);
        }

        // CanvasGroup and UI Graphic ----------------------------------------------------------------
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                float start = target.alpha;
                return k => target.alpha = Lerp(start, endValue, k);
            });
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                float start = target.color.a;
                return k =>
                {
                    Color c = target.color;
                    c.a = Lerp(start, endValue, k);
                    target.color = c;
                };
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                Color s = target.color;
                return k => target.color = new Color(Lerp(s.r, endValue.r, k), Lerp(s.g, endValue.g, k),
                    Lerp(s.b, endValue.b, k), Lerp(s.a, endValue.a, k));
            });
        }
    }
}
