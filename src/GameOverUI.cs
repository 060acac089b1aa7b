/*
 * Shows the end-of-level panel. On initialization it binds both buttons to close the panel and
 * collects the three star icons. Each time the panel is shown it hides the stars and starts a
 * coroutine on Main that reveals as many stars as the level's saved rating. Both buttons pass
 * GotoNextLevel as the callback to UIManager.CloseGameUI. That method either switches Main to the
 * game state or, on the final level with all levels finished, shows a message box that leads back
 * to the menu. OnClose stops the star coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Common.StateMachine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class GameOverUI : GameOverUIBase
{
    public const string NAME = "GameOverUI";
    private Action nextLevel = null;
    /// <summary>
    /// Filled once in OnInitialize in the order star1, star2, star3, so index i holds the icon for
    /// star i+1; PlayAnim relies on this order.
    /// </summary>
    private List<GameObject> Stars = new List<GameObject>();
    /// <summary>
    /// Path prefix: OnInitialize appends 1 to 3, giving boxbg/stars/star1 through star3, and takes
    /// the first child of each as the icon.
    /// </summary>
    private string starName = "boxbg/stars/star";
    /// <summary>
    /// Handle to the star coroutine, which runs on Main rather than on this panel, so OnClose has
    /// to stop it through Main.
    /// </summary>
    private Coroutine playAnimRoutine;

    private void BindingBtnEvent()
    {
        Btn_bg.onClick.AddListener(BtnEvnt_bg);
        Btn_OK.onClick.AddListener(BtnEvnt_OK);
    }

    private void BtnEvnt_bg()
    {
        Singleton<UIManager>.Instance.CloseGameUI(NAME, nextLevel);
    }

    private void BtnEvnt_OK()
    {
        Singleton<UIManager>.Instance.CloseGameUI(NAME, nextLevel);
    }

    protected override void OnInitialize(Transform uiRoot)
    {
        base.OnInitialize(uiRoot);
        // Stored once so both buttons pass the same delegate to CloseGameUI.
        nextLevel = GotoNextLevel;

        BindingBtnEvent();
        for (int i = 1; i <= 3; i++)
        {
            GameObject star = uiRoot.Find(starName + i).GetChild(0).gameObject;
            star.SetActive(false);
            Stars.Add(star);
        }
    }

    protected override void OnShow(params object[] paras)
    {
        base.OnShow(paras);

        // Reset on every show, because the panel is reused and an earlier show can leave stars
        // active.
        for (int i = 0; i < Stars.Count; i++)
        {
            Stars[i].SetActive(false);
        }

        DOAnim();
    }

    private void GotoNextLevel()
    {
        // MAX_LEVEL_NUM is the last level; on that level with every level finished, a message box
        // offers a return to the menu instead of a new level.
        if (MonoSingleton<PlayerData>.Instance.IsAllLevelFinished() &&
            (MonoSingleton<MyGameManager>.Instance.CurrentLevelIndex == PlayerData.MAX_LEVEL_NUM))
        {
            MessageInfo info = new MessageInfo();
            info.Type = MessageBoxType.Yes;
            info.Title = 8;
            info.SureTxt = 10;
            info.Info = 9;
            info.CancelTxt = 1;
            // Runs only if the player confirms: the game is cleared before Main switches to the
            // menu state.
            info.SureAction = () =>
            {
                MonoSingleton<MyGameManager>.Instance.ClearGame();
                MonoSingleton<Main>.Instance.ChangeState(MenuState.StateName);
            };

            Singleton<HintManager>.Instance.ShowMessageBox(info);
        }
        else
        {
            MonoSingleton<Main>.Instance.ChangeState(GameState.StateName);
        }
    }

    private void DOAnim()
    {
        // The finished level is the one MyGameManager played: CurrentEnterLv has already moved on,
        // except at the last level, where NextLevel leaves it.
        int lv = MonoSingleton<MyGameManager>.Instance.CurrentLevelIndex;
        // A level with 2 saved stars gives count 2, so PlayAnim lights Stars[0] and Stars[1].
        int count = MonoSingleton<PlayerData>.Instance.GetLevelData(lv).stars;

        playAnimRoutine = MonoSingleton<Main>.Instance.StartCoroutine(PlayAnim(count));
    }

    IEnumerator PlayAnim(int count)
    {
        // There is a half-second pause before the first star, then 0.3 s between stars, so a third
        // star appears about 1.1 s after the show.
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < count; i++)
        {
            Stars[i].SetActive(true);
            MonoSingleton<SoundManager>.Instance.PlayerSound("starget", 1f, 1f);
            yield return new WaitForSeconds(0.3f);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        // The null check covers a close before any show, and clearing the handle keeps a later
        // close from stopping a finished routine.
        if (playAnimRoutine != null)
        {
            MonoSingleton<Main>.Instance.StopCoroutine(playAnimRoutine);
            playAnimRoutine = null;
        }
    }
}
