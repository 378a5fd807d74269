namespace ElnoVan
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// A read-only view of a SortedList, with its indexed Keys and Values; changes to the
    /// wrapped list show through.
    /// </summary>
    public class ReadOnlySortedList<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>
    {
        private readonly SortedList<TKey, TValue> m_list;

        public ReadOnlySortedList(SortedList<TKey, TValue> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");
            m_list = list;
        }

        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException, as SortedList does.
            get { return m_list[key]; }
        }

        public IList<TKey> Keys
        {
            // This is SortedList's own key list, which is read-only, and its indexes match
            // IndexOfKey and Values.
            get { return m_list.Keys; }
        }

        public IList<TValue> Values
        {
            get { return m_list.Values; }
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        public bool ContainsKey(TKey key)
        {
            return m_list.ContainsKey(key);
        }

        public bool ContainsValue(TValue value)
        {
            return m_list.ContainsValue(value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return m_list.TryGetValue(key, out value);
        }

        /// <summary>
        /// Returns -1 when the key is absent; otherwise returns the key's place in key order.
        /// </summary>
        public int IndexOfKey(TKey key)
        {
            return m_list.IndexOfKey(key);
        }

        /// <summary>
        /// A linear search with the default equality comparer, where the first match in key order
        /// wins.
        /// </summary>
        public int IndexOfValue(TValue value)
        {
            return m_list.IndexOfValue(value);
        }

        /// <summary>
        /// Yields pairs in key order. Changing the wrapped list during the loop makes the
        /// enumerator throw.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        #region Read-only interface members

        /// <summary>
        /// The setter is reachable only through IDictionary and always throws.
        /// </summary>
        TValue IDictionary<TKey, TValue>.this[TKey key]
        {
            get { return m_list[key]; }
            set { throw new NotSupportedException(); }
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys { get { return m_list.Keys; } }
        ICollection<TValue> IDictionary<TKey, TValue>.Values { get { return m_list.Values; } }
        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys { get { return m_list.Keys; } }
        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values { get { return m_list.Values; } }
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly { get { return true; } }

        /// <summary>
        /// Matches only when both the key and the value are equal.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)m_list).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_list).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Every mutator of the interfaces throws NotSupportedException, and IsReadOnly reports
        /// true to match.
        /// </summary>
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value) { throw new NotSupportedException(); }
        bool IDictionary<TKey, TValue>.Remove(TKey key) { throw new NotSupportedException(); }
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) { throw new NotSupportedException(); }
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) { throw new NotSupportedException(); }
        void ICollection<KeyValuePair<TKey, TValue>>.Clear() { throw new NotSupportedException(); }

        #endregion
    }
}
