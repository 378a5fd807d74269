using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace ElnoVan
{
    /// <summary>
    /// A queue that supports random access as well as queue access.
    /// </summary>
    /// <typeparam name="T">The type of the data being stored</typeparam>
    /// <remarks>This is like a list in that it allows random access, but it is implemented internally as a queue,
    /// so removing items from the beginning is efficient as opposed to a list. It does require more memory than this
    /// list implementation though.</remarks>
    public partial class RandomAccessQueue<T> : IList<T>, IList
    {
        /// <summary>
        /// Circular buffer. Public index 0 lives at m_array[m_startIndex], and items run toward the
        /// end of the array, then continue from slot 0.
        /// </summary>
        private T[] m_array;
        private int m_startIndex;
        private int m_count;
        /// <summary>
        /// Number of public indices that fit before the array end is reached. Every path keeps
        /// m_wrapIndex == m_array.Length - m_startIndex. For example, with length 17 and start 15
        /// the wrap index is 2.
        /// </summary>
        private int m_wrapIndex;
        /// <summary>
        /// Every mutation bumps this counter so a live enumerator can detect changes. It is
        /// excluded from serialization because only live enumerators use it.
        /// </summary>
        [NonSerialized]
        private int m_modifyIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="RandomAccessQueue&lt;T&gt;"/> class.
        /// </summary>
        [DebuggerStepThrough]
        public RandomAccessQueue()
            : this(16)
        { }
        private object m_lockObject = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="RandomAccessQueue&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        [DebuggerStepThrough]
        public RandomAccessQueue(int capacity)
        {
            // One extra slot is kept, so Count never exceeds m_array.Length - 1. This means the
            // slot after the last item never coincides with m_startIndex unless the queue is
            // empty, which is what lets Enqueue, Insert and the enumerator use "array index of
            // Count" as a free end marker.
            m_array = new T[capacity + 1];
            m_wrapIndex = m_array.Length;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RandomAccessQueue&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public RandomAccessQueue(IEnumerable<T> collection)
            : this()
        {
            foreach (T item in collection)
                Enqueue(item);
        }

        /// <summary>
        /// Gets or sets the capacity of the internal structure.
        /// </summary>
        /// <value>The capacity of the queue.</value>
        public int Capacity
        {
            [DebuggerStepThrough]
            get { return m_array.Length - 1; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "value < 0");
                // The limit leaves room for the extra slot, so value + 1 cannot overflow.
                if (value >= int.MaxValue - 2)
                    //We add 1 to the size for simplicity checking.
                    throw new ArgumentOutOfRangeException("value", "value is beyond the max capacity");

                lock (m_lockObject)
                {
                    // Asking for the current capacity is a no-op and does not invalidate
                    // enumerators.
                    if (m_array.Length == value + 1)
                        return;

                    //Don't allow lowering the size
                    if (m_count > value)
                        throw new ArgumentOutOfRangeException("value", "Capacity was less than the current size.");

                    m_modifyIndex++;
                    T[] array = new T[value + 1];
                    // CopyTo has to run before the fields are reset, because it reads the old
                    // m_startIndex and m_wrapIndex to unroll the wrapped items into order. It
                    // takes m_lockObject again, which Monitor allows on the thread already holding
                    // it.
                    CopyTo(array, 0);
                    m_startIndex = 0; //We've been compressed into the original array, so the start is 0
                    m_wrapIndex = array.Length; //We've been compressed into the original array, so the wrap is past the end
                    m_array = array;
                    //We don't set the count, it should be the same, even though 
                    //our internal structure ended up a bit different
                }
            }
        }

        /// <summary>
        /// Dequeues the next item and removes it from the queue.
        /// </summary>
        /// <returns>The dequeued item</returns>
        public T Dequeue()
        {
            lock (m_lockObject)
            {
                if (m_count == 0)
                    throw new InvalidOperationException("Queue empty.");

                m_modifyIndex++;
                // The item is read before m_startIndex moves. The vacated slot is only left
                // outside the counted range.
                T toDequeue = m_array[m_startIndex];
                m_startIndex++;
                // Keeps the m_wrapIndex invariant. When it reaches 0 the start has stepped past
                // the last slot, so both values return to the front of the array.
                m_wrapIndex--;
                if (m_wrapIndex == 0)
                {
                    //We've wrapped to the end of the array, so now wrap to the beginning
                    m_startIndex = 0;
                    m_wrapIndex = m_array.Length;
                }
                m_count--;
                return toDequeue;
            }
        }

        /// <summary>
        /// Adds a new item to the end of the queue.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Enqueue(T item)
        {
            lock (m_lockObject)
            {
                AdjustCapacityForAdd_Unlocked();
                m_modifyIndex++;
                // Public index m_count is one past the last item. After
                // AdjustCapacityForAdd_Unlocked that slot is free, and the unchecked lookup is
                // needed because the checked one rejects index == Count.
                m_array[GetArrayIndexForPublicIndex_Unlocked_Unchecked(m_count)] = item;
                m_count++;
            }
        }

        /// <summary>
        /// Looks at the item waiting to be dequeued without removing it from the queue.
        /// </summary>
        /// <returns>The item that would be dequeued next</returns>
        public T Peek()
        {
            lock (m_lockObject)
            {
                if (m_count == 0)
                    throw new InvalidOperationException("Queue empty.");

                return m_array[m_startIndex];
            }
        }

        //Assumes that we are locked
        private void AdjustCapacityForAdd_Unlocked()
        {
            if (m_count == int.MaxValue - 1)
                throw new InvalidOperationException("Queue has the maximum possible entries");
            // Setting Capacity below takes m_lockObject again from the thread that already holds
            // it.
            m_modifyIndex++;

            //Last element is index Capacity - 1, because one element is just bumper storage to make things easier
            if (m_count == Capacity)
            {
                // The else branch doubles the capacity, for example 16 becomes 32. Math.Max lifts
                // a capacity of 0 to 1, because 0 << 1 stays 0.
                if (m_count >= int.MaxValue / 2)
                    Capacity = int.MaxValue - 1;
                else
                    Capacity = Math.Max(Capacity << 1, 1); //Double the size
            }
        }

        private int GetArrayIndexForPublicIndex_Unlocked(int index)
        {
            if (index >= m_count)
                throw new ArgumentOutOfRangeException("index", "index >= Count");
            if (index < 0)
                throw new ArgumentOutOfRangeException("index", "index < 0");

            return GetArrayIndexForPublicIndex_Unlocked_Unchecked(index);
        }

        /// <summary>
        /// Maps public to array index without bounds checks. For example, with length 17, start 15
        /// and wrap 2, public index 3 maps to 3 - 17 + 15 = 1.
        /// </summary>
        private int GetArrayIndexForPublicIndex_Unlocked_Unchecked(int index)
        {
            if (index >= m_wrapIndex)
                index -= m_array.Length;

            return index + m_startIndex;
        }

        private int GetPublicIndexForArrayIndex_Unlocked(int index)
        {
            index -= m_startIndex;
            if (index < 0)
                index += m_array.Length;
            return index;
        }

        #region IList<T> Members

        /// <summary>
        /// Inserts an item to the queue at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        public void Insert(int index, T item)
        {
            lock (m_lockObject)
            {
                AdjustCapacityForAdd_Unlocked();

                //We insert by shuffling each element from the insertion point that we want up one element
                int from = index == m_count ? GetArrayIndexForPublicIndex_Unlocked_Unchecked(index) : GetArrayIndexForPublicIndex_Unlocked(index);
                int to = GetArrayIndexForPublicIndex_Unlocked_Unchecked(m_count);
                int stop = to;
                m_modifyIndex++;
                // Walks backward from the free end slot, moving each item up one place and
                // wrapping from slot 0 to the last slot, until the gap reaches the insertion
                // point.
                while (to != from)
                {
                    if ((stop = stop - 1) < 0)
                        stop = m_array.Length - 1;
                    m_array[to] = m_array[stop];
                    to = stop;
                }
                m_array[from] = item;
                m_count++;
            }
        }

        /// <summary>
        /// RemoveAt(Int32) Removes the item at index from the queue.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            lock (m_lockObject)
            {
                int to = GetArrayIndexForPublicIndex_Unlocked(index);
                int from = to;
                // Array index of the current last item. The shift ends there, leaving that slot
                // outside the counted range.
                int stop = GetArrayIndexForPublicIndex_Unlocked_Unchecked(m_count - 1); //Stop 1 before copying the last element

                m_modifyIndex++;
                // Moves each item after the removed one down one place, wrapping from the last
                // slot to 0.
                while (to != stop)
                {
                    if (++from == m_array.Length)
                        from = 0;
                    m_array[to] = m_array[from];
                    to = from;
                }
                m_count--;
            }
        }


        /// <summary>
        /// Gets or sets the <typeparamref name="T"/> at the specified index.
        /// </summary>
        /// <value>Gets the element at the specified index.</value>
        public T this[int index]
        {
            get { lock (m_lockObject) return m_array[GetArrayIndexForPublicIndex_Unlocked(index)]; }
            set { lock (m_lockObject) m_array[GetArrayIndexForPublicIndex_Unlocked(index)] = value; }
        }

        #endregion


        #region ICollection<T> Members
        /// <summary>
        /// Adds the specified item to the end of the queue.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
        public void Add(T item)
        {
            Enqueue(item);
        }

        /// <summary>
        /// Clears all the items from the queue.
        /// </summary>
        public void Clear()
        {
            lock (m_lockObject)
            {
                m_modifyIndex++;
                m_startIndex = 0;
                m_count = 0;
                m_wrapIndex = m_array.Length;
            }
        }

        /// <summary>
        /// Determines whether the sequence contains a specific item.
        /// </summary>
        /// <param name="item">The item to find.</param>
        /// <returns>true if the item is found; otherwise false.</returns>
        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Gets the index of the first item equal to the given one, or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            // Equality uses EqualityComparer<T>.Default, so overridden Equals or IEquatable<T>
            // decide matches.
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            lock (m_lockObject)
            {
                for (int i = 0; i < m_count; i++)
                {
                    // The indexer takes the same lock again and bounds-checks every index.
                    if (comparer.Equals(this[i], item))
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Copies the items in the sequence to the given array.
        /// </summary>
        /// <param name="array">The array to copy to.</param>
        /// <param name="arrayIndex">Index in the array to start copying.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (m_lockObject)
            {
                // The first run is the items before the array end, and the rest wrap from slot 0.
                // For example, with length 17, start 15 and count 5, two items are copied from 15,
                // then three from 0.
                int begin = Math.Min(m_count, m_wrapIndex);
                Array.Copy(m_array, m_startIndex, array, arrayIndex, begin);
                if (m_count > begin)
                    Array.Copy(m_array, 0, array, begin + arrayIndex, m_count - begin);
            }
        }

        /// <summary>
        /// Gets the number of items in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
        /// </summary>
        /// <value></value>
        /// <returns>The number of items contained in the ICollection is the sequence.</returns>
        public int Count
        {
            get { return m_count; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:System.Collections.Generic.ICollection`1"></see> is read only.
        /// </summary>
        /// <returns>true if the ICollection is read-only; otherwise, false.</returns>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes the specified item from the sequence.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
        /// <returns>true if item was found in the <see cref="T:System.Collections.Generic.ICollection`1"></see>; otherwise, false.</returns>
        public bool Remove(T item)
        {
            lock (m_lockObject)
            {
                // The lock is held across the search and the removal, so the found index cannot
                // shift in between.
                int index = IndexOf(item);
                if (index < 0)
                    return false;

                RemoveAt(index);
                return true;
            }
        }
        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A IEnumerator object that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            int startModify = m_modifyIndex;
            int end = GetArrayIndexForPublicIndex_Unlocked_Unchecked(m_count);

            int index = m_startIndex;
            while (index != end)
            {
                if (index == m_array.Length)
                    index = 0;

                T current;
                lock (m_lockObject)
                {
                    // Any mutation since enumeration began makes the next step throw.
                    if (startModify != m_modifyIndex)
                        throw new InvalidOperationException("Collection modified");
                    current = m_array[index];
                }
                // The item is yielded outside the lock, so the caller's loop body never runs while
                // holding it.
                yield return current;
                if (++index == m_array.Length)
                    index = 0;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IList Members

        int IList.Add(object value)
        {
            // `is T` is false for null, so the non-generic members reject null with
            // ArgumentException even when T is a reference type.
            if (!(value is T))
                throw new ArgumentException("value is not " + typeof(T).Name, "value");

            lock (m_lockObject)
            {
                Add((T)value);
                // Read under the same lock as the add, so it is the index of the item just added.
                return m_count - 1;
            }
        }

        bool IList.Contains(object value)
        {
            if (!(value is T))
                throw new ArgumentException("value is not " + typeof(T).Name, "value");

            return Contains((T)value);
        }

        int IList.IndexOf(object value)
        {
            if (!(value is T))
                throw new ArgumentException("value is not " + typeof(T).Name, "value");

            return IndexOf((T)value);
        }

        void IList.Insert(int index, object value)
        {
            if (!(value is T))
                throw new ArgumentException("value is not " + typeof(T).Name, "value");

            Insert(index, (T)value);
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        void IList.Remove(object value)
        {
            if (!(value is T))
                throw new ArgumentException("value is not " + typeof(T).Name, "value");

            Remove((T)value);
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set
            {
                if (!(value is T))
                    throw new ArgumentException("value is not " + typeof(T).Name, "value");

                this[index] = (T)value;
            }
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            // Only arrays that are T[] are accepted. Other element types are rejected rather than
            // converted.
            if (!(array is T[]))
                throw new ArgumentException("array is not a collection of " + typeof(T).Name, "array");

            CopyTo((T[])array, index);
        }

        /// <summary>
        /// Gets a value indicating whether access to the queue is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the object used to synchronize access to the queue.
        /// </summary>
        public object SyncRoot
        {
            // The members shown lock this same object, so callers can lock SyncRoot to make
            // several calls atomic.
            get { return m_lockObject; }
        }

        #endregion
    }
}
