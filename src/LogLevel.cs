/// <summary>
/// Log levels as bit flags, so a mask can hold several (MDebug tests level == (mask &amp; level)).
/// </summary>
[System.Flags]
public enum LogLevel
{
    Debug = 1,
    Info = 2,
    Warning = 4,
    Error = 8,
}
