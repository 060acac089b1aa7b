/*
 * Rating prompt panel. The background and next-tip buttons only close it. The agree button calls
 * RecordPlayerEvaluate and GotoMarket, then closes the panel under NAME. Showing scales the root
 * in from zero, and closing shrinks it with the base close deferred until the tween completes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public partial class EvaluationUI : EvaluationUIBase
{
    public const string NAME = "EvaluationUI";
    Transform trans_GoldIcon;
    
    //-------------------------------------------------------------------
    //按钮事件绑定
    private void BindingBtnEvent()
    {
        Btn_btn_BGClose.onClick.AddListener(BtnEvnt_BGClose);
        Btn_btn_nexttip.onClick.AddListener(BtnEvnt_NextTip);
        Btn_btn_agree.onClick.AddListener(BtnEvnt_Rate);
    }

    //背景按钮
    void BtnEvnt_BGClose()
    {
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
    }

    void BtnEvnt_NextTip()
    {
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
    }

    void BtnEvnt_Rate()
    {
        // Recording, opening the store and closing happen in this order on one click.
        MonoSingleton<PlayerData>.Instance.RecordPlayerEvaluate();
        InlandSdkTools.instance.GotoMarket();
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
    }
    
    /// <summary>
    /// Empty override: any notification routed to this panel is ignored.
    /// </summary>
    public override void NotificationHandle(uint msgID, params object[] content)
    {
    }


    protected override void DoShowAnimation()
    {
        base.DoShowAnimation();
        Gobj_Root.transform.localScale = Vector3.zero;
        Gobj_Root.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);
    }

    protected override void DoCloseAnimation(Action callback)
    {
        Gobj_Root.transform.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(delegate ()
        {
            base.DoCloseAnimation(callback);
        });
    }

    protected override void OnInitialize(Transform uiRoot)
    {
        base.OnInitialize(uiRoot);
        BindingBtnEvent();
        // The path is relative to Tran_UIRoot, and Find returns null when the hierarchy no longer
        // matches it.
        trans_GoldIcon = Tran_UIRoot.Find("Root/Info_TipGold/Img_Gold");
    }

    protected override void OnShow(params object[] paras)
    {
        base.OnShow(paras);
    }
    
    protected override void OnClose()
    {
        base.OnClose();
    }
}
