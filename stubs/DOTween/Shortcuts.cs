// Replacement for DOTween (DG.Tweening, not available here): the DO* shortcuts the game calls on transforms, rect
// transforms, graphics, canvas groups and materials, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut builds a Tweener through DOTween.Make from the target, a getter, a setter, the
    /// end value, the duration and an interpolator. Euler rotations go through Rotate, and
    /// quaternion rotations interpolate with Slerp.
    /// </summary>
    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here and on every other shortcut that takes it; in DOTween, true
        /// rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(t, () => t.position, v => t.position = v, endValue, duration, DOTween.V3);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => DOTween.Make(t, () => t.position.y, v => { var p = t.position; p.y = v; t.position = p; }, endValue, duration, DOTween.F);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, DOTween.V3);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => DOTween.Make(t, () => t.localPosition.y, v => { var p = t.localPosition; p.y = v; t.localPosition = p; }, endValue, duration, DOTween.F);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => DOTween.Make(t, () => t.localScale, v => t.localScale = v, endValue, duration, DOTween.V3);
        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, false, endValue, duration, mode);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, true, endValue, duration, mode);
        public static Tweener DORotateQuaternion(this Transform t, Quaternion endValue, float duration)
            => DOTween.Make(t, () => t.rotation, v => t.rotation = v, endValue, duration, Slerp);
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.Make(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, DOTween.V2);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.Make(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, DOTween.V2);
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
            => DOTween.Make(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration, DOTween.F);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
            => DOTween.Make(g, () => g.color, v => g.color = v, endValue, duration, DOTween.C);
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
            => DOTween.Make(g, () => g.alpha, v => g.alpha = v, endValue, duration, DOTween.F);
        public static Tweener DOColor(this Material m, Color endValue, float duration)
            => DOTween.Make(m, () => m.color, v => m.color = v, endValue, duration, DOTween.C);

        // Kills every tween of this target (completing each, OnComplete included, when complete is true).
        public static int DOKill(this Component target, bool complete = false) => Tween.KillTarget(target, complete);

        // Fast: each Euler axis takes the short way (at most 180 degrees); FastBeyond360: straight to the values;
        // *AxisAdd: the values are added as a rotation around world or local axes.
        static Tweener Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode)
        {
            Quaternion q0 = Quaternion.identity;
            Vector3 s = Vector3.zero, e = end;
            Action<Quaternion> set = q => { if (local) t.localRotation = q; else t.rotation = q; };
            return new Tweener(t, duration)
            {
                begin = () =>
                {
                    q0 = local ? t.localRotation : t.rotation;
                    s = q0.eulerAngles;
                    if (mode == RotateMode.Fast) e = s + new Vector3(Wrap(end.x - s.x), Wrap(end.y - s.y), Wrap(end.z - s.z));
                },
                apply = p =>
                {
                    if (mode == RotateMode.WorldAxisAdd) set(Quaternion.Euler(end * p) * q0);
                    else if (mode == RotateMode.LocalAxisAdd) set(q0 * Quaternion.Euler(end * p));
                    else set(Quaternion.Euler(DOTween.V3(s, e, p)));
                }
            };
        }

        static float Wrap(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }

        static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float d = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (d < 0) { d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
            float wa = 1 - t, wb = t;
            if (d < 0.9995f)
            {
                double th = Math.Acos(d), sn = Math.Sin(th);
                wa = (float)(Math.Sin(wa * th) / sn);
                wb = (float)(Math.Sin(t * th) / sn);
            }
            float x = wa * a.x + wb * b.x, y = wa * a.y + wb * b.y, z = wa * a.z + wb * b.z, w = wa * a.w + wb * b.w;
            float m = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return new Quaternion(x / m, y / m, z / m, w / m);
        }
    }
}
