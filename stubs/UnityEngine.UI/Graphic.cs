// Stand-in for UnityEngine.UI (engine not available here): Graphic and its kinds (Image, RawImage, Text), their meshes, and Font. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Graphics here draw nothing. A rebuild only runs OnPopulateMesh and keeps the vertex count,
    /// and every kind gets the one quad over its rect, Text included, unlike Unity's per-glyph text
    /// mesh.
    /// </summary>
    public class Font : Object { }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<Vector3> verts = new List<Vector3>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount => verts.Count;
        public int currentIndexCount => indices.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        /// <summary>
        /// color and uv0 are dropped here; Unity's VertexHelper stores them with the position.
        /// </summary>
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { verts.Add(position); }
        public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        static Material defaultMat;
        public static Material defaultGraphicMaterial => defaultMat ?? (defaultMat = new Material(Shader.Find("UI/Default")));

        [SerializeField] protected Material m_Material;
        public Color color = Color.white;
        public bool raycastTarget = true;
        public virtual Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
        public RectTransform rectTransform => transform as RectTransform;
        // Vertices of the mesh built at the last rebuild (OnEnable / SetAllDirty).
        public int vertexCount { get; private set; }
        protected bool useLegacyMeshGeneration { get; set; }

        protected virtual void OnEnable() { SetAllDirty(); }

        /// <summary>
        /// Rebuilds at once here; Unity only marks the graphic dirty and rebuilds it later.
        /// </summary>
        public virtual void SetAllDirty()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            vertexCount = vh.currentVertCount;
        }

        // A quad over the rect.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var rt = rectTransform;
            if (rt == null) return;
            Rect r = rt.rect;
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            SetAllDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }
}
