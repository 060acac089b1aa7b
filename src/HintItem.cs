/*
 * One toast hint entry. SetInfo fills the main text, an optional icon and a second text, makes
 * them all transparent, shifts the main text left by half their width, records the start time and
 * fades in. After two seconds FixedUpdate calls EndAnimation, which fades out while sliding up 200
 * units, then deactivates the item and hands it to the callback. isUsed prevents ending twice, and
 * isEnd tells callers the item has finished.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HintItem : MonoBehaviour
{
    public Image Img_BG;
    public Text Txt_info;
    public Image Img_ItemIcon;
    public Text Txt_info2;

    const float MAX_DISPLAY_TIME = 2f;
    const float inAniTime = 0.1f;
    const float outAniTime = 0.3f;

    bool isUsed = false;
    float currentTime = 0f;

    public bool isEnd = false;

    System.Action<HintItem> hideCallBack = null;

    public void SetInfo(string info,string iconName = "",string Info2 = "",System.Action<HintItem> callback = null)
    {
        float width = 0;
        this.Txt_info.text = info;
        // Alpha 0 makes the fade in StartAnimation begin from invisible.
        this.Txt_info.color = new Color(Txt_info.color.r, Txt_info.color.g, Txt_info.color.b, 0);
        if (!string.IsNullOrEmpty(iconName))
        {
            this.Img_ItemIcon.gameObject.SetActive(true);
            this.Img_ItemIcon.sprite = MonoSingleton<ResourceManager>.Instance.LoadSprite(iconName);
            this.Img_ItemIcon.color = new Color(1f, 1f, 1f, 0);
            // Native size is applied before sizeDelta is read, so the width uses the sprite's own
            // size.
            this.Img_ItemIcon.SetNativeSize();
            RectTransform ImgIconRt = this.Img_ItemIcon.transform as RectTransform;
            width += ImgIconRt.sizeDelta.x;
            if (!string.IsNullOrEmpty(Info2))
            {
                this.Txt_info2.text = Info2;
                this.Txt_info2.color = new Color(Txt_info2.color.r, Txt_info2.color.g, Txt_info2.color.b, 0);
                RectTransform Txt2Rt = this.Txt_info2.transform as RectTransform;
                // Uses the text's current rect width, not the measured size of the new string.
                width += Txt2Rt.sizeDelta.x;
            }
            else
            {
                this.Txt_info2.text = string.Empty;
            }
        }
        else
        {
            this.Img_ItemIcon.gameObject.SetActive(false);
            this.Txt_info2.text = string.Empty;
        }

        // For example, icon 40 plus second text 60 gives width 100 and puts the main text at x
        // -50; with no icon it stays at 0.
        Txt_info.transform.localPosition = new Vector3(-width / 2.0f, 0, 0);

        this.Img_BG.color = new Color(1, 1, 1, 0);
        this.hideCallBack = callback;
        this.currentTime = Time.time;
        this.isUsed = true;
        this.isEnd = false;

        StartAnimation();
    }

    public void StartAnimation()
    {
        Img_BG.DOFade(1, inAniTime);
        Txt_info.DOFade(1, inAniTime);
        // This class never toggles Txt_info2's GameObject, so it fades whenever it is active, even
        // with empty text.
        if(Txt_info2.gameObject.activeSelf)
        {
            Txt_info2.DOFade(1, inAniTime);
        }
        if(Img_ItemIcon.gameObject.activeSelf)
        {
            Img_ItemIcon.DOFade(1, inAniTime);
        }
    }

    public void EndAnimation(System.Action<HintItem> callbcak)
    {
        // Clearing isUsed first stops FixedUpdate from calling this again on every step during the
        // 0.3 s fade.
        this.isUsed = false;
        this.isEnd = true;
        Img_BG.DOFade(0, outAniTime);
        Txt_info.DOFade(0, outAniTime);
        if (Txt_info2.gameObject.activeSelf)
        {
            Txt_info2.DOFade(0, outAniTime);
        }
        if (Img_ItemIcon.gameObject.activeSelf)
        {
            Img_ItemIcon.DOFade(0, outAniTime);
        }
        // The rise is relative to the current position, so each end moves the item 200 units
        // higher than where it stood.
        this.transform.DOLocalMoveY(this.transform.localPosition.y+200,outAniTime).SetEase(Ease.Linear).OnComplete(delegate () {
            this.gameObject.SetActive(false);
            if (callbcak != null)
                callbcak(this);
        });
    }

    private void FixedUpdate()
    {
        // Time.time is in seconds since SetInfo, so an item shows for 2 s plus the 0.3 s fade-out.
        if(isUsed && Time.time - currentTime >= MAX_DISPLAY_TIME)
        {
            EndAnimation(hideCallBack);
        }
    }
}
