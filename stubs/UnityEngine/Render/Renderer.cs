// Stand-in for UnityEngine (engine not available here): Renderer, MeshRenderer, MeshFilter, Mesh, Material, Shader. Nothing is drawn.
using System.Collections.Generic;
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material instance;
        public Material material
        {
            get
            {
                if (instance == null || instance != sharedMaterial)
                {
                    instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    sharedMaterial = instance;
                }
                return instance;
            }
            set { sharedMaterial = instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component { public Mesh mesh; }

    public class Mesh : Object { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        /// <summary>
        /// A name that was never seen gives a new Shader in this stub, unlike Unity, whose
        /// Shader.Find returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; props["_Color"] = Color.white; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        T Get<T>(string n) { object o; return props.TryGetValue(n, out o) && o is T ? (T)o : default(T); }
        public void SetFloat(string n, float v) { props[n] = v; }
        public float GetFloat(string n) => Get<float>(n);
        public void SetColor(string n, Color v) { props[n] = v; }
        public Color GetColor(string n) => Get<Color>(n);
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public Vector4 GetVector(string n) => Get<Vector4>(n);
    }
}
