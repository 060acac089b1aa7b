/*
 * Shows or hides a target GameObject instead of animating it. Play sets the target active when
 * IsAppear is true and inactive otherwise, optionally after a delay, and ResetAni sets the
 * opposite state. TweenWhen decides whether Play runs on enable, at Start, or only when called.
 */
using UnityEngine;

namespace BRARIRA.Tweens
{
    public class TweenActive : MonoBehaviour
    {
        public GameObject target;
        public EPlayWhen TweenWhen = EPlayWhen.Manual;
        public float delay;
        public bool IsAppear = true;

        void OnEnable()
        {
            if (this.TweenWhen == EPlayWhen.OnEnable)
            {
                Play();
            }
        }

        void OnDisable()
        {
            if (this.TweenWhen == EPlayWhen.OnEnable)
            {
                ResetAni();
            }
        }

        void Start()
        {
            if (this.TweenWhen == EPlayWhen.RightNow)
            {
                Play();
            }
        }

        private void ResetAni()
        {
            target.SetActive(!IsAppear);
        }

        public void Play()
        {
            if (delay > 0)
            {
                // Invoke looks the method up by name, so renaming PlayAnimDelay breaks the delayed
                // path.
                this.Invoke("PlayAnimDelay", delay);
            }
            else
            {
                target.SetActive(IsAppear);
            }
        }

        public void PlayAnimDelay()
        {
            target.SetActive(IsAppear);
        }
    }
}
