using System;
using System.Collections.Generic;

namespace ElnoVan
{
    /// <summary>
    /// PriorityQueue implementation that allows repetitive entries.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class PriorityQueue<TKey, TValue>
    {
        /// <summary>
        /// Binary Heap. Index 0 will never be used, so indexing is offset by 1
        /// </summary>
        private List<KeyValuePair<TKey,TValue>> m_list;

        /// <summary>
        /// The comparer for the keys in this collection
        /// </summary>
        private IComparer<TKey> m_keyComparer;

        #region Public interface

        /// <summary>
        /// Constructor using default capacity
        /// </summary>
        public PriorityQueue()
            : this(16, Comparer<TKey>.Default)
        {
        }

        /// <summary>
        /// Constructor using default capacity and a custom comparer
        /// </summary>
        /// <param name="equalityComparer">The key comparer to use</param>
        public PriorityQueue(IComparer<TKey> equalityComparer)
            : this(16, equalityComparer)
        {
        }

        /// <summary>
        /// Constructor using custom capacity
        /// </summary>
        /// <param name="capacity">Initial table capacity</param>
        public PriorityQueue(int capacity)
            : this(capacity, Comparer<TKey>.Default)
        {
        }

        /// <summary>
        /// Constructor using custom capacity and a custom comparer
        /// </summary>
        /// <param name="capacity">Initial table capacity</param>
        /// <param name="comparer">The key comparer to use</param>
        public PriorityQueue(int capacity, IComparer<TKey> comparer)
        {
            m_list = new List<KeyValuePair<TKey,TValue>>(capacity);
            // Slot 0 is a placeholder, so node n has children 2n and 2n+1 and parent n/2. Count is
            // therefore one less than the list length.
            m_list.Add(new KeyValuePair<TKey, TValue>());
            m_keyComparer = comparer;
        }

        /// <summary>
        /// Adds a key and associated value to the dictionary
        /// </summary>
        /// <param name="key">The key to add</param>
        /// <param name="value">The value to add</param>
        public void Enqueue(TKey key, TValue value)
        {
            KeyValuePair<TKey, TValue> node = new KeyValuePair<TKey,TValue>(key, value);
            int index = m_list.Count;
            m_list.Add(node);
            int parent = index / 2;

            // Sift up while the new key is strictly smaller than its parent. Equal keys stop the
            // loop, so duplicates do not move past each other.
            while (index != 1 && m_keyComparer.Compare(m_list[index].Key, m_list[parent].Key) < 0)
            {
                node = m_list[parent];
                m_list[parent] = m_list[index];
                m_list[index] = node;
                index = parent;
                parent /= 2;
            }
        }

        /// <summary>
        /// Returns the key/value pair at the top of this list (without removing it)
        /// </summary>
        /// <returns>The lowest key and it's value</returns>
        public KeyValuePair<TKey, TValue> Peek()
        {
            // Throws ArgumentOutOfRangeException when the queue is empty because slot 1 does not
            // exist.
            return m_list[1];
        }

        /// <summary>
        /// Gets the number of items in this dictionary
        /// </summary>
        public int Count { get { return m_list.Count - 1; } }

        /// <summary>
        /// Returns the index of an item
        /// </summary>
        /// <param name="key">The key to search for</param>
        /// <returns>The index of the key if found, or -1</returns>
        public int IndexOfKey(TKey key)
        {
            for (int i = 1; i < m_list.Count; i++)
                if (m_keyComparer.Compare(key, m_list[i].Key) == 0)
                    return i - 1;

            return -1;
        }

        /// <summary>
        /// Returns the index of an item
        /// </summary>
        /// <param name="value">The value to search for</param>
        /// <returns>The index of the value if found, or -1</returns>
        public int IndexOfValue(TValue value)
        {
            for (int i = 1; i < m_list.Count; i++)
                if (object.Equals(value, m_list[i].Value))
                    return i - 1;

            return -1;
        }

        /// <summary>
        /// Returns the index of an item
        /// </summary>
        /// <param name="value">The value to search for</param>
        /// <param name="comparer">An equality comparer for the values</param>
        /// <returns>The index of the value if found, or -1</returns>
        public int IndexOfValue(TValue value, IEqualityComparer<TValue> comparer)
        {
            for (int i = 1; i < m_list.Count; i++)
                if (comparer.Equals(value, m_list[i].Value))
                    return i - 1;

            return -1;
        }

        /// <summary>
        /// Removes an item at a specific index (forces a re-rank of the items in
        /// this collection)
        /// </summary>
        /// <param name="index">The index of the item to remove</param>
        public void RemoveAt(int index)
        {
            // The caller's zero-based index is converted to a heap slot, so 0 maps to the root at
            // 1.
            index++;
            if (index <= 0 || index >= m_list.Count)
                throw new ArgumentOutOfRangeException();

            // The last element is moved into the freed slot. If the removed slot was the last one,
            // nothing else needs to be restored.
            int current = m_list.Count - 1;
            KeyValuePair<TKey, TValue> last = m_list[current];
            m_list.RemoveAt(current);
            if (current == index)
                return;

            m_list[index] = last;

            int parent = index / 2;
            // The moved element may be smaller than its new parent when the removal was not at the
            // root, so it is sifted up first.
            while (index != 1 && m_keyComparer.Compare(last.Key, m_list[parent].Key) < 0)
            {
                m_list[index] = m_list[parent];
                m_list[parent] = last;
                index = parent;
                parent /= 2;
            }

            int i;
            int j = index;
            while (true)
            {
                i = j;
                int child = i * 2;
                // current is now the list length, so valid slots are below it.
                if (child + 1 < current)
                { //We have a left-right node, so compare them
                    // j ends up at the smallest of the node and its two children. The moved
                    // element then swaps down until no child is smaller.
                    if (m_keyComparer.Compare(m_list[j].Key, m_list[child].Key) > 0)
                        j = child;
                    if (m_keyComparer.Compare(m_list[j].Key, m_list[child + 1].Key) > 0)
                        j = child + 1;
                }
                else if (child < current)
                { //We ended up with just a left node, so compare it
                    if (m_keyComparer.Compare(m_list[j].Key, m_list[child].Key) > 0)
                        j = child;
                }

                if (i == j)
                    break;

                m_list[i] = m_list[j];
                m_list[j] = last;
            }
        }

        /// <summary>
        /// Removes and returns the key/value pair with the lowest key
        /// </summary>
        /// <returns>The lowest key and it's value</returns>
        public KeyValuePair<TKey, TValue> Dequeue()
        {
            // Throws ArgumentOutOfRangeException on an empty queue.
            KeyValuePair<TKey, TValue> retVal = m_list[1];
            RemoveAt(0);
            return retVal;
        }

        #endregion
    }
}
