/*
 * Dialog configured by a HINT_MESSAGEBOX_SHOW notification that carries a MessageInfo, the only
 * message listed in NotificationRegister. SetMessageBoxInfo chooses which buttons show from the
 * box type, fills every text from string ids in the current language and stores the callbacks.
 * Each bound button runs its callback, if set, and then closes the panel under NAME.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class HintMessageBoxUI : HintMessageBoxUIBase
{
    public const string NAME = "HintMessageBoxUI";


    public Action SureAction = null;
    public Action CancelAction = null;
    public Action YesAction = null;

    public override List<uint> NotificationRegister()
    {
        List<uint> msgs = new List<uint>();
        msgs.Add((uint)MsgIDDefineEnum.HINT_MESSAGEBOX_SHOW);

        return msgs;
    }

    public override void NotificationHandle(uint msgID, params object[] content)
    {
        switch((MsgIDDefineEnum)msgID)
        {
            case MsgIDDefineEnum.HINT_MESSAGEBOX_SHOW:
                // The first argument must be a MessageInfo; otherwise as yields null and
                // SetMessageBoxInfo fails on info.Type.
                MessageInfo info = content[0] as MessageInfo;
                SetMessageBoxInfo(info);
                break;
        }
    }

    //-------------------------------------------------------------------
    //按钮事件绑定
    private void BindingBtnEvent()
    {
        Btn_Sure.onClick.AddListener(BtnEvnt_Sure);
        Btn_Cancel.onClick.AddListener(BtnEvnt_Cancel);
        Btn_Yes.onClick.AddListener(BtnEvnt_Yes);
    }

    //背景按钮
    void BtnEvnt_BG()
    {
    }
    
    //确定按钮
    void BtnEvnt_Sure()
    {
        // The callback runs before the close, while the dialog is still open.
        if (SureAction != null)
            SureAction();
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
    }

    void BtnEvnt_Cancel()
    {
        if (CancelAction != null)
            CancelAction();
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
    }

    //确定按钮
    void BtnEvnt_Yes()
    {
        if (YesAction != null)
            YesAction();
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
    }

    public void SetMessageBoxInfo(MessageInfo info)
    {
        // None and YesAndNo give the same layout, Sure plus Cancel, while Yes shows only the Yes
        // button. Any other value keeps the visibility left by the previous show.
        switch(info.Type)
        {
            case MessageBoxType.None:
                this.Btn_Sure.gameObject.SetActive(true);
                this.Btn_Yes.gameObject.SetActive(false);
                this.Btn_Cancel.gameObject.SetActive(true);
                break;
            case MessageBoxType.Yes:
                this.Btn_Sure.gameObject.SetActive(false);
                this.Btn_Yes.gameObject.SetActive(true);
                this.Btn_Cancel.gameObject.SetActive(false);
                break;
            case MessageBoxType.YesAndNo:
                this.Btn_Sure.gameObject.SetActive(true);
                this.Btn_Yes.gameObject.SetActive(false);
                this.Btn_Cancel.gameObject.SetActive(true);
                break;
            default:
                break;
        }
        // The Yes and Sure captions both come from SureTxt.
        Txt_Yes_YesTxt.text = CommonFunction.GetConstString(info.SureTxt, MonoSingleton<PlayerData>.Instance.CurrentLanguage);
        Txt_Sure_SureTxt.text = CommonFunction.GetConstString(info.SureTxt, MonoSingleton<PlayerData>.Instance.CurrentLanguage);
        Txt_Cancel_CancelTxt.text = CommonFunction.GetConstString(info.CancelTxt, MonoSingleton<PlayerData>.Instance.CurrentLanguage);
        Txt_Info.text = CommonFunction.GetConstString(info.Info, MonoSingleton<PlayerData>.Instance.CurrentLanguage);
        Txt_Title.text = CommonFunction.GetConstString(info.Title, MonoSingleton<PlayerData>.Instance.CurrentLanguage);
        
        // Yes and Sure both receive SureAction. All three fields are overwritten on every show, so
        // a null in MessageInfo clears the previous callback.
        this.YesAction = info.SureAction;
        this.CancelAction = info.CancelAction;
        this.SureAction = info.SureAction;
    }

    protected override void OnInitialize(Transform uiRoot)
    {
        base.OnInitialize(uiRoot);
        BindingBtnEvent();
    }
}
