// Stand-in for UnityEngine.GameObject (engine not available here): components, activation, Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool act = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool isAsset)
        {
            this.name = name; asset = isAsset;
            Attach(new Transform());
            if (!isAsset) EngineHost.Scene.Add(this);
        }
        internal static GameObject CreateAsset(string name) { return new GameObject(name, true); }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when setting a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool CompareTag(string tag) { return this.tag == tag; }
        public bool activeSelf { get { return act; } }
        public bool activeInHierarchy { get { return act && (tr.par is null || tr.par.go.activeInHierarchy); } }
        public void SetActive(bool value) { if (act == value) return; act = value; EngineHost.Refresh(this); }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t) { tr = t; if (comps.Count > 0) comps[0] = t; else comps.Add(t); return; }
            comps.Add(c);
            if (!asset) EngineHost.Comps.Add(c);
        }

        internal void Reparented()
        {
            if (!asset && !(tr.par is null) && tr.par.go.asset) MakeAsset();
            EngineHost.Refresh(this);
        }
        void MakeAsset() { asset = true; foreach (var k in tr.kids) k.go.MakeAsset(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (tr is RectTransform) return tr;
                var o = tr;
                var r = new RectTransform { lp = o.lp, lr = o.lr, ls = o.ls, par = o.par, kids = o.kids };
                foreach (var k in r.kids) k.par = r;
                if (!(r.par is null)) r.par.kids[r.par.kids.IndexOf(o)] = r;
                Attach(r);
                o.destroyed = true;
                return r;
            }
            if (typeof(Transform).IsAssignableFrom(componentType)) return null;
            // Only the first type of each RequireComponent is added here, while Unity also adds
            // the second and third types the attribute can name.
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) is null) AddComponent(rc.m_Type0);
            var c = (Component)New(componentType);
            Attach(c);
            if (!asset) EngineHost.UpdateComp(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, true, true); return l.ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive, false, true); return l.Count > 0 ? l[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = tr; !(t is null); t = t.par)
                if (t.go.activeInHierarchy) foreach (var c in t.go.comps) if (c is T x) return x;
            return default(T);
        }
        void Collect<T>(List<T> l, bool inactive, bool selfOnly, bool first = false)
        {
            if (!inactive && !activeInHierarchy) return;
            foreach (var c in comps) if (c is T x) { l.Add(x); if (first) return; }
            if (!selfOnly) foreach (var k in tr.kids) { k.go.Collect(l, inactive, false, first); if (first && l.Count > 0) return; }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            bool got = false;
            foreach (var c in comps.ToArray()) got |= EngineHost.Send(c, methodName, value);
            if (!got) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// A missing receiver is silently ignored here, while Unity's default RequireReceiver
        /// option logs an error when no component in the hierarchy handles the message.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (var c in comps.ToArray()) EngineHost.Send(c, methodName, value);
            foreach (var k in tr.kids.ToArray()) k.go.BroadcastMessage(methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            var parts = (rooted ? name.Substring(1) : name).Split(new[] { '/' }, 2);
            foreach (var g in EngineHost.Scene.ToArray())
            {
                if (g.destroyed || g.asset || g.name != parts[0] || (rooted && !(g.tr.par is null))) continue;
                var t = parts.Length > 1 ? g.tr.Find(parts[1]) : g.tr;
                if (!(t is null) && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
    }
}
