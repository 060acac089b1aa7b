/*
 * Moves the object in world space from OriginalObj's position to EndObj's. Awake copies both
 * positions into Original and End, but ResetTween and Play read the marker objects each time, so
 * moving a marker later changes the path.
 */
using UnityEngine;
using DG.Tweening;

namespace BRARIRA.Tweens
{
    public class TweenPositionByObj: TweenBase
    {
        public GameObject OriginalObj;
        public GameObject EndObj;

        public Vector3 Original = Vector3.zero;
        public Vector3 End = Vector3.zero;

        void Awake()
        {
            Original = OriginalObj.transform.position;
            End = EndObj.transform.position;
        }

        public override void ResetTween()
        {
            base.ResetTween();

            transform.position = OriginalObj.transform.position;
        }

        public override Tweener Play()
        {
            _tweener = transform.DOMove(EndObj.transform.position, Duration);
            return base.Play();
        }
    }
}
