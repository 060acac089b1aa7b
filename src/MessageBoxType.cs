/// <summary>
/// Which buttons HintMessageBoxUI shows.
/// </summary>
public enum MessageBoxType
{
    None,
    Yes,
    YesAndNo,
}
