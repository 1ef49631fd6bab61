// Stand-in for the Unity engine: UnityEvent and UnityAction, events that keep their runtime listeners and invoke them in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Base of the events: a list of listeners; no persistent (inspector) listeners exist here.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private protected readonly List<Delegate> listeners = new List<Delegate>();

        private protected void Add(Delegate call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        private protected Delegate[] Snapshot() => listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
