using UnityEngine.UI;

/// <summary>
/// The UI framework's text; it adds nothing to Text.
/// </summary>
public class UIText : Text
{
}
