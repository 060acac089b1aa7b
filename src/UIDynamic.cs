using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Recycled vertical list on a ScrollView's Content: rows of items, as many columns as the Content's
/// width holds, and a pool of item copies for the rows the viewport shows plus one. The Content's
/// first child is the template: it is kept inactive and only copied. The list follows the vertical
/// Scrollbar (BottomToTop: value 1 is the top of the list, 0 the end).
/// </summary>
public class UIDynamic : MonoBehaviour
{
    /// <summary>
    /// Binds an item to an index (0-based).
    /// </summary>
    public Action<GameObject, int> UpdateItem;

    /// <summary>
    /// Called when an item leaves the window, before it is bound to another index.
    /// </summary>
    public Action<GameObject, int> CollectItem;

    /// <summary>
    /// Found as the ScrollView's ScrollbarVertical when not set in the view.
    /// </summary>
    public Scrollbar ScrollbarVertical;

    private RectTransform _content;
    private GameObject _template;
    private Vector2 _itemSize;
    private float _viewHeight;
    private float _left;
    private int _columns = 1;
    private int _poolRows;
    private int _count;
    // How far the list is scrolled down from its top.
    private float _offset;
    private bool _settingBar;

    private Dictionary<int, GameObject> _shownItems = new Dictionary<int, GameObject>();
    private Stack<GameObject> _freeItems = new Stack<GameObject>();

    private float MaxOffset
    {
        get { return Mathf.Max(0f, RowCount * _itemSize.y - _viewHeight); }
    }

    private int RowCount
    {
        get { return (_count + _columns - 1) / _columns; }
    }

    public void Init(int count)
    {
        Setup();
        CollectAll();
        _count = Mathf.Max(0, count);
        _content.sizeDelta = new Vector2(_content.sizeDelta.x, RowCount * _itemSize.y);
        _offset = 0f;
        SetScrollbar();
        Refresh(false);
    }

    /// <summary>
    /// Scrolls so that the row of the index-th item counted from 1 (LevelsUI passes a level
    /// number) is at the top, or to the end when the rest is shorter than the viewport.
    /// </summary>
    public void JumpToIndex(int index)
    {
        Setup();
        _offset = Mathf.Clamp(Mathf.Max(0, index - 1) / _columns * _itemSize.y, 0f, MaxOffset);
        SetScrollbar();
        Refresh(false);
    }

    /// <summary>
    /// Binds the items in view again.
    /// </summary>
    public void UpdateItemInfo()
    {
        Setup();
        Refresh(true);
    }

    private void Setup()
    {
        if (_content != null)
            return;

        _content = (RectTransform)transform;
        _template = _content.GetChild(0).gameObject;
        _template.SetActive(false);
        RectTransform templateRect = (RectTransform)_template.transform;
        _itemSize = templateRect.rect.size;
        if (_itemSize.x <= 0f || _itemSize.y <= 0f)
            _itemSize = templateRect.sizeDelta;
        _itemSize = new Vector2(Mathf.Max(1f, _itemSize.x), Mathf.Max(1f, _itemSize.y));

        // The Content hangs from the top of the viewport; its height is set from the row count.
        _content.anchorMin = new Vector2(_content.anchorMin.x, 1f);
        _content.anchorMax = new Vector2(_content.anchorMax.x, 1f);
        _content.pivot = new Vector2(_content.pivot.x, 1f);

        float width = _content.rect.width;
        _columns = Mathf.Max(1, Mathf.FloorToInt(width / _itemSize.x));
        _left = Mathf.Max(0f, (width - _columns * _itemSize.x) / 2f);
        RectTransform viewport = _content.parent as RectTransform;
        _viewHeight = viewport != null ? Mathf.Max(0f, viewport.rect.height) : _itemSize.y;
        _poolRows = Mathf.CeilToInt(_viewHeight / _itemSize.y) + 1;

        for (Transform parent = _content.parent; ScrollbarVertical == null && parent != null; parent = parent.parent)
        {
            Transform bar = parent.Find("ScrollbarVertical");
            if (bar != null)
                ScrollbarVertical = bar.GetComponent<Scrollbar>();
        }
        if (ScrollbarVertical != null)
            ScrollbarVertical.onValueChanged.AddListener(OnScrollbarChanged);
    }

    private void OnScrollbarChanged(float value)
    {
        if (_settingBar)
            return;

        _offset = (1f - Mathf.Clamp01(value)) * MaxOffset;
        Refresh(false);
    }

    private void SetScrollbar()
    {
        if (ScrollbarVertical == null)
            return;

        float max = MaxOffset;
        _settingBar = true;
        ScrollbarVertical.value = max > 0f ? 1f - _offset / max : 1f;
        _settingBar = false;
    }

    private void CollectAll()
    {
        foreach (KeyValuePair<int, GameObject> pair in new List<KeyValuePair<int, GameObject>>(_shownItems))
            Collect(pair.Key);
    }

    private void Collect(int index)
    {
        GameObject item = _shownItems[index];
        _shownItems.Remove(index);
        if (CollectItem != null)
            CollectItem(item, index);
        _freeItems.Push(item);
    }

    /// <summary>
    /// Moves the Content to the offset, collects the items that left the window and binds the
    /// indices that entered it (all of them when rebind is set).
    /// </summary>
    private void Refresh(bool rebind)
    {
        _content.anchoredPosition = new Vector2(_content.anchoredPosition.x, _offset);

        int first = Mathf.FloorToInt(_offset / _itemSize.y) * _columns;
        int end = Mathf.Min(_count, first + _poolRows * _columns);

        List<int> leaving = new List<int>();
        foreach (int index in _shownItems.Keys)
        {
            if (index < first || index >= end)
                leaving.Add(index);
        }
        leaving.Sort();
        foreach (int index in leaving)
            Collect(index);

        for (int index = first; index < end; index++)
        {
            GameObject item;
            if (_shownItems.TryGetValue(index, out item))
            {
                if (!rebind)
                    continue;
            }
            else
            {
                item = _freeItems.Count > 0 ? _freeItems.Pop() : CommonFunction.InstantiateGameObject(_template, _content);
                _shownItems.Add(index, item);
                item.SetActive(true);
            }

            Place(item, index);
            // Named by index, so a host session can pick one item by path.
            item.name = "Item" + index;
            if (UpdateItem != null)
                UpdateItem(item, index);
        }

        foreach (GameObject item in _freeItems)
            item.SetActive(false);
    }

    /// <summary>
    /// Puts the item's top-left corner at its cell, row by row from the Content's top-left.
    /// </summary>
    private void Place(GameObject item, int index)
    {
        RectTransform rect = (RectTransform)item.transform;
        rect.anchorMin = new Vector2(0f, 1f);
        rect.anchorMax = new Vector2(0f, 1f);
        rect.pivot = new Vector2(0f, 1f);
        rect.anchoredPosition = new Vector2(_left + index % _columns * _itemSize.x, -(index / _columns) * _itemSize.y);
    }
}
