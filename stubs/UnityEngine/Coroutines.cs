// Stand-in for Unity's coroutine types (YieldInstruction, WaitFor*, Coroutine), stepped by Engine's frame phases.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, EndOfFrame, Child }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal Wait wait;
        int frame;
        float until = float.NegativeInfinity;
        AsyncOperation operation;
        readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready()
        {
            switch (wait)
            {
                case Wait.Frame:
                    if (Time.frameCount <= frame)
                        return false;
                    if (operation != null)
                        return operation.isDone;
                    return Time.time >= until - 1e-5f;
                case Wait.EndOfFrame:
                    return Time.frameCount > frame;
                default:
                    return false;
            }
        }

        internal void Advance()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (done)
                return;
            if (!more)
            {
                done = true;
                foreach (Coroutine w in waiters.ToArray())
                    if (!w.done && w.wait == Wait.Child)
                        w.Advance();
                waiters.Clear();
                return;
            }
            Interpret(routine.Current);
        }

        void Interpret(object y)
        {
            wait = Wait.Frame;
            frame = Time.frameCount;
            until = float.NegativeInfinity;
            operation = null;
            if (y is WaitForSeconds ws)
                until = Time.time + ws.seconds;
            else if (y is WaitForEndOfFrame)
            {
                wait = Wait.EndOfFrame;
                if (Engine.inFrame && !Engine.inEndOfFrame)
                    frame--;
            }
            else if (y is AsyncOperation op)
                operation = op;
            else if (y is Coroutine co && !co.done)
            {
                wait = Wait.Child;
                co.waiters.Add(this);
            }
            else if (y is IEnumerator nested)
            {
                Coroutine sub = new Coroutine(owner, nested);
                wait = Wait.Child;
                sub.waiters.Add(this);
                Engine.coroutines.Add(sub);
                sub.Advance();
            }
        }
    }
}
