/// <summary>
/// Reward-video placements; the names are what the SDK receives.
/// </summary>
public enum AwardAdType
{
    tips,
    skip,
    back,
    reset,
}
