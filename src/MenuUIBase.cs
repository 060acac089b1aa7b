/*
 * Finds the menu's six buttons at fixed child paths under FadeObj/MiddleObj and FadeObj/BottomObj
 * of the given root, for MenuUI to bind. It places the menu on the Bottom canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuUIBase : UIBase
{
	public Transform Tran_UIRoot;

    public UIButton Btn_EnterGameBtn;

    public UIButton Btn_SelectLevelBtn;

    public UIButton Btn_Settings;

    public UIButton Btn_NoAdsBtn;

    public UIButton Btn_RateUsBtn;

    public UIButton Btn_IAPBtn;

    protected override void OnInitialize(Transform uiRoot)
	{
		base.OnInitialize(uiRoot);
		this.Tran_UIRoot = uiRoot;
		// Transform.Find returns null for a missing path, so a renamed child makes the
		// GetComponent call throw here.
		this.Btn_EnterGameBtn = this.Tran_UIRoot.Find("FadeObj/MiddleObj/EnterGameBtn").GetComponent<UIButton>();
		this.Btn_SelectLevelBtn = this.Tran_UIRoot.Find("FadeObj/MiddleObj/SelectLevelBtn").GetComponent<UIButton>();
		this.Btn_Settings = this.Tran_UIRoot.Find("FadeObj/BottomObj/Settings").GetComponent<UIButton>();
        this.Btn_NoAdsBtn = this.Tran_UIRoot.Find("FadeObj/BottomObj/NoAdsBtn").GetComponent<UIButton>();
        this.Btn_RateUsBtn = this.Tran_UIRoot.Find("FadeObj/BottomObj/RateUsBtn").GetComponent<UIButton>();
        this.Btn_IAPBtn = this.Tran_UIRoot.Find("FadeObj/BottomObj/IAPBtn").GetComponent<UIButton>();
    }
    

	public override EUICanvas GetUICanvas()
	{
		return EUICanvas.Bottom;
	}
}
