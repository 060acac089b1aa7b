// Stand-in for Unity's player loop (engine not available here): scene load, frames, messages by reflection, coroutines, Invoke, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class Call { internal MonoBehaviour mb; internal string nm; internal double due; }

        internal static readonly List<GameObject> Scene = new List<GameObject>();
        internal static readonly List<Component> Comps = new List<Component>();
        internal static readonly List<KeyValuePair<Object, double>> Doomed = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Call> Invokes = new List<Call>();
        static readonly List<Coroutine> Routines = new List<Coroutine>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
        internal static bool Deferred, InEnd;
        static Collider held;

        public static event Action FrameStarted;
        public static event Action TweenUpdate;
        public static bool QuitRequested { get; private set; }

        public static void BeginScene() { Deferred = true; }
        public static void LoadScene()
        {
            Deferred = false;
            foreach (var c in Comps.ToArray()) UpdateComp(c);
        }

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.Advance();
            Raise(FrameStarted);
            Starts();
            // Unity caps how much fixed-step catch-up a frame may do with Time.maximumDeltaTime;
            // this loop has no cap, so one long deltaTime runs every owed FixedUpdate step in the
            // same frame.
            while (Time.ft + Time.fixedDeltaTime <= Time.t + 1e-6)
            {
                Time.ft += Time.fixedDeltaTime;
                Time.inFixed = true;
                try { Each("FixedUpdate", true); } finally { Time.inFixed = false; }
            }
            Mouse();
            Starts();
            Each("Update", true);
            Resume(false);
            foreach (var c in Invokes.ToArray())
            {
                if (Time.t < c.due - 1e-6 || !Invokes.Remove(c) || c.mb.destroyed) continue;
                if (!Send(c.mb, c.nm)) Debug.LogError("Trying to Invoke method: " + c.mb.GetType().Name + "." + c.nm + " couldn't be called.");
            }
            Raise(TweenUpdate);
            Each("LateUpdate", true);
            InEnd = true;
            try { Resume(true); } finally { InEnd = false; }
            for (int pass = 0; pass < 10; pass++)
            {
                var due = Doomed.FindAll(d => d.Value <= Time.t + 1e-6);
                if (due.Count == 0) break;
                Doomed.RemoveAll(d => d.Value <= Time.t + 1e-6);
                foreach (var d in due) DestroyNow(d.Key);
            }
            Scene.RemoveAll(g => g.destroyed || g.asset);
            Comps.RemoveAll(c => c.destroyed || c.IsAsset);
        }

        public static void DrawGUI()
        {
            GUI.Labels.Clear();
            Each("OnGUI", false);
        }

        public static void Pause(bool paused)
        {
            foreach (var c in Comps.ToArray()) if (c.awoken && !c.destroyed && c.go.activeInHierarchy) Send(c, "OnApplicationPause", paused);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            foreach (var c in Comps.ToArray()) if (c.awoken && !c.destroyed && c.go.activeInHierarchy) Send(c, "OnApplicationQuit");
            // Only a flag is set here and the process keeps running, unlike Unity, where
            // Application.Quit shuts the player down after OnApplicationQuit.
            QuitRequested = true;
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
                try { d(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Starts()
        {
            foreach (var c in Comps.ToArray())
                if (c.enabledSent && !c.started && !c.destroyed) { c.started = true; Send(c, "Start"); }
        }

        static void Each(string method, bool started)
        {
            foreach (var c in Comps.ToArray())
                if (c.enabledSent && !c.destroyed && (c.started || !started)) Send(c, method);
        }

        /// <summary>
        /// Only OnMouseDown, OnMouseDrag and OnMouseUp are produced for mouse button 0; Unity also
        /// sends OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseUpAsButton, which this stub
        /// never sends.
        /// </summary>
        static void Mouse()
        {
            if (Input.GetMouseButtonDown(0))
            {
                held = null;
                var cam = Camera.main;
                RaycastHit hit;
                if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit) && hit.collider != null)
                {
                    held = hit.collider;
                    MouseMsg("OnMouseDown");
                }
            }
            if (held == null) return;
            if (Input.GetMouseButton(0)) MouseMsg("OnMouseDrag");
            if (Input.GetMouseButtonUp(0)) { MouseMsg("OnMouseUp"); held = null; }
        }
        static void MouseMsg(string m)
        {
            var g = held.gameObject;
            if (g.activeInHierarchy) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour) Send(c, m);
        }

        internal static MethodInfo[] Methods(Type t, string name)
        {
            var k = new KeyValuePair<Type, string>(t, name);
            MethodInfo[] r;
            if (Cache.TryGetValue(k, out r)) return r;
            for (var b = t; b != null && b != typeof(Object) && b != typeof(object); b = b.BaseType)
            {
                var l = Array.FindAll(b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                    m => m.Name == name && !m.IsGenericMethodDefinition);
                if (l.Length > 0) { r = l; break; }
            }
            return Cache[k] = r;
        }

        internal static bool Send(object o, string method, object arg = null)
        {
            var ms = Methods(o.GetType(), method);
            if (ms == null) return false;
            MethodInfo m = null;
            foreach (var x in ms)
            {
                int n = x.GetParameters().Length;
                if (n == (arg == null ? 0 : 1)) { m = x; break; }
                if (n <= 1 && m == null) m = x;
            }
            if (m == null) return false;
            try
            {
                var r = m.Invoke(o, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && o is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (Exception x) { Debug.LogException(x is TargetInvocationException && x.InnerException != null ? x.InnerException : x); }
            return true;
        }

        internal static void UpdateComp(Component c)
        {
            var g = c.go;
            if (c.destroyed || g.asset) return;
            if (!Deferred && !c.awoken && g.activeInHierarchy) { c.awoken = true; Send(c, "Awake"); }
            bool want = !c.destroyed && c.awoken && g.activeInHierarchy && (!(c is Behaviour b) || b.en);
            if (want && !c.enabledSent && !Deferred) { c.enabledSent = true; Send(c, "OnEnable"); }
            else if (!want && c.enabledSent) { c.enabledSent = false; Send(c, "OnDisable"); }
            if (c is MonoBehaviour mb && !g.activeInHierarchy) Stop(mb, null);
        }

        internal static void Refresh(GameObject g)
        {
            if (g.asset || g.destroyed) return;
            foreach (var c in g.comps.ToArray()) UpdateComp(c);
            foreach (var k in g.tr.kids.ToArray()) Refresh(k.go);
        }

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e, string nm)
        {
            if (e == null) return null;
            if (mb.IsAsset || mb.destroyed || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var r = new Coroutine { owner = mb, root = e, nm = nm };
            r.st.Push(e);
            Routines.Add(r);
            r.Step();
            return r;
        }

        internal static void Stop(MonoBehaviour mb, Predicate<Coroutine> p)
        {
            foreach (var r in Routines) if (ReferenceEquals(r.owner, mb) && (p == null || p(r))) r.done = true;
        }

        static void Resume(bool end)
        {
            foreach (var r in Routines.ToArray())
            {
                if (r.done) continue;
                if (r.owner.destroyed || !r.owner.go.activeInHierarchy) { r.done = true; continue; }
                if (r.Ready(end)) r.Step();
            }
            Routines.RemoveAll(r => r.done);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Gather(g, all);
                foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c.enabledSent) { c.enabledSent = false; Send(c, "OnDisable"); }
                foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.comps) { c.destroyed = true; if (c is MonoBehaviour mb) Stop(mb, null); }
                }
                g.tr.Attach(null);
            }
            else if (o is Component c)
            {
                if (c.enabledSent) { c.enabledSent = false; Send(c, "OnDisable"); }
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.go.comps.Remove(c);
                if (c is MonoBehaviour mb) Stop(mb, null);
            }
            else o.destroyed = true;
        }
        static void Gather(GameObject g, List<GameObject> all) { all.Add(g); foreach (var k in g.tr.kids) Gather(k.go, all); }
    }
}
