/*
 * Main menu screen whose buttons enter the game state, open the level list, toggle music mute,
 * start a no-ads purchase and open the rating screen. OnInitialize binds the handlers after the
 * base class has found the buttons. It then sets the sound sprite and uses SDK flags to decide
 * which optional buttons are visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuUI : MenuUIBase
{
	public const string NAME = "MenuUI";

	private void BindingBtnEvent()
	{
		Btn_EnterGameBtn.onClick.AddListener(BtnEvnt_EnterGameBtn);
		Btn_SelectLevelBtn.onClick.AddListener(BtnEvnt_SelectLevelBtn);
		Btn_Settings.onClick.AddListener(BtnEvnt_Settings);
		Btn_NoAdsBtn.onClick.AddListener(BtnEvnt_NoAdsBtn);
        Btn_RateUsBtn.onClick.AddListener(BtnEvnt_RateUsBtn);
        Btn_IAPBtn.onClick.AddListener(BtnEvnt_IAPBtn);
    }

	private void BtnEvnt_EnterGameBtn()
	{
        MonoSingleton<Main>.Instance.ChangeState(Assets.Script.Common.StateMachine.GameState.StateName);
    }

    private void BtnEvnt_SelectLevelBtn()
    {
        Singleton<UIManager>.Instance.ShowGameUI("LevelsUI");
        Singleton<UIManager>.Instance.CloseGameUI("MenuUI");
        MonoSingleton<GamePlayData>.Instance.ResetNoActionTime();
        InlandSdkTools.instance.CustomEvent(CustomEventType.go_select_level.ToString());
    }

    /// <summary>
    /// Flips the music mute state, then UpdateSoundBtnState swaps the button sprite to match.
    /// </summary>
    private void BtnEvnt_Settings()
    {
        SoundManager.Instance.SetMusicMute(!SoundManager.Instance.IsMute());
        UpdateSoundBtnState();
    }

    private void BtnEvnt_NoAdsBtn()
    {
        MonoSingleton<GamePlayData>.Instance.ResetNoActionTime();
        // The purchase of product "1" starts only when no-ads is not already active.
        if (!GameADManager.instance.NoAds())
        {
            PurchaserManager.instance.BuyProductID("1", (Product pro) =>
            {

            });
        }
    }

    private void BtnEvnt_RateUsBtn()
    {
        MonoSingleton<GamePlayData>.Instance.ResetNoActionTime();
        Singleton<UIManager>.Instance.ShowGameUI("EvaluationUI");
        InlandSdkTools.instance.CustomEvent(CustomEventType.go_rate_us.ToString());
    }

    private void BtnEvnt_IAPBtn()
    {
        MonoSingleton<GamePlayData>.Instance.ResetNoActionTime();
    }

    protected override void OnInitialize(Transform uiRoot)
	{
		// The base call must run first, because it fills the button fields that the bindings below
		// use.
		base.OnInitialize(uiRoot);
		this.BindingBtnEvent();
        this.UpdateSoundBtnState();
        if (InlandSdkTools.instance.ShowMarket())
        {
            Btn_RateUsBtn.gameObject.SetActive(true);
        }
        else
        {
            Btn_RateUsBtn.gameObject.SetActive(false);
        }
        // The no-ads button shows only when the pay_estimate state is on and no-ads is not yet
        // active; every other case hides it.
        if (!PayState())
        {
            Btn_NoAdsBtn.gameObject.SetActive(false);
        }
        else if (!GameADManager.instance.NoAds())
        {
            Btn_NoAdsBtn.gameObject.SetActive(true);
        }
        else
        {
            Btn_NoAdsBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Also called during initialization, so the sprite matches the current mute state before any
    /// click.
    /// </summary>
    public void UpdateSoundBtnState()
    {
        bool isMute = SoundManager.Instance.IsMute();
        if (isMute)
        {
            Btn_Settings.image.sprite = ResourceManager.Instance.LoadSprite("Sound_off");
        }
        else
        {
            Btn_Settings.image.sprite = ResourceManager.Instance.LoadSprite("Sound_on");
        }
    }

    private bool PayState()
    {
        bool show = InlandSdkTools.instance.ShowState("pay_estimate");
        if (!show)
        {
            return false;
        }
        return true;
    }
}
