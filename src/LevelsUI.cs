/*
 * Level-select screen. OnInitialize hands its cell callbacks to a UIDynamic list sized to
 * MAX_LEVEL_NUM. Each show scrolls to the current unlock level, refreshes the visible cells and
 * fills the level and star counters. Cells call EnterGame, which starts only unlocked levels: it
 * sets the chosen level on PlayerData, closes this screen and switches Main to the game state.
 */
using Assets.Script.Common.StateMachine;
using UnityEngine;

public class LevelsUI : LevelsUIBase
{
    public const string NAME = "LevelsUI";

    private void BindingBtnEvent()
    {
        Btn_GoHomeBtn.onClick.AddListener(BtnEvnt_GoHomeBtn);
    }

    private void BtnEvnt_GoHomeBtn()
    {
        MonoSingleton<GamePlayData>.Instance.ResetNoActionTime();
        Singleton<UIManager>.Instance.CloseGameUI(NAME);
        Singleton<UIManager>.Instance.ShowGameUI("MenuUI");
        MonoSingleton<GamePlayData>.Instance.RecordBackToHome();
    }

    protected override void OnInitialize(Transform uiRoot)
    {
        base.OnInitialize(uiRoot);
        BindingBtnEvent();
        InitLevelItem();
        
        Utxt_Title.text = string.Format(CommonFunction.GetConstString(7, MonoSingleton<PlayerData>.Instance.CurrentLanguage));
    }

    protected override void OnShow(params object[] paras)
    {
        base.OnShow(paras);
        UIDynamic_Content.JumpToIndex(MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel);
        UIDynamic_Content.UpdateItemInfo();

        int currentLevel = MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel;
        int totalLevel = PlayerData.MAX_LEVEL_NUM;
        
        // D3 pads to three digits, so unlock level 7 out of 50 shows 007/050.
        Utxt_Level.text = string.Format("{0:D3}/{1:D3}", currentLevel, totalLevel);

        int playsStarNum = MonoSingleton<PlayerData>.Instance.GetPlayerGetStarNum();
        // The star total counts every level below the unlock level at 3 stars each, so unlock
        // level 7 gives 18.
        int totalNum = (MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel - 1) * 3;
        
        Utxt_Star.text = string.Format("{0:D3}/{1:D3}", playsStarNum, totalNum);
    }

    public void InitLevelItem()
    {
        UIDynamic_Content.UpdateItem = UpdateLevelItem;
        UIDynamic_Content.CollectItem = CollectItem;
        UIDynamic_Content.Init(PlayerData.MAX_LEVEL_NUM);
    }
    
    private void UpdateLevelItem(GameObject item, int index)
    {
        // Each cell refresh resets the no-action timer.
        MonoSingleton<GamePlayData>.Instance.ResetNoActionTime();
        item.GetComponent<LevelsItem>().InitItem(index, EnterGame);
    }
    
    private void CollectItem(GameObject item, int index)
    {
        item.GetComponent<LevelsItem>().OnItemCollected(index);
    }

    public void EnterGame(int levelID)
    {
        // Locked levels are ignored; LevelsItem passes one-based numbers, matching
        // CurrentUnlockLevel.
        if (levelID <= MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel)
        {
            MonoSingleton<PlayerData>.Instance.ManualLevel(levelID);
            Singleton<UIManager>.Instance.CloseGameUI(NAME);
            MonoSingleton<Main>.Instance.ChangeState(GameState.StateName);
            
            InlandSdkTools.instance.CustomEventMap(
                CustomEventType.custom_level.ToString(),
                "level",
                levelID.ToString()
            );
        }
    }
}
