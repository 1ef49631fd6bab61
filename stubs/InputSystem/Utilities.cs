// Stand-in for Unity's Input System: ReadOnlyArray (the list type of bindings, actions, maps and devices).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>A read-only view of an array, as the real Input System hands out its lists.</summary>
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] m_Array;

        /// <summary>
        /// This stub wraps only whole arrays, while Unity's ReadOnlyArray also has a constructor
        /// taking an index and a length to view a slice.
        /// </summary>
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
}
