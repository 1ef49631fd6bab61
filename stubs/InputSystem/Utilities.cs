// Stand-in for Unity's Input System: ReadOnlyArray (the list type of bindings, actions, maps and devices) and the small observable helpers of InputSystem.onAnyButtonPress.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>A read-only view of an array, as the real Input System hands out its lists.</summary>
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] m_Array;

        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
        }

        internal ReadOnlyArray(IEnumerable<TValue> values)
        {
            m_Array = new List<TValue>(values).ToArray();
        }

        public int Count => m_Array?.Length ?? 0;

        public TValue this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                return m_Array[index];
            }
        }

        public int IndexOf(Predicate<TValue> predicate)
        {
            for (int i = 0; i < Count; i++)
            {
                if (predicate(m_Array[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public TValue[] ToArray() => m_Array == null ? new TValue[0] : (TValue[])m_Array.Clone();

        public Enumerator GetEnumerator() => new Enumerator(m_Array);

        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator() => ((IEnumerable<TValue>)(m_Array ?? new TValue[0])).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable<TValue>)this).GetEnumerator();

        public static implicit operator ReadOnlyArray<TValue>(TValue[] array) => new ReadOnlyArray<TValue>(array);

        public struct Enumerator : IEnumerator<TValue>
        {
            private readonly TValue[] m_Array;
            private int m_Index;

            internal Enumerator(TValue[] array)
            {
                m_Array = array;
                m_Index = -1;
            }

            public TValue Current => m_Array[m_Index];

            object IEnumerator.Current => Current;

            public bool MoveNext() => m_Array != null && ++m_Index < m_Array.Length;

            public void Reset() => m_Index = -1;

            public void Dispose()
            {
            }
        }
    }

    /// <summary>The observable helpers the real package offers for IObservable sources.</summary>
    public static class Observable
    {
        public static IObservable<TValue> Where<TValue>(this IObservable<TValue> source, Func<TValue, bool> predicate)
            => new Relay<TValue>(source, predicate, false);

        public static IDisposable Call<TValue>(this IObservable<TValue> source, Action<TValue> action)
            => source.Subscribe(new ActionObserver<TValue>(action));

        public static IDisposable CallOnce<TValue>(this IObservable<TValue> source, Action<TValue> action)
            => new Relay<TValue>(source, null, true).Subscribe(new ActionObserver<TValue>(action));

        private sealed class ActionObserver<TValue> : IObserver<TValue>
        {
            private readonly Action<TValue> m_Action;
            public ActionObserver(Action<TValue> action) => m_Action = action;
            public void OnNext(TValue value) => m_Action?.Invoke(value);
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        private sealed class Relay<TValue> : IObservable<TValue>
        {
            private readonly IObservable<TValue> m_Source;
            private readonly Func<TValue, bool> m_Predicate;
            private readonly bool m_Once;

            public Relay(IObservable<TValue> source, Func<TValue, bool> predicate, bool once)
            {
                m_Source = source;
                m_Predicate = predicate;
                m_Once = once;
            }

            public IDisposable Subscribe(IObserver<TValue> observer)
            {
                IDisposable subscription = null;
                bool done = false;
                subscription = m_Source.Subscribe(new ActionObserver<TValue>(value =>
                {
                    if (done || (m_Predicate != null && !m_Predicate(value)))
                    {
                        return;
                    }
                    if (m_Once)
                    {
                        done = true;
                        subscription?.Dispose();
                    }
                    observer.OnNext(value);
                }));
                return subscription;
            }
        }
    }
}
