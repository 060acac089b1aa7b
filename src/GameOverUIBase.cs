/*
 * Base for the end-of-level panel: it finds the background button, the box and the OK button under
 * the given root by fixed child paths, and it puts the panel on the top canvas.
 */
using UnityEngine;
using UnityEngine.UI;

/******************************************************************
** Gobal auto create by AI Framework tools. Don't modify it manual!
*******************************************************************/

public class GameOverUIBase : UIBase
{
	public Transform Tran_UIRoot;
	public UIButton Btn_bg;
	public GameObject Gobj_boxbg;
	public Text Txt_Title;
	public Text Txt_Content;
	public UIButton Btn_OK;
	public Text Txt_OK_CancelTxt;
	public GameObject Gobj_Icon;

	protected override void OnInitialize(Transform uiRoot)
	{
		base.OnInitialize(uiRoot);

		Tran_UIRoot = uiRoot;
		Btn_bg = Tran_UIRoot.Find("bg").GetComponent<UIButton>();
		Gobj_boxbg = Tran_UIRoot.Find("boxbg").gameObject;
		// Paths are relative to uiRoot; if a child is missing, Find returns null and the chained
		// call throws.
		Btn_OK = Tran_UIRoot.Find("boxbg/OK").GetComponent<UIButton>();
	}

	public override EUICanvas GetUICanvas()
	{
		return EUICanvas.Top;
	}
}
