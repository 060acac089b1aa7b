/// <summary>
/// Analytics event ids; the names are what the SDK receives.
/// </summary>
public enum CustomEventType
{
    restart,
    skip,
    undo,
    hint,
    request_hint_ad,
    request_skip_ad,
    request_undo_ad,
    request_restart_ad,
    go_home,
    skip_reward,
    hint_reward,
    undo_reward,
    restart_reward,
    custom_level,
    go_select_level,
    go_rate_us,
}
