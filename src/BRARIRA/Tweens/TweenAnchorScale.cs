/*
 * Tweens a RectTransform's sizeDelta from Original to End through the TweenBase play cycle. The
 * cast to RectTransform means the component has to sit on a UI object.
 */
using UnityEngine;
using DG.Tweening;

namespace BRARIRA.Tweens
{
    public class TweenAnchorScale : TweenBase
    {
        public Vector2 Original = Vector2.zero;
        public Vector2 End = Vector2.one;

        public override void ResetTween()
        {
            base.ResetTween();

            RectTransform rectTransform = transform as RectTransform;
            rectTransform.sizeDelta = Original;
        }

        public override Tweener Play()
        {
            RectTransform rectTransform = transform as RectTransform;
            _tweener = rectTransform.DOSizeDelta(End, Duration);
            return base.Play();
        }
    }
}
