/// <summary>
/// Names MyGameManager sends under; each equals the MessageID id GameUI handles as MsgID.
/// </summary>
public class MessageId
{
    public const uint LevelEnterMessage = MessageID.UI_GAME_RESET;
    public const uint LevelSkipMessage = MessageID.UI_GAME_SKIP_LEVEL_END;
    public const uint LevelPassedMessage = MessageID.UI_GAME_LEVEL_PASSED;
    public const uint LevelRestartFirstTimeMessage = MessageID.UI_GAME_RESTART_LEVEL_FIRST;
    public const uint LevelRestartTooManyTimeMessage = MessageID.UI_GAME_RESTART_LEVEL_MANY;
    public const uint LevelPlayReplayAniMessage = MessageID.UI_GAME_GAMEFAILED;
    public const uint LevelPlayHintAniMessage = MessageID.UI_GAME_GAMEHINT;
    public const uint LevelUndoEnableMessage = MessageID.UI_GAME_UNDODISPLAY;
}

/// <summary>
/// Names GameUI registers and handles, equal to the MessageID ids. The two success-animation ids are
/// new, unused by MessageID, so GameUI's switch keeps its cases apart.
/// </summary>
public class MsgID
{
    public const uint UI_LevelIdAlreadySet = MessageID.UI_GAME_GAMEFAILED;
    public const uint UI_TipSetBtnIconEnable = MessageID.UI_GAME_GAMEHINT;
    public const uint UI_UndoSetActiveState = MessageID.UI_GAME_UNDODISPLAY;
    public const uint UI_UpdateUILevelNum = MessageID.UI_GAME_SKIP_LEVEL_END;
    public const uint UI_UpdateUndoWhenUseAD = MessageID.UI_RESET_BACKSTEP_COUNT;
    public const uint UI_CloseGuide = MessageID.UI_GAME_FIRST_MOVE;
    public const uint UI_LevelSuccessAnimStage1 = 0x00100022;
    public const uint UI_LevelSuccessAnimStage2 = 0x00100023;
}
