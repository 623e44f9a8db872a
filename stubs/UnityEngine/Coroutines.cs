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

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // Resumed each frame after Update while keepWaiting is true (runs as a nested coroutine).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, FixedUpdate, EndOfFrame, Child }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal Wait wait;
        int frame;
        float until = float.NegativeInfinity;
        bool realtime;
        float fixedMark;
        AsyncOperation operation;
        Coroutine child;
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
                    return (realtime ? Time.realtimeSinceStartup : Time.time) >= until - 1e-5f;
                case Wait.FixedUpdate:
                    return Time.fixedTime > fixedMark;
                case Wait.EndOfFrame:
                    return Time.frameCount > frame;
                default:
                    return false;
            }
        }

        internal void Stop()
        {
            done = true;
            if (child != null)
                child.Stop();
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
                    {
                        w.child = null;
                        w.Advance();
                    }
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
            realtime = false;
            operation = null;
            if (y is WaitForSeconds ws)
                until = Time.time + ws.seconds;
            else if (y is WaitForSecondsRealtime wr)
            {
                realtime = true;
                until = Time.realtimeSinceStartup + wr.waitTime;
            }
            else if (y is WaitForEndOfFrame)
            {
                wait = Wait.EndOfFrame;
                if (Engine.inFrame && !Engine.inEndOfFrame)
                    frame--;
            }
            else if (y is WaitForFixedUpdate)
            {
                wait = Wait.FixedUpdate;
                fixedMark = Time.fixedTime;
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
                child = sub;
                wait = Wait.Child;
                sub.waiters.Add(this);
                Engine.coroutines.Add(sub);
                sub.Advance();
            }
        }
    }
}
