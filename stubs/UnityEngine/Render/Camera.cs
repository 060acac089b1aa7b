// Stand-in for UnityEngine (engine not available here): Camera (real projection), Physics.Raycast, colliders.
using System;
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public RenderTexture targetTexture;
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
        /// <summary>
        /// Render has an empty body in this stub, whereas Unity's Camera.Render renders the
        /// camera's view immediately; no image is produced here.
        /// </summary>
        public void Render() { }

        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            var local = new Vector3((2 * p.x / pixelWidth - 1) * h * aspect, (2 * p.y / pixelHeight - 1) * h, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(l.z);
            if (h == 0) h = 1e-6f;
            return new Vector3((l.x / (h * aspect) + 1) / 2 * pixelWidth, (l.y / h + 1) / 2 * pixelHeight, l.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 a = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            Vector3 b = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane + 1));
            return new Ray(a, b - a);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray.origin, ray.direction, out hit, maxDistance);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default(RaycastHit);
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0) return false;
            float best = maxDistance;
            // Only enabled BoxCollider components are tested in this stub, with no layer mask or
            // trigger setting consulted, whereas Unity's Physics.Raycast tests colliders of every
            // kind.
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled) continue;
                Transform t = box.transform;
                Vector3 s = t.lossyScale;
                if (s.x == 0 || s.y == 0 || s.z == 0) continue;
                Quaternion inv = Quaternion.Inverse(t.rotation);
                Vector3 o = inv * (origin - t.position), d = inv * dir;
                float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float lo = (box.center[i] - box.size[i] / 2) * s[i], hi = (box.center[i] + box.size[i] / 2) * s[i];
                    if (lo > hi) { float x = lo; lo = hi; hi = x; }
                    if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) { tIn = float.PositiveInfinity; break; } continue; }
                    float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                    if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                    if (t1 > tIn) { tIn = t1; axis = i; }
                    if (t2 < tOut) tOut = t2;
                }
                if (tIn > tOut || tIn < 0 || tIn > best || axis < 0) continue;
                best = tIn;
                Vector3 n = Vector3.zero;
                n[axis] = d[axis] > 0 ? -1 : 1;
                hit = new RaycastHit { collider = box, distance = tIn, point = origin + dir * tIn, normal = t.rotation * n };
            }
            return hit.collider != null;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 e = Vector3.Scale(size, t.lossyScale) / 2, ext = Vector3.zero;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 axis = Vector3.zero; axis[i] = e[i];
                    Vector3 w = t.rotation * axis;
                    ext += new Vector3(Math.Abs(w.x), Math.Abs(w.y), Math.Abs(w.z));
                }
                return new Bounds(t.position + t.rotation * Vector3.Scale(center, t.lossyScale), ext * 2);
            }
        }
    }
}
