/*
 * Drives the in-level HUD: the hint, skip, undo, home and replay buttons, the level title and the
 * first-level guide. When ads are enabled and a video is loaded, hint, skip, replay and undo (once
 * free undos run out) play a rewarded video instead of acting at once. The reward arrives later
 * through GameADManager.eventAwardVideoCallBack, which this panel subscribes to in OnShow and
 * drops in OnClose. Otherwise the action goes straight to MyGameManager. Every button does nothing
 * once the level is won, and each press first stops the replay pulse that a game-failed
 * notification starts.
 */
using System.Collections.Generic;
using Assets.Script.Common.StateMachine;
using DG.Tweening;
using DG.Tweening.Core.Enums;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : GameUIBase
{
    public const string NAME = "GameUI";

    private bool isTipShow = false;

    private Image img_HintBtn;
    private Image img_SkipBtn;
    private Image img_UndoBtn;
    /// <summary>
    /// Video badge, the first child of each action button, shown while that action is paid for with
    /// an ad.
    /// </summary>
    private GameObject img_HintVideo;
    private GameObject img_SkipVideo;
    private GameObject img_UndoVideo;

    /// <summary>
    /// Second child of the undo button; it holds the text that shows the remaining free undos while
    /// ads are on.
    /// </summary>
    private GameObject goUndoCount;
    private Text txtUndoCount;

    
    private void BindingBtnEvent()
    {
        Btn_HintBtn.onClick.AddListener(BtnEvnt_HintBtn);
        Btn_SkipBtn.onClick.AddListener(BtnEvnt_SkipBtn);
        Btn_UndoBtn.onClick.AddListener(BtnEvnt_UndoBtn);
        Btn_GoHomeBtn.onClick.AddListener(BtnEvnt_GoHomeBtn);
        Btn_ReplayBtn.onClick.AddListener(BtnEvnt_ReplayBtn);
    }

    private void BtnEvnt_HintBtn()
    {
        // Ignored once the level is won, so no hint, ad or analytics event fires after completion.
        if (MonoSingleton<MyGameManager>.Instance.GameState == GamePlayState.LevelSuccess)
        {
            return;
        }
        
        ResetReplayButton();
        // The ad path needs both flags; without a loaded tips video the hint is given for free.
        if (GameADManager.instance.IncludeAD && GameADManager.instance.IncentiveAd)
        {
            if (GameADManager.instance.HasAwardVideoAD(AwardAdType.tips.ToString()))
            {
                InlandSdkTools.instance.CustomEventMap(
                    CustomEventType.request_hint_ad.ToString(),
                    "level",
                    MonoSingleton<PlayerData>.Instance.CurrentEnterLv.ToString()
                );
                // The hint is not shown here; ShowTip runs when the reward callback reports tips.
                GameADManager.instance.PlayAwardVideo(AwardAdType.tips.ToString());
                MonoSingleton<GamePlayData>.Instance.ResetPassLevel();
                MonoSingleton<GamePlayData>.Instance.ResetBackToHomeTimes();
            }
            else
            {
                 MonoSingleton<MyGameManager>.Instance.ShowTip();
            }
        }
        else
        {
            MonoSingleton<MyGameManager>.Instance.ShowTip();
        }
    }

    private void BtnEvnt_SkipBtn()
    {
        if (MonoSingleton<MyGameManager>.Instance.GameState == GamePlayState.LevelSuccess)
        {
            return;
        }
        
        ResetReplayButton();
        if (GameADManager.instance.IncludeAD && GameADManager.instance.IncentiveAd)
        {
            if (GameADManager.instance.HasAwardVideoAD(AwardAdType.skip.ToString()))
            {
                InlandSdkTools.instance.CustomEventMap(
                    CustomEventType.request_skip_ad.ToString(),
                    "level",
                    MonoSingleton<PlayerData>.Instance.CurrentEnterLv.ToString()
                );
                
                // Unlike hint, the counters are reset before the video starts; the skip itself
                // happens in the reward callback.
                MonoSingleton<GamePlayData>.Instance.ResetPassLevel();
                MonoSingleton<GamePlayData>.Instance.ResetBackToHomeTimes();
                GameADManager.instance.PlayAwardVideo(AwardAdType.skip.ToString());
            }
            else
            {
                MonoSingleton<MyGameManager>.Instance.SkipCurrentLevel();
            }
        }
        else
        {
            MonoSingleton<MyGameManager>.Instance.SkipCurrentLevel();
        }
    }
    
    private void SkipImpl()
    {
        
    }

    private void BtnEvnt_UndoBtn()
    {
        if (MonoSingleton<MyGameManager>.Instance.GameState == GamePlayState.LevelSuccess)
        {
            return;
        }
        
        ResetReplayButton();
        // Free undos are spent first; only when none remain does the button fall back to a video,
        // or to a plain undo.
        if (MonoSingleton<GamePlayData>.Instance.GetLeftBackstepTtimes() > 0)
        {
            if (MonoSingleton<MyGameManager>.Instance.CanUseBackStep())
            {
                MonoSingleton<MyGameManager>.Instance.UndoOneStep();
                // The free-undo counter is decremented only when ads are on; with ads off the
                // count never drops, so undo stays free.
                if (GameADManager.instance.IncludeAD && GameADManager.instance.IncentiveAd)
                {
                    MonoSingleton<GamePlayData>.Instance.UseBackstep();
                    // After UseBackstep the badge shows GetLeftBackstepTtimes again; when that
                    // reaches 0, UpdateUndoWhenUseAD hides the count and shows the video icon.
                    if (goUndoCount.activeInHierarchy)
                    {
                        UpdateUndoWhenUseAD();
                    }
                }
            }
        }
        else
        {
            if (GameADManager.instance.IncludeAD && GameADManager.instance.IncentiveAd)
            {
                if (GameADManager.instance.HasAwardVideoAD(AwardAdType.back.ToString()))
                {
                    InlandSdkTools.instance.CustomEventMap(
                        CustomEventType.request_undo_ad.ToString(),
                        "level",
                        MonoSingleton<PlayerData>.Instance.CurrentEnterLv.ToString()
                    );
                    
                    GameADManager.instance.PlayAwardVideo(AwardAdType.back.ToString());
                    MonoSingleton<GamePlayData>.Instance.ResetPassLevel();
                    MonoSingleton<GamePlayData>.Instance.ResetBackToHomeTimes();
                }
                else
                {
                    // No undo video is loaded, so the step is undone without spending anything.
                    MonoSingleton<MyGameManager>.Instance.UndoOneStep();
                }
            }
            else
            {
                MonoSingleton<MyGameManager>.Instance.UndoOneStep();
            }
        }
    }

    private void BtnEvnt_GoHomeBtn()
    {
        if (MonoSingleton<MyGameManager>.Instance.GameState == GamePlayState.LevelSuccess)
        {
            return;
        }
        
        MonoSingleton<GamePlayData>.Instance.RecordBackToHome();
        
        ResetReplayButton();
        MonoSingleton<MyGameManager>.Instance.ClearGame();
        MonoSingleton<Main>.Instance.ChangeState(MenuState.StateName);
        
        InlandSdkTools.instance.CustomEventMap(
            CustomEventType.go_home.ToString(),
            "level",
            MonoSingleton<PlayerData>.Instance.CurrentEnterLv.ToString()
        );
        
    }

    private void BtnEvnt_ReplayBtn()
    {
        if (MonoSingleton<MyGameManager>.Instance.GameState == GamePlayState.LevelSuccess)
        {
            return;
        }
        
        ResetReplayButton();
        if (GameADManager.instance.IncludeAD && GameADManager.instance.IncentiveAd)
        {
            // Replay follows the same pattern: when a reset video plays, the restart happens only
            // in the reward callback.
            if (GameADManager.instance.HasAwardVideoAD(AwardAdType.reset.ToString()))
            {
                InlandSdkTools.instance.CustomEventMap(
                    CustomEventType.request_restart_ad.ToString(),
                    "level",
                    MonoSingleton<PlayerData>.Instance.CurrentEnterLv.ToString()
                );
                
                GameADManager.instance.PlayAwardVideo(AwardAdType.reset.ToString());
                MonoSingleton<GamePlayData>.Instance.ResetPassLevel();
                MonoSingleton<GamePlayData>.Instance.ResetBackToHomeTimes();
            }
            else
            {
                MonoSingleton<MyGameManager>.Instance.ReStartLevelGame();    
            }
        }
        else
        {
            MonoSingleton<MyGameManager>.Instance.ReStartLevelGame();
        }
    }

    protected override void OnInitialize(Transform uiRoot)
    {
        base.OnInitialize(uiRoot);

        BindingBtnEvent();

        img_HintBtn = Btn_HintBtn.GetComponent<Image>();
        img_SkipBtn = Btn_SkipBtn.GetComponent<Image>();
        img_UndoBtn = Btn_UndoBtn.GetComponent<Image>();
        // Child order in the prefab matters: child 0 of each action button is its video badge, and
        // child 1 of the undo button is the count holder whose child 0 is the Text.
        img_HintVideo = Btn_HintBtn.gameObject.transform.GetChild(0).gameObject;
        img_SkipVideo = Btn_SkipBtn.gameObject.transform.GetChild(0).gameObject;
        img_UndoVideo = Btn_UndoBtn.gameObject.transform.GetChild(0).gameObject;
        goUndoCount = Btn_UndoBtn.gameObject.transform.GetChild(1).gameObject;
        txtUndoCount = goUndoCount.transform.GetChild(0).GetComponent<Text>();

        // Sets the first badges. With ads off, every badge and the undo count are hidden, and
        // UpdateUndoWhenUseAD leaves them alone afterwards.
        if (GameADManager.instance.IncludeAD && GameADManager.instance.IncentiveAd)
        {
            img_HintVideo.SetActive(true);
            img_SkipVideo.SetActive(true);
            
            UpdateUndoWhenUseAD();
        }
        else
        {
            img_HintVideo.SetActive(false);
            img_SkipVideo.SetActive(false);
            img_UndoVideo.SetActive(false);
            goUndoCount.SetActive(false);
        }
    }

    protected override void OnShow(params object[] paras)
    {
        base.OnShow(paras);

        SetUIInfo();
        
        
        // Subscribed on each show and removed in OnClose, so rewards are handled only between the
        // two.
        GameADManager.eventAwardVideoCallBack += GameADManager_eventAwardVideoCallBack;

        if (GameADManager.instance.IncludeAD && GameADManager.instance.IncentiveAd)
        {
            // Reads the free-undo count again on each show so the badge matches GamePlayData.
            UpdateUndoWhenUseAD();
        }
        
        // guide 
        if (MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel == 1 &&
            MonoSingleton<PlayerData>.Instance.CurrentEnterLv == 1)
        {
            guideGameObject.SetActive(true);
        }
        else
        {
            guideGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handles a finished rewarded video by its type string: each type logs a reward event, then
    /// performs the action its button put off. Strings that match none are ignored.
    /// </summary>
    private void GameADManager_eventAwardVideoCallBack(string msg)
    {
        if (msg == AwardAdType.skip.ToString())
        {
            InlandSdkTools.instance.CustomEventMap(
                CustomEventType.skip_reward.ToString(),
                "level",
                MonoSingleton<PlayerData>.Instance.CurrentEnterLv.ToString()
            );
            
            MonoSingleton<MyGameManager>.Instance.SkipCurrentLevel();
        }
        
        if (msg == AwardAdType.tips.ToString())
        {
            InlandSdkTools.instance.CustomEventMap(
                CustomEventType.hint_reward.ToString(),
                "level",
                MonoSingleton<PlayerData>.Instance.CurrentEnterLv.ToString()
            );
            
            MonoSingleton<MyGameManager>.Instance.ShowTip();
        }
        
        if (msg == AwardAdType.back.ToString())
        {
            InlandSdkTools.instance.CustomEventMap(
                CustomEventType.undo_reward.ToString(),
                "level",
                MonoSingleton<PlayerData>.Instance.CurrentEnterLv.ToString()
            );
            
            // For undo, the free-undo allowance is refilled first, then one step is undone.
            // UI_RESET_BACKSTEP_COUNT, which this panel registers for, then redraws the count
            // through UpdateUndoWhenUseAD.
            MonoSingleton<GamePlayData>.Instance.ResetBackstepTimes();
            MonoSingleton<MyGameManager>.Instance.UndoOneStep();
            Singleton<MessageCenter>.Instance.SendNotification(MessageID.UI_RESET_BACKSTEP_COUNT);
        }
        
        if (msg == AwardAdType.reset.ToString())
        {
            InlandSdkTools.instance.CustomEventMap(
                CustomEventType.restart_reward.ToString(),
                "level",
                MonoSingleton<PlayerData>.Instance.CurrentEnterLv.ToString()
            );
            
            MonoSingleton<MyGameManager>.Instance.ReStartLevelGame();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        GameADManager.eventAwardVideoCallBack -= GameADManager_eventAwardVideoCallBack;
    }

    public void SetUIInfo()
    {
        // The title is a localized format string filled with CurrentEnterLv; this runs again on
        // UI_GAME_SKIP_LEVEL_END so the title follows the new level.
        Utxt_Title.text = string.Format(CommonFunction.GetConstString(6, MonoSingleton<PlayerData>.Instance.CurrentLanguage), MonoSingleton<PlayerData>.Instance.CurrentEnterLv);
        
        // guide
        if (MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel == 1 &&
            MonoSingleton<PlayerData>.Instance.CurrentEnterLv == 1)
        {
            guideGameObject.SetActive(true);
        }
        else
        {
            guideGameObject.SetActive(false);
        }
    }

    public override List<uint> NotificationRegister()
    {
        List<uint> list = new List<uint>();
        list.Add(MessageID.UI_GAME_GAMEFAILED);
        list.Add(MessageID.UI_GAME_SKIP_LEVEL_END);
        list.Add(MessageID.UI_RESET_BACKSTEP_COUNT);
        list.Add(MessageID.UI_GAME_FIRST_MOVE);
        return list;
    }

    public override void NotificationHandle(uint msgID, params object[] content)
    {
        switch (msgID)
        {
            case MessageID.UI_GAME_GAMEFAILED:
                // A failure shows a localized hint and starts the replay pulse, which any later
                // button press stops through ResetReplayButton.
                Singleton<HintManager>.Instance.ShowHint(CommonFunction.GetConstString(1, MonoSingleton<PlayerData>.Instance.CurrentLanguage)); 
                PlayRePlayBtnAni();
                break;
            // UI_GAME_GAMEHINT and UI_GAME_UNDODISPLAY are not in NotificationRegister, so
            // these cases fire only if those IDs get delivered some other way.
            case MessageID.UI_GAME_GAMEHINT:
                PlayHintBtnAni();
                break;
            case MessageID.UI_GAME_UNDODISPLAY:
                // A null payload or null first element hides the undo button; otherwise the first
                // element is cast to bool.
                bool bActive = false;
                if ((content != null) &&
                    (content[0] != null))
                {
                    bActive = (bool) content[0];
                }
                SetUndoBtnEnable(bActive);
                break;
            case MessageID.UI_GAME_SUCCESS_ANIM_STAGE1:
                break;
            case MessageID.UI_GAME_SUCCESS_ANIM_STAGE2:
                break;
            case MessageID.UI_GAME_SKIP_LEVEL_END:
                SetUIInfo();
                break;
            case MessageID.UI_RESET_BACKSTEP_COUNT:
                UpdateUndoWhenUseAD();
                break;
            case MessageID.UI_GAME_FIRST_MOVE:
                // The guide hides after the first move; OnShow and SetUIInfo show it again only
                // when both the unlock level and the entered level are 1.
                guideGameObject.SetActive(false);
                break;
        }
    }

    public void SetUndoBtnEnable(bool enable)
    {
        Btn_UndoBtn.gameObject.SetActive(enable);
    }

    public void PlayHintBtnAni()
    {
    }

    public void PlayRePlayBtnAni()
    {
        // Scales to 1.2x over 0.6 s, then back, with linear easing; loop count -1 with Yoyo
        // repeats this without end.
        Tweener pulse = Btn_ReplayBtn.gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.6f);
        pulse.SetEase(Ease.Linear);
        pulse.SetLoops(-1, LoopType.Yoyo);
    }
    
    private void ResetReplayButton()
    {
        // DOKill stops the pulse, which would otherwise leave the scale anywhere between 1 and
        // 1.2; setting localScale snaps it back to 1.
        Btn_ReplayBtn.gameObject.transform.DOKill();
        Btn_ReplayBtn.gameObject.transform.localScale = Vector3.one;
    }
    
    /// <summary>
    /// Loops the image alpha from its current value to endval and back without end, for example
    /// down to 0.5 over 0.5 s each way with the defaults.
    /// </summary>
    private void PlayFadeAnimation(Image img, float time = 0.5f, float endval = 0.5f)
    {
        Tweener tweener = img.DOFade(endval, time);
        tweener.SetLoops(-1, LoopType.Yoyo);
    }
    
    private void StopFadeAnimation(Image img)
    {
        // Kills the fade and restores full opacity with a white tint.
        img.DOKill();
        img.color = Color.white;
    }

    /// <summary>
    /// Does nothing with ads off. With ads on it shows either the remaining free-undo count or, at
    /// zero, the video badge, never both.
    /// </summary>
    private void UpdateUndoWhenUseAD()
    {
        if (GameADManager.instance.IncludeAD && GameADManager.instance.IncentiveAd)
        {
            if (MonoSingleton<GamePlayData>.Instance.GetLeftBackstepTtimes() > 0)
            {
                img_UndoVideo.SetActive(false);
                goUndoCount.SetActive(true);
                txtUndoCount.text = MonoSingleton<GamePlayData>.Instance.GetLeftBackstepTtimes().ToString();
            }
            else
            {
                img_UndoVideo.SetActive(true);
                goUndoCount.SetActive(false);
            }
        }
    }

}
