// Stand-in for Unity's coroutine machinery: Coroutine, YieldInstruction and the Wait* instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, Fixed, EndOfFrame, Www, Nested }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Wait wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal WWW www;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        /// True when the wait is over at this point of the frame (phase = the kind of resume point being run).
        internal bool Ready(Wait phase)
        {
            if (done) return false;
            switch (wait)
            {
                case Wait.Frame: return phase == Wait.Frame && yieldFrame < Time.frameCount;
                // Unlike the Frame case, this does not check yieldFrame. A wait that ends within
                // the frame it was yielded in, such as a zero delay yielded during Update,
                // therefore resumes in that same frame's pass; Unity resumes it no earlier than
                // the next frame.
                case Wait.Seconds: return phase == Wait.Frame && Time.time >= resumeAt;
                case Wait.Www: return phase == Wait.Frame && www.isDone;
                case Wait.Fixed: return phase == Wait.Fixed;
                case Wait.EndOfFrame: return phase == Wait.EndOfFrame;
                default: return false;
            }
        }

        /// Runs the routine up to its next yield (or to its end).
        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed) { Stop(); return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                yieldFrame = Time.frameCount;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine c)
                {
                    if (c.done) continue;
                    wait = Wait.Nested;
                    c.waiters.Add(this);
                    return;
                }
                if (y is WaitForSeconds ws) { wait = Wait.Seconds; resumeAt = Time.time + ws.seconds; }
                else if (y is WaitForFixedUpdate) wait = Wait.Fixed;
                else if (y is WaitForEndOfFrame) wait = Wait.EndOfFrame;
                else if (y is WWW w) { wait = Wait.Www; www = w; }
                else wait = Wait.Frame;
                return;
            }
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            wait = Wait.None;
            EngineHost.coroutines.Remove(this);
            foreach (var w in waiters.ToArray())
                if (!w.done) w.Step();
            waiters.Clear();
        }
    }
}
