// Stand-in for UnityEngine's UI canvas side (engine not available here): Canvas, CanvasGroup, CanvasScaler, GraphicRaycaster, RectTransformUtility.
namespace UnityEngine
{
    /// <summary>
    /// These canvas-side UI types only hold data. RectTransformUtility is the only part that
    /// computes: it meets a screen point's ray with the rect's plane.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public static class RectTransformUtility
    {
        // The screen point's ray (a null camera = screen-space overlay: screen pixels lie on the canvas plane)
        // meets the rect's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Vector3 o = new Vector3(screenPoint.x, screenPoint.y, 0), d = Vector3.forward;
            if (cam != null) { var ray = cam.ScreenPointToRay(screenPoint); o = ray.origin; d = ray.direction; }
            Vector3 n = rect.rotation * Vector3.back;
            float den = Vector3.Dot(d, n);
            if (Mathf.Abs(den) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - o, n) / den;
            if (cam != null && t < 0) return false;
            worldPoint = o + d * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 w;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out w)) return false;
            localPoint = rect.InverseTransformPoint(w);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// CanvasScaler only holds its settings here; in Unity it sets the canvas scale factor from the
    /// screen size.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
    }

    /// <summary>
    /// Empty here; in Unity it finds the graphics under a pointer for the EventSystem.
    /// </summary>
    public class GraphicRaycaster : MonoBehaviour { }
}
