// Stand-in for the Unity engine: coroutines and yield instructions (null, WaitForSeconds, WaitUntil, nested, AsyncOperation, end of frame), and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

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

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntilTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntilTime < 0f)
                {
                    waitUntilTime = Time.realtimeSinceStartup + waitTime;
                }
                bool wait = Time.realtimeSinceStartup < waitUntilTime;
                if (!wait)
                {
                    Reset();
                }
                return wait;
            }
        }

        public override void Reset()
        {
            waitUntilTime = -1f;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;
        internal bool done;
        internal float progressValue;

        public bool isDone => done;

        /// <summary>
        /// progress here never reads allowSceneActivation, whereas in Unity a scene load with
        /// allowSceneActivation false holds its progress at 0.9.
        /// </summary>
        public float progress => done ? 1f : progressValue;

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised when the operation completes; a handler added afterwards is called at once, as in Unity.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done)
                {
                    value?.Invoke(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove => completedHandlers -= value;
        }

        internal void Complete()
        {
            if (done)
            {
                return;
            }
            done = true;
            progressValue = 1f;
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            try
            {
                handlers?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object waitFor;
        internal int yieldFrame;
        internal long yieldStamp;
        internal float resumeTime;
        internal bool nested;
        internal bool done;
        internal List<Coroutine> waiters;

        internal Coroutine()
        {
        }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static long stamp;

        internal enum Phase
        {
            Update,
            FixedUpdate,
            EndOfFrame
        }

        public static void Clear()
        {
            running.Clear();
            stamp = 0;
        }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            if (co.done)
            {
                return;
            }
            if (!co.owner || !co.owner.gameObject.activeInHierarchy)
            {
                Stop(co);
                return;
            }
            bool moved;
            try
            {
                moved = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, co.owner);
                Finish(co);
                return;
            }
            if (co.done)
            {
                return;
            }
            if (!moved)
            {
                Finish(co);
                return;
            }
            object y = co.routine.Current;
            co.waitFor = y;
            co.yieldFrame = Time.frameCount;
            co.yieldStamp = stamp;
            switch (y)
            {
                case WaitForSeconds wait:
                    co.resumeTime = Time.time + wait.seconds;
                    break;
                case Coroutine other:
                    if (other.done)
                    {
                        co.waitFor = null;
                    }
                    else
                    {
                        (other.waiters ??= new List<Coroutine>()).Add(co);
                    }
                    break;
                case IEnumerator inner:
                    var child = new Coroutine { owner = co.owner, routine = inner, nested = true };
                    co.waitFor = child;
                    child.waiters = new List<Coroutine> { co };
                    running.Add(child);
                    Advance(child);
                    break;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            List<Coroutine> waiters = co.waiters;
            co.waiters = null;
            if (waiters == null)
            {
                return;
            }
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.done && ReferenceEquals(waiter.waitFor, co))
                {
                    Advance(waiter);
                }
            }
        }

        public static void Stop(Coroutine co)
        {
            if (co == null || co.done)
            {
                return;
            }
            co.done = true;
            if (co.waitFor is Coroutine child && child.nested)
            {
                Stop(child);
            }
        }

        public static void StopAll(MonoBehaviour owner)
        {
            for (int i = 0; i < running.Count; i++)
            {
                if (ReferenceEquals(running[i].owner, owner))
                {
                    running[i].done = true;
                }
            }
        }

        /// <summary>Resumes the coroutines whose wait ends in this phase of the frame.</summary>
        public static void Run(Phase phase)
        {
            stamp++;
            running.RemoveAll(c => c.done);
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    Stop(co);
                    continue;
                }
                if (Ready(co, phase))
                {
                    Advance(co);
                }
            }
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            object y = co.waitFor;
            switch (phase)
            {
                case Phase.FixedUpdate:
                    return y is WaitForFixedUpdate && co.yieldStamp < stamp;
                case Phase.EndOfFrame:
                    return y is WaitForEndOfFrame && co.yieldStamp < stamp;
            }
            if (co.yieldFrame >= Time.frameCount)
            {
                return false;
            }
            switch (y)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.time >= co.resumeTime;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine _:
                case WaitForFixedUpdate _:
                case WaitForEndOfFrame _:
                    return false;
                default:
                    return true;
            }
        }
    }

    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float rate;
            public int frame;
            public bool cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        public static void Clear() => entries.Clear();

        public static void Add(MonoBehaviour target, string methodName, float time, float repeatRate)
        {
            if (Messages.Find(target.GetType(), methodName) == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            entries.Add(new Entry { target = target, method = methodName, due = Time.time + Math.Max(0f, time), rate = repeatRate, frame = Time.frameCount });
        }

        public static void Cancel(MonoBehaviour target, string methodName)
        {
            foreach (Entry e in entries)
            {
                if (ReferenceEquals(e.target, target) && (methodName == null || e.method == methodName))
                {
                    e.cancelled = true;
                }
            }
        }

        public static void Run()
        {
            entries.RemoveAll(e => e.cancelled || !e.target);
            foreach (Entry e in entries.ToArray())
            {
                if (e.cancelled || !e.target || e.frame >= Time.frameCount || Time.time < e.due)
                {
                    continue;
                }
                if (e.rate >= 0f)
                {
                    e.due += Math.Max(e.rate, 1e-5f);
                    e.frame = Time.frameCount;
                }
                else
                {
                    e.cancelled = true;
                }
                MethodInfo m = Messages.Find(e.target.GetType(), e.method);
                Messages.Call(m, e.target);
            }
        }
    }
}
