// Stands in for the engine's coroutines and yield instructions (null or a number, WaitForSeconds, WaitForSecondsRealtime,
// WaitForEndOfFrame, a nested IEnumerator or Coroutine, an AsyncOperation).
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float _s; public WaitForSeconds(float seconds) { _s = seconds; } }
    /// <summary>
    /// Unity's WaitForSecondsRealtime is a CustomYieldInstruction with a settable waitTime; here it
    /// is a plain YieldInstruction whose time is fixed when it is made.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal readonly float _s; public WaitForSecondsRealtime(float time) { _s = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done, _endOfFrame;
        internal int _yieldFrame;
        internal Func<bool> _wait;     // null: the next frame
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_all = new List<Coroutine>();
        internal static void Reset() => s_all.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // A null routine gives null here, while Unity throws a NullReferenceException.
            if (routine == null) return null;
            if (owner._destroyed || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _routine = routine };
            co._stack.Push(routine);
            s_all.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co) { if (co != null) End(co); }
        internal static void StopAll(MonoBehaviour owner) { foreach (var co in s_all.ToArray()) if (co._owner == (object)owner) End(co); }
        static void End(Coroutine co) { co._done = true; s_all.Remove(co); }

        /// Runs the coroutine until its next yield, through nested enumerators.
        static void Step(Coroutine co)
        {
            co._wait = null; co._endOfFrame = false;
            while (!co._done)
            {
                var top = co._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); End(co); return; }
                if (co._done) return;
                if (!more)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) { End(co); return; }
                    continue;
                }
                var y = top.Current;
                co._yieldFrame = Time._frameCount;
                switch (y)
                {
                    case IEnumerator e: co._stack.Push(e); continue;
                    case WaitForSeconds w: { double until = Time._time + w._s; co._wait = () => Time._time >= until; break; }
                    case WaitForSecondsRealtime w: { double until = Time._unscaledTime + w._s; co._wait = () => Time._unscaledTime >= until; break; }
                    case WaitForEndOfFrame: co._endOfFrame = true; break;
                    case Coroutine other: co._wait = () => other._done; break;
                    case AsyncOperation op: co._wait = () => op.isDone; break;
                }
                return;
            }
        }

        /// After Update: every coroutine whose wait is over, yielded before this frame, goes on.
        internal static void RunFrame()
        {
            foreach (var co in s_all.ToArray())
            {
                if (co._done || co._endOfFrame || co._yieldFrame >= Time._frameCount) continue;
                if (co._wait != null && !co._wait()) continue;
                Step(co);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (var co in s_all.ToArray())
                if (!co._done && co._endOfFrame) Step(co);
        }
    }
}
