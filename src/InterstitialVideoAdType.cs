/// <summary>
/// Interstitial video placements; the names are what the SDK receives.
/// </summary>
public enum InterstitialVideoAdType
{
    end,
}
