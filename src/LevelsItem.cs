/*
 * One cell of the level list. InitItem turns a zero-based index into a one-based level number,
 * draws the tile as unlocked (with earned stars) or locked, and stores the click callback that
 * EnterGame invokes with that number. The cell for the current unlock level gets a looping scale
 * tween, and its pivot moves from top-left to centre with its position shifted to match, so it
 * grows around its middle. Other cells, and cells handed to OnItemCollected, get the top-left
 * pivot back and lose the tween.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LevelsItem : MonoBehaviour
{
    public UIButton EnterLevelBtn;
    public Image ItemIcon;
    public UIText LevelName;
    public GameObject Stars;
    public GameObject ImageLock;

    /// <summary>
    /// One-based level number: index 0 becomes level 1.
    /// </summary>
    private int _levelID;
    /// <summary>
    /// Set after SetItemInfo in InitItem; EnterGame skips the call while it is null.
    /// </summary>
    public Action<int> OnClick;

    /// <summary>
    /// The current-level pulse tween, kept so a reused cell can kill it when it shows a different
    /// level.
    /// </summary>
    private Tweener animCache = null;
    private void Awake()
    {
        EnterLevelBtn.onClick.AddListener(EnterGame);
    }

    void Update()
    {

    }

    public void InitItem(int levelID, Action<int> callback)
    {
        _levelID = levelID+1;
        SetItemInfo();
        OnClick = callback;
    }

    public void SetItemInfo()
    {
        transform.localScale = Vector3.one;
        if (_levelID <= MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel)
        {
            // Every 20th level uses different tile art: level 40 loads leveltile-3 when unlocked
            // and leveltile-4 when locked.
            if (_levelID % 20 == 0)
            {
                EnterLevelBtn.image.sprite = MonoSingleton<ResourceManager>.Instance.LoadSprite("leveltile-3");
            }
            else
            {
                EnterLevelBtn.image.sprite = MonoSingleton<ResourceManager>.Instance.LoadSprite("leveltile");
            }
            EnterLevelBtn.image.SetNativeSize();
            
            ImageLock.SetActive(false);
            Stars.SetActive(true);
            // Null data for an unlocked level leaves every star hidden.
            PlayerData.LevelData data = MonoSingleton<PlayerData>.Instance.GetLevelData(_levelID);
            if (data != null)
            {
                try
                {
                    for (int i = 0; i < Stars.transform.childCount; i++)
                    {
                        // Child i is lit when i is below the saved count: 2 stars light children 0
                        // and 1 and hide child 2.
                        if (i < data.stars)
                        {
                            Stars.transform.GetChild(i).gameObject.SetActive(true);
                        }
                        else
                        {
                            Stars.transform.GetChild(i).gameObject.SetActive(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(" fatal error! " + e);
                }
            }
            else
            {
                for (int i = 0; i < Stars.transform.childCount; i++)
                {
                    Stars.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (_levelID % 20 != 0)
            {
                EnterLevelBtn.image.sprite = MonoSingleton<ResourceManager>.Instance.LoadSprite("leveltile-2");
            }
            else
            {
                EnterLevelBtn.image.sprite = MonoSingleton<ResourceManager>.Instance.LoadSprite("leveltile-4");
            }
            EnterLevelBtn.image.SetNativeSize();
            ImageLock.SetActive(true);
            Stars.SetActive(false);
        }

        if (_levelID == MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel)
        {
            if (animCache == null)
            {
                // Created once and reused while the cell stays the current level; duration and
                // ease curve come from GameData, and loop count -1 repeats it without end.
                animCache = transform.DOScale(Vector3.one * 1.1f, MonoSingleton<GameData>.Instance.CurrentLevelButtonRotDuration);
                animCache.SetEase(MonoSingleton<GameData>.Instance.CurrentLevelButtonRotCurve);
                animCache.SetLoops(-1);
            }
            
            // 修改 pivot
            GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector3 localPosition = rectTransform.localPosition;
            // For a w by h rect, the pivot moves from top-left (0,1) to centre, so the position
            // moves by +w/2 and -h/2 to keep the tile in place; a 100x100 tile at (0,0) goes to
            // (50,-50).
            rectTransform.localPosition = new Vector3(localPosition.x + rectTransform.sizeDelta.x / 2, localPosition.y - rectTransform.sizeDelta.y / 2, localPosition.z);
            
        }
        else
        {
            if (animCache != null)
            {
                // Kill(false) stops the tween without jumping to its end value; localScale was
                // already reset to 1 at the top of SetItemInfo.
                animCache.Kill(false);
                animCache = null;
            }
            GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
        }
        LevelName.text = _levelID.ToString();
    }

    public void EnterGame()
    {
        OnClick?.Invoke(_levelID);
    }

    public void OnItemCollected(int index)
    {
        // Only a tween that is still playing is killed; the scale stays where the tween left it
        // until SetItemInfo next runs.
        if (animCache != null && animCache.IsPlaying())
        {
            animCache.Kill(false);
            animCache = null;
        }

        GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
    }
}
