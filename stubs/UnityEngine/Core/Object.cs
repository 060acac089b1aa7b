// Stand-in for UnityEngine.Object (engine not available here): identity, destroyed-equals-null, Destroy, Instantiate, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        /// <summary>
        /// Ids are positive and increase with each object created, while Unity gives objects
        /// created at runtime negative instance IDs.
        /// </summary>
        int id = ++nextId;
        string nm = "";
        internal bool destroyed, asset;

        public virtual string name { get { return nm; } set { nm = value; } }
        internal virtual bool IsAsset { get { return asset; } }
        public int GetInstanceID() { return id; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            if (obj.IsAsset && (obj is GameObject || obj is Component)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            EngineHost.Doomed.Add(new KeyValuePair<Object, double>(obj, Time.t + t));
        }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
        /// <summary>
        /// The body is empty, unlike Unity, which moves the object into a scene that survives scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { foreach (var o in Found(type)) return o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var l = new List<Object>(Found(type));
            var a = Array.CreateInstance(type, l.Count);
            for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
            return (Object[])a;
        }
        static IEnumerable<Object> Found(Type t)
        {
            foreach (var g in EngineHost.Scene.ToArray())
            {
                if (g.destroyed || g.asset || !g.activeInHierarchy) continue;
                if (t.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.comps) if (t.IsInstanceOfType(c)) yield return c;
            }
        }

        public static Object Instantiate(Object original) { return Clone(original, null, false, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        static Object Clone(Object o, Transform parent, bool stays, bool placed, Vector3 pos, Quaternion rot)
        {
            if (o == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = o as GameObject ?? (o as Component)?.gameObject;
            if (src is null)
            {
                // Objects that are neither GameObjects nor Components get a shallow memberwise
                // copy here, so reference fields stay shared with the original, while Unity copies
                // their serialized data.
                var c = (Object)o.MemberwiseClone();
                c.id = ++nextId; c.asset = false; c.name = o.name + "(Clone)";
                return c;
            }
            var map = new Dictionary<Object, Object>();
            var copy = CopyNode(src, map);
            foreach (var kv in map)
                if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map, 0);
            copy.name = src.name + "(Clone)";
            Transform st = src.transform, t = copy.transform;
            if (!(parent is null)) t.Attach(parent);
            if (placed) { t.position = pos; t.rotation = rot; }
            else if (parent is null || stays) { t.position = st.position; t.rotation = st.rotation; }
            copy.Reparented();
            return o is GameObject ? copy : map[o];
        }

        static GameObject CopyNode(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, false) { tag = s.tag, layer = s.layer };
            g.act = s.act;
            map[s] = g;
            if (s.tr is RectTransform sr)
            {
                g.AddComponent(typeof(RectTransform));
                var r = (RectTransform)g.tr;
                r.amin = sr.amin; r.amax = sr.amax; r.piv = sr.piv; r.size = sr.size;
            }
            Transform t = g.tr, st = s.tr;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            map[st] = t;
            for (int i = 1; i < s.comps.Count; i++)
            {
                var c = s.comps[i];
                var n = (Component)New(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).en = b.en;
                g.Attach(n);
                map[c] = n;
            }
            foreach (var k in st.kids.ToArray()) CopyNode(k.go, map).tr.Attach(t);
            return g;
        }

        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
        }

        static bool Core(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object) || t == typeof(ValueType); }

        static void CopyFields(object from, object to, Type t, Dictionary<Object, Object> map, int depth)
        {
            for (; t != null && !Core(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !SerType(f.FieldType)) continue;
                    if (!f.IsPublic && t.Assembly != typeof(Object).Assembly && !f.IsDefined(typeof(SerializeField), true)) continue;
                    f.SetValue(to, CopyVal(f.GetValue(from), f.FieldType, map, depth));
                }
        }

        static bool SerType(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerType(t.GetGenericArguments()[0]);
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            return t.IsSerializable && !t.IsAbstract && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
        }

        static object CopyVal(object v, Type ft, Dictionary<Object, Object> map, int depth)
        {
            if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            if (v == null)
            {
                if (ft == typeof(string)) return "";
                if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
                if (typeof(Object).IsAssignableFrom(ft) || depth > 6) return null;
                v = New(ft);
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var e = t.GetElementType();
                var n = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyVal(a.GetValue(i), e, map, depth + 1), i);
                return n;
            }
            if (v is IList l)
            {
                var e = t.GetGenericArguments()[0];
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in l) n.Add(CopyVal(x, e, map, depth + 1));
                return n;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
            var r = t.IsValueType ? v : New(t);
            CopyFields(v, r, t, map, depth + 1);
            return r;
        }
    }
}
