/// <summary>
/// Holds an integer value alongside a separate integer length; neither field is checked here.
/// </summary>
class BitString
{
    public int len;

    public int val;
}
