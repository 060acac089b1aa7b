namespace BRARIRA.Tweens
{
    /// <summary>
    /// When a tween component plays: only when told, on every OnEnable, or at Start.
    /// </summary>
    public enum EPlayWhen
    {
        Manual,
        OnEnable,
        RightNow,
    }
}
