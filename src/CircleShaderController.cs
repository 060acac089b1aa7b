/*
 * Draws a circular spotlight through a UI Image's material by writing the circle centre to
 * "_Center" and its radius to "_Slider". SetShowGuide stores a target RectTransform and a
 * requested radius, then UpdateShow centres the circle on the target and widens the current radius
 * to reach the farthest canvas corner. Update then eases that radius toward the requested one each
 * frame. ClearCircle stops the easing by clearing the target and sets the slider to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleShaderController : MonoBehaviour
{
    private RectTransform Target;
    private Vector4 _center;
    private float _radius;
    private Material _material;
    private float _currentRadius;
    private Canvas _canvas;
    private float _shrinkVelocity;
    private Vector3[] _corners = new Vector3[4];
    private float _shrinkTime = 0.2f;

    private Material curMaterial
    {
        get
        {
            if (_material == null)
            {
                _material = GetComponent<Image>().material;
            }

            return _material;
        }
    }

    private Vector2 WorldToCanvasPos(Canvas canvas, Vector3 world)
    {
        // Maps a point into the canvas RectTransform's local space, which is the space the centre
        // and radius are written in.
        Vector2 canvasPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, world,
            canvas.GetComponent<Camera>(), out canvasPos);
        return canvasPos;
    }

    public void SetShowGuide(RectTransform trans, int radius)
    {
        Target = trans;
        _radius = radius;
        UpdateShow();
    }

    private Canvas canvas
    {
        get
        {
            if (_canvas == null)
            {
                _canvas = gameObject.GetComponentInParent<Canvas>();
            }

            return _canvas;
        }
    }

    [ContextMenu("UpdateShow")]
    private void UpdateShow() //只更新位置，半径在Update里面更新
    {
        Target.GetWorldCorners(_corners);
        // GetWorldCorners orders corners bottom-left, top-left, top-right, bottom-right, so 0 to 3
        // spans the width and 0 to 1 the height; corners at x 100 and 300 give x 200.
        float x = _corners[0].x + (_corners[3].x - _corners[0].x) / 2;
        float y = _corners[0].y + (_corners[1].y - _corners[0].y) / 2;
        Vector3 targetCenter = new Vector3(x, y, 0);
        var center = WorldToCanvasPos(canvas, targetCenter);
        var centerVector = new Vector4(center.x, center.y, 0, 0);
        curMaterial.SetVector("_Center", centerVector);
        var rect = canvas.transform as RectTransform;
        if (rect != null)
        {
            // Reuses the corner buffer for the canvas, since the target corners are no longer
            // needed.
            rect.GetWorldCorners(_corners);
            foreach (var cc in _corners)
            {
                // The radius only grows here: starting from its current value, it keeps the
                // largest centre-to-corner distance, so the circle first covers the whole canvas
                // and Update shrinks it from there.
                _currentRadius = Mathf.Max(Vector3.Distance(WorldToCanvasPos(canvas, cc), center), _currentRadius);
            }
        }

        curMaterial.SetFloat("_Slider", _currentRadius);
    }

    private void Update()
    {
        if (Target != null)
        {
            // _shrinkVelocity carries the damping velocity between frames, and _shrinkTime of 0.2
            // seconds sets roughly how long the approach takes.
            var newSlider = Mathf.SmoothDamp(_currentRadius, _radius, ref _shrinkVelocity, _shrinkTime);
            // Skips the material write once the radius has settled.
            if (!Mathf.Approximately(newSlider, _currentRadius))
            {
                _currentRadius = newSlider;
                curMaterial.SetFloat("_Slider", _currentRadius);
            }
        }
    }

    public void ClearCircle()
    {
        // With no target, Update stops overwriting the slider set below.
        Target = null;
        curMaterial.SetFloat("_Slider", 1); //全白
    }
}
