/*
 * Fades a screen in and out through a CanvasGroup added at initialization. Each animation first
 * completes any opposite fade that is still running.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class UICommonAnim_Fade : UIBase
{
	protected CanvasGroup uiCanvas;

	protected bool isCloseAni;

	protected bool isOpenAni;

	protected Tweener closeTweener;

	protected Tweener openTweener;

	protected override void OnInitialize(Transform uiRoot)
	{
		base.OnInitialize(uiRoot);
		this.uiCanvas = uiRoot.gameObject.AddComponent<CanvasGroup>();
	}

	protected override void DoShowAnimation()
	{
		if (this.isCloseAni && this.closeTweener != null)
		{
			// Kill(true) completes the close tween first, so its OnComplete still runs the pending
			// close callback.
			this.closeTweener.Kill(true);
		}
		this.isOpenAni = true;
		this.uiCanvas.alpha = 0f;
		this.openTweener = this.uiCanvas.DOFade(1f, 0.3f).SetDelay(0.1f).OnComplete(delegate
		{
			this.isOpenAni = false;
		});
	}

	protected override void DoCloseAnimation(Action callback)
	{
		if (this.isOpenAni && this.openTweener != null)
		{
			this.openTweener.Kill(true);
		}
		this.isCloseAni = true;
		this.closeTweener = this.uiCanvas.DOFade(0f, 0.3f).OnComplete(delegate
		{
			this.isCloseAni = false;
			// The base close runs only after alpha reaches 0, 0.3 seconds later.
			base.DoCloseAnimation(callback);
        });
	}
}
