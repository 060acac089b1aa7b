/*
 * Tweens a RectTransform's anchoredPosition from Original to End, and can also play back from End
 * to Original.
 */
using UnityEngine;
using DG.Tweening;

namespace BRARIRA.Tweens
{
    [RequireComponent(typeof(RectTransform))]
    public class TweenPositionOffset : TweenBase
    {
        public Vector2 Original = Vector2.zero;
        public Vector2 End = Vector2.zero;

        RectTransform _rect;
        void Awake()
        {
            _rect = transform.GetComponent<RectTransform>();
        }

        public override void ResetTween()
        {
            base.ResetTween();
            _rect.anchoredPosition = Original;
        }

        public override Tweener Play()
        {
            _tweener = _rect.DOAnchorPos(End, Duration);
            return base.Play();
        }

        /// <summary>
        /// Kills any running tween, jumps to End, then tweens to Original. ControlPlay is called
        /// directly, so the reverse tween gets the same ease, delay, loops and callback without
        /// going through Play.
        /// </summary>
        public override void PlayInverse()
        {
            Stop();
            _rect.anchoredPosition = End;
            _tweener = _rect.DOAnchorPos(Original, Duration);
            ControlPlay();
        }
    }
}
