/// <summary>
/// Numeric message ids passed to MessageCenter, which keys its observer lists by them, so each
/// value must be unique: two names with one value would reach each other's observers. Senders and
/// observers must also agree on the content array each message carries, which these constants do
/// not describe.
/// </summary>
public class MessageID
{
    public const uint UI_TEST_CHANGE_NAME = 1;
    /// <summary>
    /// The game failed.
    /// </summary>
    public const uint UI_GAME_GAMEFAILED = 0x00100001;
    public const uint UI_GAME_GAMEHINT = 0x00100002;

    public const uint UI_GAME_UNDODISPLAY = 0x00100003;

    //GameView and GameFailedScreen
    public const uint UI_GAME_LEVEL_PASSED = 0x00100004;

    /// <summary>
    /// The MESSAGE GAME RESET.
    /// </summary>
    public const uint UI_GAME_RESET = 0x00200001;
    public const uint UI_GAME_SHOW_HINT = 0x00100005;
    public const uint UI_GAME_SHOW_MESSAGEBOX = 0x00100006;
    public const uint UI_GAME_FIRST_MOVE = 0x00100011;

    /// <summary>
    ///GAME FAILED POP
    /// </summary>
    public const uint UI_GAME_RESTART_LEVEL_FIRST = 0x00100012;
    public const uint UI_GAME_RESTART_LEVEL_MANY = 0x00100014;
    public const uint UI_GAME_SKIP_LEVEL_END = 0x00100020;
    public const uint UI_RESET_BACKSTEP_COUNT = 0x00100021;
    public const uint UI_GAME_SUCCESS_ANIM_STAGE1 = 0x00100022;
    public const uint UI_GAME_SUCCESS_ANIM_STAGE2 = 0x00100023;

}
