using UnityEngine.UI;

/// <summary>
/// The UI framework's button; it adds nothing to Button.
/// </summary>
public class UIButton : Button
{
}
