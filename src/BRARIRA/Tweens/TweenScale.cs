/*
 * Scales localScale from Original to End, zero to one by default, so a reset with the defaults
 * shrinks the object to nothing.
 */
using UnityEngine;
using DG.Tweening;

namespace BRARIRA.Tweens
{
    public class TweenScale : TweenBase
    {
        public Vector3 Original = Vector3.zero;
        public Vector3 End = Vector3.one;

        public override void ResetTween()
        {
            base.ResetTween();

            transform.localScale = Original;
        }

        public override Tweener Play()
        {
            _tweener = transform.DOScale(End, Duration);
            return base.Play();
        }
    }
}
