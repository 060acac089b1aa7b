/*
 * Sample screen for the UI framework. Its two buttons broadcast a title-change message that this
 * screen handles, and each lifecycle hook logs its call. The show and close animations slide the
 * first button with DOTween.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestUI : TestUIBase
{
	public const string NAME = "TestUI";

	/// <summary>
	/// Both buttons broadcast this id, so every screen registered for it receives it, including this
	/// one, which writes content[0] into the title.
	/// </summary>
	public const uint Msg_ChangTitle = MessageID.UI_TEST_CHANGE_NAME;

	public override List<uint> NotificationRegister()
	{
		List<uint> list = new List<uint>();
		list.Add(Msg_ChangTitle);
		return list;
	}

	public override void NotificationHandle(uint msgID, params object[] content)
	{
		if (msgID == Msg_ChangTitle)
		{
			// content[0] must not be null; the buttons send "click1" or "click2".
			Txt_Title.text = content[0].ToString();
		}
	}

	private void BindingBtnEvent()
	{
		Btn_Click1.onClick.AddListener(BtnEvnt_Click1);
		Btn_Click2.onClick.AddListener(BtnEvnt_Click2);
	}

	private void BtnEvnt_Click1()
	{
		Debug.Log("BtnEvnt_Click1");
		Singleton<MessageCenter>.Instance.SendNotification(Msg_ChangTitle, "click1");
	}

	private void BtnEvnt_Click2()
	{
		Debug.Log("BtnEvnt_Click2");
		Singleton<MessageCenter>.Instance.SendNotification(Msg_ChangTitle, "click2");
	}

	protected override void OnInitialize(Transform uiRoot)
	{
		base.OnInitialize(uiRoot);
		this.BindingBtnEvent();
		Debug.Log("TestUI OnInitialize");
	}

	protected override void OnShow(params object[] paras)
	{
		base.OnShow(paras);
		// Expects at least two show parameters; with fewer, the index throws.
		Debug.Log("TestUI OnShow " + paras[0].ToString() + " " + paras[1].ToString());
	}

	protected override void OnClose()
	{
		base.OnClose();
		Debug.Log("TestUI OnClose");
	}

	protected override void OnDestory()
	{
		base.OnDestory();
		Debug.Log("TestUI OnDestory");
	}

	protected override void DoShowAnimation()
	{
		base.DoShowAnimation();
		// Runs after the base show animation and moves Click1 to local y -95 over one second.
		Btn_Click1.transform.DOLocalMoveY(-95f, 1f);
		Debug.Log("TestUI DoShowAnimation");
	}

	/// <summary>
	/// Does not call the base version. The close callback runs only when the one-second move to y
	/// 102 completes, so closing waits for the tween.
	/// </summary>
	protected override void DoCloseAnimation(Action callback)
	{
		Debug.Log("TestUI DoCloseAnimation");
		Btn_Click1.transform.DOLocalMoveY(102f, 1f).OnComplete(delegate
		{
			if (callback != null)
			{
				Debug.Log("TestUI DoCloseAnimation Callback");
				callback();
			}
		});
	}
}
