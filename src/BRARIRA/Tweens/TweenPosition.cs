/*
 * Moves the transform's localPosition from Original to End, so both values are relative to the
 * parent, and ResetTween snaps back to Original.
 */
using UnityEngine;
using DG.Tweening;

namespace BRARIRA.Tweens
{
    public class TweenPosition : TweenBase
    {
        public Vector3 Original = Vector3.zero;
        public Vector3 End = Vector3.zero;

        public override void ResetTween()
        {
            base.ResetTween();
            transform.localPosition = Original;
        }

        public override Tweener Play()
        {            
            _tweener = transform.DOLocalMove(End, Duration);
            return base.Play();
        }
    }
}
