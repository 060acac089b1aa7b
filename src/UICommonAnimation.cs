/*
 * On initialization, adds a CanvasGroup to the UI root and fades the view with it: from 0 to 1
 * over half a second on show, and down to 0 before the base close runs.
 */
using DG.Tweening;
using UnityEngine;
using System;

/// <summary>
/// 通用的ui动画行为
/// </summary>
public class UICommonAnimation : UIBase
{
    protected CanvasGroup uiCanvas;
    protected Tweener tweener;

    protected override void OnInitialize(Transform uiRoot)
    {
        base.OnInitialize(uiRoot);
        uiCanvas = uiRoot.gameObject.AddComponent<CanvasGroup>();
    }
    protected override void DoShowAnimation()
    {
        uiCanvas.alpha = 0;
        tweener = uiCanvas.DOFade(1, 0.5f);
    }

    protected override void DoCloseAnimation(Action callback)
    {
        // The base close, and so the callback, runs only when the fade-out completes; this tween
        // is not stored in tweener.
        uiCanvas.DOFade(0, 0.5f).OnComplete(()=>base.DoCloseAnimation(callback));
    }
}
