/// <summary>
/// The direction a block is copied in. Level.CanCopyBlock tries the four directions as 1 to 4.
/// </summary>
public enum CopyDirection
{
    None,
    Up,
    Down,
    Left,
    Right,
}
