/// <summary>
/// A board cell: column x, row y (row 0 at the bottom).
/// </summary>
public class PositionInfo
{
    public int x;
    public int y;
}
