// Stand-in for Unity's coroutines and yield instructions (UnityEngine), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    // Checked like a nested routine: the coroutine goes on once keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.UnscaledNow + waitTime;
                if (Time.UnscaledNow + Time.Eps < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        // Running coroutines in start order.
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame;
        double until;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            all.Add(c);
            c.Advance();
            return c;
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            all.Remove(this);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = all.Count - 1; i >= 0; i--)
                if (ReferenceEquals(all[i].owner, owner)) all[i].Stop();
        }

        // Runs until the next yield that waits; a yielded IEnumerator runs nested at once.
        void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more = false;
                if (!Engine.Try(() => more = top.MoveNext())) { Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) until = Time.Now + w.seconds;
                return;
            }
        }

        // After Update: null and other objects wait one frame; WaitForSeconds on scaled time.
        internal static void ResumeFrameWaits()
        {
            foreach (var c in all.ToArray())
            {
                if (c.done || c.waitFrame >= Time.frameCount || c.wait is WaitForEndOfFrame || c.wait is WaitForFixedUpdate) continue;
                if (c.wait is WaitForSeconds && Time.timeD + Time.Eps < c.until) continue;
                if (c.wait is Coroutine o && !o.done) continue;
                if (c.wait is AsyncOperation a && !a.isDone) continue;
                c.Advance();
            }
        }

        internal static void Resume<T>()
        {
            foreach (var c in all.ToArray())
                if (!c.done && c.wait is T) c.Advance();
        }
    }
}
