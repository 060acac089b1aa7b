/*
 * Shows one pop-up hint at a time in response to the HINT_ITEM_SHOW message. NotificationHandle
 * passes the string to ShowHint. ShowHint parses it with HintData, retires the current item
 * through EndAnimation, fills a pooled or newly cloned HintItem, and lays the list out with
 * SortPosition. RecoveryItem returns finished items to a queue for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HintData
{
	public string info = string.Empty;
	public string info2 = string.Empty;

    public string iconName = string.Empty;

    public HintData(string str)
	{
		this.ParserInfo(str);
	}

	/// <summary>
	/// Splits on the first and last '#'. "Gold#coin#x2" gives info "Gold", iconName "coin" and
	/// info2 "x2", while "A#b#" leaves info2 empty. With fewer than two '#' the whole string goes
	/// to info, and null or empty input leaves every field empty.
	/// </summary>
	public void ParserInfo(string str)
	{
		if (!string.IsNullOrEmpty(str))
		{
			int firstIndex = str.IndexOf('#');
			int lastIndex = str.LastIndexOf('#');
			if (firstIndex != -1 && lastIndex != -1 && firstIndex != lastIndex)
			{
				this.info = str.Substring(0, firstIndex);
				this.iconName = str.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
                if (lastIndex != str.Length - 1)
                {
                    this.info2 = str.Substring(lastIndex + 1, str.Length - lastIndex - 1);
                }
			}
			else
			{
				this.info = str;
			}
		}
	}
}

public class HintUI : HintUIBase
{
	private const int MAX_HINT_COUNT = 1;

	private const int MAX_HINTITEM_HEIGHT = 80;

	public const string NAME = "HintUI";

	private List<HintItem> _hintItems = new List<HintItem>();

	private Queue<HintItem> _recoveryItems = new Queue<HintItem>();

	public override List<uint> NotificationRegister()
	{
		List<uint> list = new List<uint>();
		list.Add((uint)MsgIDDefineEnum.HINT_ITEM_SHOW);
		return list;
	}

	public override void NotificationHandle(uint msgID, params object[] content)
	{
		if (msgID == (uint)MsgIDDefineEnum.HINT_ITEM_SHOW && content.Length == 1)
		{
			// A non-string argument becomes null here, which HintData turns into empty fields.
			string info = content[0] as string;
			this.ShowHint(info);
		}
	}

	public void ShowHint(string info)
	{
		HintData hintData = new HintData(info);
		// With a limit of 1, the shown item is taken out of the list before its end animation
		// starts, so the new hint is placed as the list's only entry.
		if (this._hintItems.Count >= MAX_HINT_COUNT)
		{
			HintItem hintItem = this._hintItems[this._hintItems.Count - 1];
			this._hintItems.Remove(hintItem);
			hintItem.EndAnimation(this.RecoveryItem);
		}
		if (this._recoveryItems.Count > 0)
		{
			HintItem recycledItem = this._recoveryItems.Dequeue();
			recycledItem.transform.localScale = Vector3.one;
			recycledItem.SetInfo(hintData.info, hintData.iconName, hintData.info2, this.RecoveryItem);
			RectTransform rectTransform = recycledItem.transform as RectTransform;
			rectTransform.SetAsLastSibling();
			recycledItem.gameObject.SetActive(true);
			if (this._hintItems.Count == 0)
			{
				this._hintItems.Add(recycledItem);
			}
			else
			{
				this._hintItems.Insert(0, recycledItem);
			}
		}
		else
		{
			HintItem newItem = CommonFunction.InstantiateObject<HintItem>(this.Gobj_HintItem, this.Gobj_Content.transform);
			newItem.transform.localScale = Vector3.one;
			newItem.SetInfo(hintData.info, hintData.iconName, hintData.info2, this.RecoveryItem);
			newItem.gameObject.SetActive(true);
			if (this._hintItems.Count == 0)
			{
				this._hintItems.Add(newItem);
			}
			else
			{
				this._hintItems.Insert(0, newItem);
			}
		}
		this.SortPosition();
	}

	/// <summary>
	/// Handed to both SetInfo and EndAnimation; the Contains check lets it run for an item that
	/// ShowHint has already removed from the list.
	/// </summary>
	public void RecoveryItem(HintItem item)
	{
		if (this._hintItems.Contains(item))
		{
			this._hintItems.Remove(item);
		}
		this._recoveryItems.Enqueue(item);
	}

	public void SortPosition()
	{
		// Walks from the oldest entry, moving slot down by one for each item not yet ended, then
		// places that item at slot * 70. One active item moves slot from 0 to -1, so it sits at y
		// = -70.
		int slot = this._hintItems.Count - 1;
		for (int i = this._hintItems.Count - 1; i >= 0; i--)
		{
			if (!this._hintItems[i].isEnd)
			{
				slot--;
			}
			this._hintItems[i].transform.localPosition = new Vector3(0f, slot * 70, 0f);
		}
	}
}
