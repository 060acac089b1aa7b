/*
 * Settings panel that wires its buttons once at initialisation and mirrors the music mute state
 * when shown and after each toggle. Every handler first resets the inactivity timer. The home
 * button closes this panel by NAME and opens the menu panel, while the rules, rating and no-ad
 * buttons only log.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingUI : SettingUIBase
{
    public const string NAME = "SettingUI";

    private void BindingBtnEvent()
    {
        Btn_btn_click_sound.onClick.AddListener(BtnEvnt_btn_click_sound);
        Btn_btn_click_rules.onClick.AddListener(BtnEvnt_btn_click_rules);
        Btn_btn_click.onClick.AddListener(BtnEvnt_btn_click);
        Btn_btn_click_noad.onClick.AddListener(BtnEvnt_btn_click_noad);
        Btn_GoHomeBtn.onClick.AddListener(BtnEvnt_GoHomeBtn);
    }

    //sound设置按钮
    private void BtnEvnt_btn_click_sound()
    {
        GamePlayData.Instance.ResetNoActionTime();
        // Flips the mute flag, then UpdateSoundState redraws the icons from the new value.
        SoundManager.Instance.SetMusicMute(!SoundManager.Instance.IsMute());
        UpdateSoundState();
    }

    //规则按钮
    private void BtnEvnt_btn_click_rules()
    {
        GamePlayData.Instance.ResetNoActionTime();
        Debug.LogError("BtnEvnt_btn_click_rules");
    }

    //评价按钮
    private void BtnEvnt_btn_click()
    {
        GamePlayData.Instance.ResetNoActionTime();
        Debug.LogError("BtnEvnt_btn_click");
    }

    private void BtnEvnt_btn_click_noad()
    {
        GamePlayData.Instance.ResetNoActionTime();
        Debug.LogError("BtnEvnt_btn_click_noad");
    }

    private void BtnEvnt_GoHomeBtn()
    {
        GamePlayData.Instance.ResetNoActionTime();
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
        Singleton<UIManager>.Instance.ShowGameUI("MenuUI");
        GamePlayData.Instance.RecordBackToHome();
    }
    
    protected override void OnInitialize(Transform uiRoot)
    {
        base.OnInitialize(uiRoot);
        // Must follow base.OnInitialize, which looks up the buttons; binding earlier would hit
        // null fields.
        BindingBtnEvent();
    }

    protected override void OnShow(params object[] paras)
    {
        base.OnShow(paras);
        // Refreshes on every show so the icons match the current mute state when the panel opens.
        UpdateSoundState();
    }

    private void UpdateSoundState()
    {
        bool isMute = SoundManager.Instance.IsMute();
        obj_sound_off.SetActive(isMute);
        obj_sound_on.SetActive(!isMute);
    }
}
