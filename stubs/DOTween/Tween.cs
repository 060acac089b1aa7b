// Replacement for DOTween (DG.Tweening, not available here), written from the game's calls: tweens that interpolate
// on game time each frame, driven by EngineHost.TweenUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Core.Enums
{
    // The game only names this namespace in a using.
    public enum UpdateNotice { None }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    // A tween starts at the first update after its creation and its delay, reading its start value then; it is
    // killed when it completes, when Kill/DOKill is called, or when its target Object is destroyed.
    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed, waited;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;
        internal bool started, killed;

        static readonly List<Tween> running = new List<Tween>();
        static Tween() { EngineHost.TweenUpdate += UpdateAll; }
        internal Tween(object target, float duration) { this.target = target; this.duration = duration; running.Add(this); }

        // Kill(true) completes first, OnComplete included; Kill(false) leaves the value where it is, without OnComplete.
        public void Kill(bool complete = false) { if (killed) return; if (complete) Finish(true); else killed = true; }
        public void Complete() { Complete(true); }
        // Jumps to the end value; OnComplete runs only withCallbacks.
        public void Complete(bool withCallbacks) { if (!killed) Finish(withCallbacks); }
        public bool IsPlaying() { return !killed; }

        bool TargetGone => target is UnityEngine.Object o && o == null;

        void Begin() { if (!started) { started = true; begin(); } }

        void Apply(int loop, float local)
        {
            float f = duration > 0 ? local / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1 - f;
            // The curve is read at f in 0..1 whatever its last key's time, unlike DOTween, which
            // stretches the tween over the curve's own time span, so curves here should end their
            // keys at time 1.
            float p = curve != null ? curve.Evaluate(f) : Eases.Eval(ease, f);
            apply(loopType == LoopType.Incremental ? loop + p : p);
        }

        void Finish(bool callbacks)
        {
            killed = true;
            // A tween with endless loops is still completed here, set to the end of its first
            // loop, unlike DOTween, where Complete has no effect on infinite loops.
            if (!TargetGone) { Begin(); Apply(loops < 0 ? 0 : loops - 1, duration); }
            if (callbacks && onComplete != null)
                try { onComplete(); } catch (Exception e) { Debug.LogException(e); }
        }

        void Step(float dt)
        {
            if (TargetGone) { killed = true; return; }
            if (!started) { waited += dt; if (waited < delay) return; dt = waited - delay; Begin(); }
            elapsed += dt;
            if (duration <= 0 || loops > 0 && elapsed >= duration * loops) { Finish(true); return; }
            int loop = (int)(elapsed / duration);
            Apply(loop, elapsed - loop * duration);
        }

        static void UpdateAll()
        {
            float dt = Time.deltaTime;
            foreach (var t in running.ToArray())
                if (!t.killed)
                    try { t.Step(dt); }
                    catch (Exception e) { t.killed = true; Debug.LogWarning("DOTween: tween killed, its target failed: " + e.Message); }
            running.RemoveAll(t => t.killed);
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in running.ToArray())
                if (!t.killed && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration) : base(target, duration) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        // The curve is evaluated at the tween's normalized time 0..1; a null curve keeps the ease.
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        // loops < 0: for ever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Make(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t));

        internal static Tweener Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T s = default(T);
            return new Tweener(target, duration) { begin = () => s = get(), apply = p => set(lerp(s, end, p)) };
        }

        internal static float F(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 V2(Vector2 a, Vector2 b, float t) => new Vector2(F(a.x, b.x, t), F(a.y, b.y, t));
        internal static Vector3 V3(Vector3 a, Vector3 b, float t) => new Vector3(F(a.x, b.x, t), F(a.y, b.y, t), F(a.z, b.z, t));
        internal static Color C(Color a, Color b, float t) => new Color(F(a.r, b.r, t), F(a.g, b.g, t), F(a.b, b.b, t), F(a.a, b.a, t));
    }
}
