/*
 * Finds the background, the two test buttons and the title text as direct children of the given
 * root for TestUI, and puts the screen on the Bottom canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestUIBase : UIBase
{
	public Transform Tran_UIRoot;

	public Image Img_BG;

	public UIButton Btn_Click1;

	public UIButton Btn_Click2;

	public Text Txt_Title;

	protected override void OnInitialize(Transform uiRoot)
	{
		base.OnInitialize(uiRoot);
		this.Tran_UIRoot = uiRoot;
        this.Img_BG = this.Tran_UIRoot.Find("BG").GetComponent<Image>();
		this.Btn_Click1 = this.Tran_UIRoot.Find("Click1").GetComponent<UIButton>();
		this.Btn_Click2 = this.Tran_UIRoot.Find("Click2").GetComponent<UIButton>();
        this.Txt_Title = this.Tran_UIRoot.Find("Title").GetComponent<Text>();
	}

	public override EUICanvas GetUICanvas()
	{
		return EUICanvas.Bottom;
	}
}
