/// <summary>
/// Whether a ShakeInstance is still shaking.
/// </summary>
public enum ShakeState
{
    normal,
    deactive,
}
