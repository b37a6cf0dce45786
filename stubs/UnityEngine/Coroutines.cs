// Stand-in for the Unity engine's coroutines and yield instructions: Coroutine, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, CustomYieldInstruction and AsyncOperation.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield that holds the coroutine while keepWaiting is true (checked each frame).</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>Waits in unscaled time, so it runs on while Time.timeScale is 0.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    /// <summary>Work that finishes on a later frame (here, a scene load).</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what
    /// the top one waits for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        object waitingFor;
        int yieldFrame;
        float resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>Whether the current wait is over (during the update or end-of-frame pass).</summary>
        internal bool Ready(bool endOfFrame)
        {
            object w = waitingFor;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame && Time.frameCount >= yieldFrame;
            }
            if (endOfFrame || Time.frameCount <= yieldFrame)
            {
                return false;
            }
            switch (w)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= resumeTime;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return true;
            }
        }

        /// <summary>Runs the coroutine until its next yield or its end.</summary>
        internal void Advance()
        {
            while (!done)
            {
                if (!owner || !owner.gameObject.Live)
                {
                    Stop();
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more = false;
                Engine.Guard(() => more = top.MoveNext());
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;   // the enclosing routine goes on at once
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = y;
                yieldFrame = Time.frameCount;
                if (y is WaitForSeconds wait)
                {
                    resumeTime = Time.time + wait.seconds;
                }
                return;
            }
        }
    }
}
