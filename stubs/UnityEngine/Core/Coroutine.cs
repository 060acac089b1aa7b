// Stand-in for UnityEngine coroutines (engine not available here): Coroutine, yield instructions, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float s;
        public WaitForSeconds(float seconds) { s = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress here is only ever 0 or 1, following isDone, whereas Unity reports intermediate
        /// fractions while the operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string nm;
        internal readonly Stack<IEnumerator> st = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal bool inEnd, done;
        internal double until;

        internal Coroutine() { }

        internal void Step()
        {
            while (!done && st.Count > 0)
            {
                var e = st.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Debug.LogException(x); break; }
                if (!more) { st.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator n) { st.Push(n); continue; }
                wait = y; frame = Time.frameCount; inEnd = EngineHost.InEnd;
                if (y is WaitForSeconds w) until = Time.t + w.s;
                return;
            }
            done = true;
        }

        internal bool Ready(bool end)
        {
            if (wait is WaitForEndOfFrame) return end && (frame < Time.frameCount || !inEnd);
            if (end || frame >= Time.frameCount) return false;
            if (wait is WaitForSeconds) return Time.t >= until - 1e-6;
            if (wait is Coroutine c) return c.done;
            if (wait is AsyncOperation a) return a.isDone;
            return true;
        }
    }
}
