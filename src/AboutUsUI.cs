/*
 * Contact panel that binds its buttons once at initialization and closes itself through UIManager
 * under NAME. The chat button tries skipQQChat with a fixed id; if that fails, it passes the id to
 * CopyContent and shows a localized hint. The mail button copies a fixed address the same way, and
 * the phone button passes a fixed number to CallPhone. Opening scales the root up from zero over
 * 0.3 s, and closing shrinks it before the base close runs.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public partial class AboutUsUI : AboutUsUIBase
{
    /// <summary>
    /// Key passed to CloseGameUI by both the background and the close button.
    /// </summary>
    public const string NAME = "AboutUsUI";

    //-------------------------------------------------------------------
    //按钮事件绑定
    private void BindingBtnEvent()
    {
        Btn_btn_BGClose.onClick.AddListener(BtnEvnt_btn_BGClose);
        Btn_btn_qq.onClick.AddListener(BtnEvnt_btn_qq);
        Btn_btn_email.onClick.AddListener(BtnEvnt_btn_email);
        Btn_btn_phone.onClick.AddListener(BtnEvnt_btn_phone);
        Btn_btn_close.onClick.AddListener(BtnEvnt_btn_close);
    }


    void BtnEvnt_btn_BGClose()
    {
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
    }

    void BtnEvnt_btn_qq()
    {
        string qq = "100000001";

        // The copy fallback runs only when skipQQChat returns false, and the hint appears only if
        // CopyContent reports success, so a failed copy shows nothing.
        if (!InlandSdkTools.instance.skipQQChat(qq))
        {
            if (InlandSdkTools.instance.CopyContent(qq))
            {
                // Const string 104 is used as a format whose {0} receives the id.
                string content = string.Format(CommonFunction.GetConstString(104, MonoSingleton<PlayerData>.Instance.CurrentLanguage), qq);
                Singleton<HintManager>.Instance.ShowHint(content);
            }                
        }
    }

    void BtnEvnt_btn_email()
    {
        string email = "support@studio.example";

        if (InlandSdkTools.instance.CopyContent(email))
        {
            string content = string.Format(CommonFunction.GetConstString(105, MonoSingleton<PlayerData>.Instance.CurrentLanguage), email);
            Singleton<HintManager>.Instance.ShowHint(content);
        }        
    }

    void BtnEvnt_btn_phone()
    {
        InlandSdkTools.instance.CallPhone("000-00000000");
    }

    void BtnEvnt_btn_close()
    {
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
    }

    
    protected override void OnInitialize(Transform uiRoot)
    {
        base.OnInitialize(uiRoot);
        BindingBtnEvent();
        // The row's visibility is read from ShowState once at initialization, not on each show.
        Gobj_item_qq.SetActive(InlandSdkTools.instance.ShowState("qqgroup"));
    }

    protected override void DoShowAnimation()
    {
        base.DoShowAnimation();
        // Resetting to zero makes every show start from nothing, even if a previous tween left a
        // partial scale.
        Gobj_Root.transform.localScale = Vector3.zero;
        Gobj_Root.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);
    }

    protected override void DoCloseAnimation(Action callback)
    {
        // The base close, with the caller's callback, is deferred to OnComplete so the shrink
        // finishes before the panel is closed.
        Gobj_Root.transform.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(delegate ()
        {
            base.DoCloseAnimation(callback);
        });
    }
    
}
