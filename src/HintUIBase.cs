/*
 * Locates the hint container and the HintItem template under BG/Content of the given root, and
 * puts the hint screen on the Top canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintUIBase : UIBase
{
	public Transform Tran_UIRoot;

	public GameObject Gobj_Content;

	public GameObject Gobj_HintItem;

	public Image Img_BG;

	public Text Txt_info;

	protected override void OnInitialize(Transform uiRoot)
	{
		base.OnInitialize(uiRoot);
		this.Tran_UIRoot = uiRoot;
		this.Gobj_Content = this.Tran_UIRoot.Find("BG/Content").gameObject;
		this.Gobj_HintItem = this.Tran_UIRoot.Find("BG/Content/HintItem").gameObject;
	}

	public override EUICanvas GetUICanvas()
	{
		return EUICanvas.Top;
	}
}
