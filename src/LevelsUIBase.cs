/*
 * Base for the level-select screen: it finds the scroll content (as a GameObject and as its
 * UIDynamic), the vertical scrollbar, the home button, the title and the level and star texts by
 * fixed paths, and it puts the screen on the middle canvas.
 */
using UnityEngine;
using UnityEngine.UI;

/******************************************************************
** Gobal auto create by AI Framework tools. Don't modify it manual!
*******************************************************************/

public class LevelsUIBase : UIBase
{
	public Transform Tran_UIRoot;
	public GameObject Gobj_Content;
	public UIDynamic UIDynamic_Content;
	public Scrollbar Scrb_ScrollbarVertical;
	public UIButton Btn_GoHomeBtn;
	public UIText Utxt_Title;
	public Text Utxt_Level;
	public Text Utxt_Star;

	protected override void OnInitialize(Transform uiRoot)
	{
		base.OnInitialize(uiRoot);

		Tran_UIRoot = uiRoot;
		Gobj_Content = Tran_UIRoot.Find("FadeObj/MiddleObj/ScrollView/Viewport/Content").gameObject;
		// Same Content node as Gobj_Content; LevelsUI drives the list only through this UIDynamic.
		UIDynamic_Content = Tran_UIRoot.Find("FadeObj/MiddleObj/ScrollView/Viewport/Content").GetComponent<UIDynamic>();
		Scrb_ScrollbarVertical = Tran_UIRoot.Find("FadeObj/MiddleObj/ScrollView/ScrollbarVertical").GetComponent<Scrollbar>();
		Btn_GoHomeBtn = Tran_UIRoot.Find("FadeObj/GoHomeBtn").GetComponent<UIButton>();
		Utxt_Title = Tran_UIRoot.Find("FadeObj/Title").GetComponent<UIText>();
		// Receives the padded unlock counter, such as 007/050, on every show.
		Utxt_Level = Tran_UIRoot.Find("FadeObj/Panel/LevelText").GetComponent<Text>();
		Utxt_Star = Tran_UIRoot.Find("FadeObj/Panel/StarText").GetComponent<Text>();
	}

	public override EUICanvas GetUICanvas()
	{
		return EUICanvas.Middle;
	}
}
