/*
 * Fades a CanvasGroup's alpha from Original to End, 0 to 1 by default. RequireComponent keeps the
 * group present, and it is cached in Awake for ResetTween and Play.
 */
using UnityEngine;
using DG.Tweening;

namespace BRARIRA.Tweens
{
    [RequireComponent(typeof(CanvasGroup))]
    public class TweenGroupAlpha : TweenBase
    {
        public float Original = 0;
        public float End = 1;

        CanvasGroup _group;
        void Awake()
        {
            _group = GetComponent<CanvasGroup>();
        }

        public override void ResetTween()
        {
            base.ResetTween();
            if (_group != null)
            {
                _group.alpha = Original;
            }
        }

        public override Tweener Play()
        {
            _tweener = _group.DOFade(End, Duration);
            return base.Play();
        }
    }
}
