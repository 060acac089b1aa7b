/*
 * Tweens a UI Graphic's color from Original to End, with the Graphic cached in Awake, and
 * ResetTween skips the color reset when none is found. Both colors default to white, so nothing
 * visibly changes until one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BRARIRA.Tweens
{
    public class TweenColor : TweenBase
    {
        public Color Original = Color.white;
        public Color End = Color.white;

        Graphic _graphic;
        void Awake()
        {
            _graphic = GetComponent<Graphic>();
        }

        public override void ResetTween()
        {
            base.ResetTween();
            if (_graphic != null)
            {
                _graphic.color = Original;
            }
        }

        public override Tweener Play()
        {
            _tweener = _graphic.DOColor(End, Duration);
            return base.Play();
        }
    }
}
