/*
 * Rotates localEulerAngles from Original to End. RotateMode goes straight to DOTween and decides
 * whether the path may go past 360 degrees or takes the shortest turn.
 */
using UnityEngine;
using DG.Tweening;

namespace BRARIRA.Tweens
{
    public class TweenRotation : TweenBase
    {
        public RotateMode RotateMode;
        public Vector3 Original = Vector3.zero;
        public Vector3 End = Vector3.zero;

        public override void ResetTween()
        {
            base.ResetTween();
            transform.localEulerAngles = Original;
        }

        public override Tweener Play()
        {
            _tweener = transform.DOLocalRotate(End, Duration, RotateMode);
            return base.Play();
        }
    }
}
