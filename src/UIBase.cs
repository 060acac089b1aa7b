using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every screen controller. UIManager calls InitializeUI once per controller, then ShowUI,
/// CloseUI and DestoryUI; subclasses override the On* steps and the animations.
/// </summary>
public class UIBase : IObserver
{
    public void InitializeUI(Transform uiRoot)
    {
        OnInitialize(uiRoot);
    }

    public void ShowUI(params object[] paras)
    {
        OnShow(paras);
        DoShowAnimation();
    }

    /// <summary>
    /// The callback runs when the close animation ends; the base animation calls it at once.
    /// </summary>
    public void CloseUI(Action callback)
    {
        OnClose();
        DoCloseAnimation(callback);
    }

    public void DestoryUI()
    {
        OnDestory();
    }

    /// <summary>
    /// The canvas the view is put under; Middle unless a screen says otherwise.
    /// </summary>
    public virtual EUICanvas GetUICanvas()
    {
        return EUICanvas.Middle;
    }

    protected virtual void OnInitialize(Transform uiRoot)
    {
    }

    protected virtual void OnShow(params object[] paras)
    {
    }

    protected virtual void OnClose()
    {
    }

    protected virtual void OnDestory()
    {
    }

    protected virtual void DoShowAnimation()
    {
    }

    protected virtual void DoCloseAnimation(Action callback)
    {
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Null registers nothing with MessageCenter.
    /// </summary>
    public virtual List<uint> NotificationRegister()
    {
        return null;
    }

    public virtual void NotificationHandle(uint msgID, params object[] content)
    {
    }

    public virtual void OnRegister()
    {
    }

    public virtual void OnRemove()
    {
    }
}
