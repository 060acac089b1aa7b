/// <summary>
/// Interstitial placements; the names are what the SDK receives.
/// </summary>
public enum InterstitialAdType
{
    noaction,
    home,
}
