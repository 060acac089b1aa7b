/// <summary>
/// The UIRoot canvas a view is put under: BottomCanvas, MiddleCanvas or TopCanvas.
/// </summary>
public enum EUICanvas
{
    Bottom,
    Middle,
    Top,
}
