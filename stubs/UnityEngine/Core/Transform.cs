// Stand-in for UnityEngine.Transform and RectTransform (engine not available here): hierarchy and local/world placement.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();

        internal Transform() { }

        public Transform parent { get { return par; } set { SetParent(value); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (!(p is null) && p.destroyed) p = null;
            if (ReferenceEquals(p, par)) return;
            for (var a = p; !(a is null); a = a.par)
                if (ReferenceEquals(a, this)) { Debug.LogError("Cannot make " + name + " a child of its own descendant."); return; }
            Vector3 wp = position, wl = lossyScale;
            Quaternion wr = rotation;
            Attach(p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var s = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wl.x, s.x), Div(wl.y, s.y), Div(wl.z, s.z));
            }
            go.Reparented();
        }
        internal void Attach(Transform p)
        {
            if (!(par is null)) par.kids.Remove(this);
            par = p;
            if (!(p is null)) p.kids.Add(this);
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 position
        {
            get { return par is null ? lp : par.TransformPoint(lp); }
            set { lp = par is null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par is null ? lr : par.rotation * lr; }
            set { lr = par is null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 lossyScale { get { return par is null ? ls : Vector3.Scale(par.lossyScale, ls); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return par is null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(lr) * ((par is null ? p : par.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public void Translate(Vector3 translation) { position += TransformDirection(translation); }

        public Transform root { get { var t = this; while (!(t.par is null)) t = t.par; return t; } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= kids.Count) throw new UnityException("Transform child out of bounds");
            return kids[index];
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var s in n.Split('/'))
            {
                Transform f = null;
                foreach (var k in t.kids) if (k.go.name == s) { f = k; break; }
                if (f is null) return null;
                t = f;
            }
            return t;
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetSiblingIndex(int index)
        {
            // SetSiblingIndex does nothing on a root transform, and GetSiblingIndex returns 0 for
            // every root. Unity, by contrast, keeps an order among a scene's root objects and
            // moves and reports each root within it.
            if (par is null) return;
            par.kids.Remove(this);
            par.kids.Insert(Math.Max(0, Math.Min(index, par.kids.Count)), this);
        }
        public int GetSiblingIndex() { return par is null ? 0 : par.kids.IndexOf(this); }
        /// <summary>
        /// This enumerates a copy of the child list taken when enumeration starts, so children
        /// added, removed or reparented during a foreach do not change the iteration. Unity walks
        /// the live child list by index, where such changes shift or skip children.
        /// </summary>
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f), size = new Vector2(100f, 100f);

        public Vector2 anchorMin { get { return amin; } set { var a = anchoredPosition; amin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get { return amax; } set { var a = anchoredPosition; amax = value; anchoredPosition = a; } }
        public Vector2 pivot { get { return piv; } set { var a = anchoredPosition; piv = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get { return size; } set { size = value; } }

        Rect ParentRect()
        {
            var r = par as RectTransform;
            return !(r is null) ? r.rect : new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
        }
        public Rect rect
        {
            get
            {
                var p = ParentRect();
                float w = p.width * (amax.x - amin.x) + size.x, h = p.height * (amax.y - amin.y) + size.y;
                return new Rect(-piv.x * w, -piv.y * h, w, h);
            }
        }
        Vector2 AnchorRef()
        {
            var p = ParentRect();
            return new Vector2(p.x + p.width * (amin.x + (amax.x - amin.x) * piv.x), p.y + p.height * (amin.y + (amax.y - amin.y) * piv.y));
        }
        public Vector2 anchoredPosition
        {
            get { var r = AnchorRef(); return new Vector2(lp.x - r.x, lp.y - r.y); }
            set { var r = AnchorRef(); lp = new Vector3(r.x + value.x, r.y + value.y, lp.z); }
        }
        public Vector2 offsetMin
        {
            get { var a = anchoredPosition; return new Vector2(a.x - size.x * piv.x, a.y - size.y * piv.y); }
            set
            {
                var o = offsetMin; var a = anchoredPosition;
                float dx = value.x - o.x, dy = value.y - o.y;
                size = new Vector2(size.x - dx, size.y - dy);
                anchoredPosition = new Vector2(a.x + dx * (1f - piv.x), a.y + dy * (1f - piv.y));
            }
        }
        public Vector2 offsetMax
        {
            get { var a = anchoredPosition; return new Vector2(a.x + size.x * (1f - piv.x), a.y + size.y * (1f - piv.y)); }
            set
            {
                var o = offsetMax; var a = anchoredPosition;
                float dx = value.x - o.x, dy = value.y - o.y;
                size = new Vector2(size.x + dx, size.y + dy);
                anchoredPosition = new Vector2(a.x + dx * piv.x, a.y + dy * piv.y);
            }
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null array, or one with fewer than four slots, throws here. Unity logs an error
            // and returns without writing anything.
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
