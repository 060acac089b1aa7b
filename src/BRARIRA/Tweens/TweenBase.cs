/*
 * Shared base for DOTween-driven components. A subclass's Play creates the tweener in _tweener and
 * then calls base.Play, which applies ease, delay, loops and the completion callback to it. A
 * subclass's ResetTween calls base.ResetTween to kill the running tween before restoring its start
 * value. ResetToPlay runs both in that order, and TweenWhen decides whether this happens on
 * enable, at Start, or only on demand.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace BRARIRA.Tweens
{
    public class TweenBase : MonoBehaviour
    {
        public EPlayWhen TweenWhen = EPlayWhen.Manual;
        public Ease EaseType = Ease.Linear;
        public float Duration = 1.0f;
        public Action OnCompleted;

        public float Delay;
        public bool IsLoop;

        [Tooltip("-1 for infinite")] public int LoopTime = -1;
        public LoopType LoopType = LoopType.Yoyo;

        protected Tweener _tweener;
        public Tweener Tweener
        {
            get { return _tweener; }
        }

        protected void OnEnable()
        {
            if (this.TweenWhen == EPlayWhen.OnEnable)
            {
                ResetToPlay();
            }
        }

        protected void OnDisable()
        {
            // Only OnEnable-mode tweens rewind on disable, so the next enable replays from the
            // start.
            if (this.TweenWhen == EPlayWhen.OnEnable)
            {
                ResetTween();
            }
        }

        protected void Start()
        {
            if (this.TweenWhen == EPlayWhen.RightNow)
            {
                ResetToPlay();
            }
        }

        public virtual void ResetToPlay()
        {
            ResetTween();
            Play();
        }

        public virtual void ResetTween()
        {
            Stop();
        }

        public virtual Tweener Play()
        {
            ControlPlay();
            return _tweener;
        }

        public virtual void PlayInverse()
        {
        }

        protected virtual void ControlPlay()
        {
            if (_tweener != null)
            {
                _tweener.SetEase(EaseType);
                if (Delay > 0)
                {
                    _tweener.SetDelay(Delay);
                }

                if (IsLoop)
                {
                    // Loops are set only when IsLoop is true: LoopTime -1 repeats without end, and
                    // 2 with Yoyo goes out and back once.
                    _tweener.SetLoops(LoopTime, LoopType);
                }

                if (OnCompleted != null)
                {
                    _tweener.OnComplete(() =>
                    {
                        OnCompleted();
                    });
                }
            }
        }

        public virtual void Stop()
        {
            if (_tweener != null)
            {
                // Kill(false) stops the tween without jumping to the end value, and _tweener keeps
                // its reference.
                _tweener.Kill(false);
            }
        }
    }
}
