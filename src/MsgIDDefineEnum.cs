/// <summary>
/// The hint and message-box ids as an enum, equal to their MessageID values.
/// </summary>
public enum MsgIDDefineEnum : uint
{
    HINT_ITEM_SHOW = MessageID.UI_GAME_SHOW_HINT,
    HINT_MESSAGEBOX_SHOW = MessageID.UI_GAME_SHOW_MESSAGEBOX,
}
