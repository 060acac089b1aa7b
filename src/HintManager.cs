/*
 * Entry point for hints and message boxes. Each call asks UIManager to show the target panel if it
 * is not already showing, then broadcasts the payload through MessageCenter for that panel to
 * handle. MessageInfo carries string-table ids for the title, body and captions plus the two
 * callbacks; the parameter overload packs its arguments into one.
 */
using UnityEngine;

public class MessageInfo
{
    public uint Title;
    public uint Info;
    public uint SureTxt;
    public uint CancelTxt;
    public System.Action SureAction = null;
    public System.Action CancelAction = null;

    /// <summary>
    /// YesAndNo is the layout used when a caller leaves Type unset.
    /// </summary>
    public MessageBoxType Type = MessageBoxType.YesAndNo;
}

public class HintManager : Singleton<HintManager> {
    
    public void Initialize()
    {
    }

    public void ShowHint(string info)
    {
        // ShowGameUI runs only when the panel is not already up; the notification is sent either
        // way.
        if(!Singleton<UIManager>.Instance.IsTheUIShowing("HintUI"))
        {
            Singleton<UIManager>.Instance.ShowGameUI("HintUI");
        }
        Singleton<MessageCenter>.Instance.SendNotification((uint)MsgIDDefineEnum.HINT_ITEM_SHOW, info);
    }

    public void ShowMessageBox(MessageInfo info)
    {
        if (!Singleton<UIManager>.Instance.IsTheUIShowing("HintMessageBoxUI"))
        {
            Singleton<UIManager>.Instance.ShowGameUI("HintMessageBoxUI");
        }
        Singleton<MessageCenter>.Instance.SendNotification((uint)MsgIDDefineEnum.HINT_MESSAGEBOX_SHOW, info);
    }

    public void ShowMessageBox(MessageBoxType type,uint title,uint info,System.Action sureAction = null, System.Action cancelAction = null, uint sureTxt = 0, uint cancelTxt = 0)
    {
        var msg = new MessageInfo
        {
            Type = type,
            Title = title,
            Info = info,
            SureAction = sureAction,
            CancelAction = cancelAction,
            SureTxt = sureTxt,
            CancelTxt = cancelTxt,
        };
        ShowMessageBox(msg);
    }
}
