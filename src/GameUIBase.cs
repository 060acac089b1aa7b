/*
 * Base for the in-level HUD: it finds the five buttons, the title, the input mask and the guide
 * object by fixed paths under FadeObj, and it puts the panel on the middle canvas. GameUI binds
 * its handlers and reads button children only after base.OnInitialize has filled these fields.
 */
using UnityEngine;
using UnityEngine.UI;

/******************************************************************
** Gobal auto create by AI Framework tools. Don't modify it manual!
*******************************************************************/

public class GameUIBase : UIBase
{
	public Transform Tran_UIRoot;
	public UIButton Btn_HintBtn;
	public UIButton Btn_SkipBtn;
	public UIButton Btn_UndoBtn;
	public UIButton Btn_GoHomeBtn;
	public UIText Utxt_Title;
	public UIButton Btn_ReplayBtn;
	
	protected GameObject InputUIMask;
	
	protected GameObject guideGameObject;

	protected override void OnInitialize(Transform uiRoot)
	{
		base.OnInitialize(uiRoot);

		Tran_UIRoot = uiRoot;
		Btn_HintBtn = Tran_UIRoot.Find("FadeObj/BottomObj/HintBtn").GetComponent<UIButton>();
		Btn_SkipBtn = Tran_UIRoot.Find("FadeObj/BottomObj/SkipBtn").GetComponent<UIButton>();
		Btn_UndoBtn = Tran_UIRoot.Find("FadeObj/BottomObj/UndoBtn").GetComponent<UIButton>();
		Btn_GoHomeBtn = Tran_UIRoot.Find("FadeObj/GoHomeBtn").GetComponent<UIButton>();
		Utxt_Title = Tran_UIRoot.Find("FadeObj/Title").GetComponent<UIText>();
		Btn_ReplayBtn = Tran_UIRoot.Find("FadeObj/ReplayBtn").GetComponent<UIButton>();

		InputUIMask = Tran_UIRoot.Find("FadeObj/inputmask").gameObject;
		
		// The guide is toggled by GameUI on show, after a skip and on the first move.
		guideGameObject = Tran_UIRoot.Find("FadeObj/guide").gameObject;
	}

	public override EUICanvas GetUICanvas()
	{
		return EUICanvas.Middle;
	}
}
