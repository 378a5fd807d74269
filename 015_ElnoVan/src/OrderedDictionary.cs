using System;
using System.Collections;
using System.Collections.Generic;

namespace ElnoVan
{
    /// <summary>
    /// Generic dictionary that keeps an ordered list of all it's items
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class OrderedDictionary<TKey, TValue> :
        IDictionary<TKey, TValue>,
        IList<KeyValuePair<TKey, TValue>>,
        IDictionary,
        IList
    {
        /// <summary>
        /// Lookup dictionary of keys and their index in the key list
        /// </summary>
        private Dictionary<TKey, int> m_dictionary;

        /// <summary>
        /// List of all items in this collection, in the order they were added
        /// </summary>
        private List<KeyValuePair<TKey, TValue>> m_list;

        /// <summary>
        /// Cached instance of the keys collection
        /// </summary>
        private OrderedDictionaryKeys m_keyCollection;

        /// <summary>
        /// Cached instance of the values collection
        /// </summary>
        private OrderedDictionaryValues m_valueCollection;

        /// <summary>
        /// The comparer for the keys in this collection
        /// </summary>
        private IEqualityComparer<TKey> m_keyComparer;

        #region Public interface

        /// <summary>
        /// Constructor using default capacity
        /// </summary>
        public OrderedDictionary()
            : this(16, EqualityComparer<TKey>.Default)
        {
        }

        /// <summary>
        /// Constructor using default capacity and a custom comparer
        /// </summary>
        /// <param name="equalityComparer">The key comparer to use</param>
        public OrderedDictionary(IEqualityComparer<TKey> equalityComparer)
            : this(16, equalityComparer)
        {
        }

        /// <summary>
        /// Constructor using custom capacity
        /// </summary>
        /// <param name="capacity">Initial table capacity</param>
        public OrderedDictionary(int capacity)
            : this(capacity, EqualityComparer<TKey>.Default)
        {
        }

        /// <summary>
        /// Constructor using custom capacity and a custom comparer
        /// </summary>
        /// <param name="capacity">Initial table capacity</param>
        /// <param name="comparer">The key comparer to use</param>
        public OrderedDictionary(int capacity, IEqualityComparer<TKey> comparer)
        {
            // The dictionary maps each key to its position in m_list, so every change to the
            // list's order must renumber the affected entries to keep lookups correct.
            m_dictionary = new Dictionary<TKey, int>(capacity, comparer);
            m_list = new List<KeyValuePair<TKey, TValue>>(capacity);
            m_keyCollection = new OrderedDictionaryKeys(this);
            m_valueCollection = new OrderedDictionaryValues(this);
            m_keyComparer = comparer;
        }

        /// <summary>
        /// Adds a key and associated value to the dictionary
        /// </summary>
        /// <param name="key">The key to add</param>
        /// <param name="value">The value to add</param>
        /// <returns>The index of the added item</returns>
        public int Add(TKey key, TValue value)
        {
            // The dictionary is updated first so a duplicate or null key throws before the list is
            // touched, leaving both structures unchanged.
            m_dictionary.Add(key, m_list.Count);
            m_list.Add(new KeyValuePair<TKey, TValue>(key, value));
            // The new entry always lands at the end, so its index is Count - 1; adding "a" then
            // "b" returns 0 then 1.
            return m_list.Count - 1;
        }

        public int Add(KeyValuePair<TKey, TValue> toAdd)
        {
            return Add(toAdd.Key, toAdd.Value);
        }

        /// <summary>
        /// Gets the collection of values in this dictionary
        /// </summary>
        public OrderedDictionaryValues Values { get { return m_valueCollection; } }

        /// <summary>
        /// Gets the collection of keys in this dictionary
        /// </summary>
        public OrderedDictionaryKeys Keys { get { return m_keyCollection; } }

        void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
        {
            m_dictionary.Add(key, m_list.Count);
            m_list.Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        /// <summary>
        /// Checks if this dictionary contains a specific key
        /// </summary>
        /// <param name="key">The key to check</param>
        /// <returns>True of key exists in this dictionary, false if not</returns>
        public bool ContainsKey(TKey key)
        {
            return m_dictionary.ContainsKey(key);
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys { get { return m_keyCollection; } }

        /// <summary>
        /// Removes an entry by key
        /// </summary>
        /// <param name="key">The key to remove</param>
        /// <returns>True if the key existed in this collection and was removed, false otherwise</returns>
        public bool Remove(TKey key)
        {
            int index;
            bool retval = m_dictionary.TryGetValue(key, out index);
            if (retval)
                RemoveAt(index);
            return retval;
        }

        /// <summary>
        /// Attempts to find a value
        /// </summary>
        /// <param name="key">The key to search for</param>
        /// <param name="value">Contains the value if the key exists</param>
        /// <returns>True of key exists in this dictionary, false if not</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            value = default(TValue);
            int index;
            bool retval = m_dictionary.TryGetValue(key, out index);
            if (retval)
                value = m_list[index].Value;
            return retval;
        }

        ICollection<TValue> IDictionary<TKey, TValue>.Values { get { return m_valueCollection; } }

        /// <summary>
        /// Gets or sets an item by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TValue this[TKey key]
        {
            // Throws KeyNotFoundException for a missing key because the inner dictionary indexer
            // does.
            get { return m_list[m_dictionary[key]].Value; }
            set
            {
                // Setting an unknown key appends it at the end; setting an existing key replaces
                // the pair in place and keeps its position.
                if (!m_dictionary.ContainsKey(key))
                    Add(key, value);
                else
                    m_list[m_dictionary[key]] = new KeyValuePair<TKey, TValue>(key, value);
            }
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Clears the dictionary, removing all entries
        /// </summary>
        public void Clear()
        {
            m_dictionary.Clear();
            m_list.Clear();
        }

        /// <summary>
        /// Checks if the KeyValuePair entry is contained within this dictionary
        /// </summary>
        /// <param name="item">The item to check</param>
        /// <returns></returns>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            int index;
            if (!m_dictionary.TryGetValue(item.Key, out index))
                return false;
            // A pair only counts as present when both the key matches and the stored value is
            // equal by object.Equals.
            return object.Equals(m_list[index].Value, item.Value);
        }

        /// <summary>
        /// Copies the entire dictionary to an array
        /// </summary>
        /// <param name="array">Array to copy the entries to</param>
        /// <param name="arrayIndex">Starting offset within the array</param>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            m_list.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of items in this dictionary
        /// </summary>
        public int Count { get { return m_list.Count; } }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly { get { return false; } }

        /// <summary>
        /// Removes an item from the dictionary. The entry is only removed if both
        /// it's key and value are matched
        /// </summary>
        /// <param name="item">The key value pair to remove</param>
        /// <returns>True if the item was removed, false otherwise</returns>
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            int index;
            if (!m_dictionary.TryGetValue(item.Key, out index))
                return false;
            if (object.Equals(m_list[index].Value, item.Value))
            {
                RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets an enumerator that will return the items in the order they were added
        /// </summary>
        /// <returns>Enumerator</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns the index of an item
        /// </summary>
        /// <param name="item">The item to search for</param>
        /// <returns>The index of the item if found, or -1</returns>
        public int IndexOf(KeyValuePair<TKey, TValue> item)
        {
            int index;
            if (!m_dictionary.TryGetValue(item.Key, out index))
                return -1;
            if (!object.Equals(m_list[index].Value, item.Value))
                return -1;
            return index;
        }

        /// <summary>
        /// Inserts an item at a specific position in the collection
        /// </summary>
        /// <param name="index">The index to insert the item at</param>
        /// <param name="item">The key/value pair to insert</param>
        public void Insert(int index, KeyValuePair<TKey, TValue> item)
        {
            // Adding to the dictionary first makes a duplicate key throw before the list changes.
            m_dictionary.Add(item.Key, index);
            m_list.Insert(index, item);

            // Every other key at or after the insertion point moves up by one, so its stored index
            // has to be bumped. Inserting at 1 into [a,b,c] makes b 2 and c 3, while the new key
            // keeps 1. The changes are collected first because the dictionary cannot be modified
            // while it is enumerated.
            List<KeyValuePair<TKey, int>> toAdjust = new List<KeyValuePair<TKey, int>>();
            // The inserted key is skipped because it already holds its correct index.
            foreach (KeyValuePair<TKey, int> entry in m_dictionary)
                if (entry.Value >= index && !m_keyComparer.Equals(entry.Key, item.Key))
                    toAdjust.Add(new KeyValuePair<TKey, int>(entry.Key, entry.Value + 1));

            foreach (KeyValuePair<TKey, int> entry in toAdjust)
                m_dictionary[entry.Key] = entry.Value;
        }

        /// <summary>
        /// Removes an item at a specific index
        /// </summary>
        /// <param name="index">The index of the item to remove</param>
        public void RemoveAt(int index)
        {
            // The key is read before removal so its dictionary entry can be dropped after the list
            // has shifted.
            TKey key = m_list[index].Key;
            m_list.RemoveAt(index);
            m_dictionary.Remove(key);
            // Entries after the removed slot move down by one. Removing index 1 from [a,b,c]
            // leaves c at index 1, down from 2. The updates are buffered for the same enumeration
            // reason as in Insert.
            List<KeyValuePair<TKey, int>> toAdjust = new List<KeyValuePair<TKey, int>>();
            foreach (KeyValuePair<TKey, int> entry in m_dictionary)
                if (entry.Value >= index)
                    toAdjust.Add(new KeyValuePair<TKey, int>(entry.Key, entry.Value - 1));

            foreach (KeyValuePair<TKey, int> entry in toAdjust)
                m_dictionary[entry.Key] = entry.Value;
        }
		

        /// <summary>
        /// Gets or sets the entry at a specific index
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>The value at the index</returns>
        public KeyValuePair<TKey, TValue> this[int index]
        {
            get { return m_list[index]; }
            set
            {
                int existing;
                // Replacing an entry with its own key is allowed, but using a key held at a
                // different index would break the one-key-per-entry rule.
                if (m_dictionary.TryGetValue(value.Key, out existing) && index != existing)
                    throw new InvalidOperationException("Key already exists in the collection");
                // The replacement is done as a remove and then an insert at the same index, so
                // every other entry ends up with the same position as before.
                RemoveAt(index);
                Insert(index, value);
            }
        }

        void IDictionary.Add(object key, object value)
        {
            Add((TKey)key, (TValue)value);
        }

        bool IDictionary.Contains(object key)
        {
            return m_dictionary.ContainsKey((TKey)key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return new OrderedDictionaryEnumerator(this);
        }

        bool IDictionary.IsFixedSize { get { return false; } }

        bool IDictionary.IsReadOnly { get { return false; } }

        /// <summary>
        /// This returns a copy of the keys in the order of m_list, matching the order of Values.
        /// </summary>
        ICollection IDictionary.Keys { get { return new List<TKey>(m_keyCollection); } }

        void IDictionary.Remove(object key)
        {
            Remove((TKey)key);
        }

        ICollection IDictionary.Values { get { return m_valueCollection; } }

        /// <summary>
        /// Gets or sets an object in the dictionary
        /// </summary>
        /// <param name="key">The key value to fetch or store</param>
        /// <returns>The value associated with the key value</returns>
        object IDictionary.this[object key]
        {
            get { return this[(TKey)key]; }
            set { this[(TKey)key] = (TValue)value; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)m_list).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized { get { return false; } }

        /// <summary>
        /// Gets the object that is used to synchronize access to this instance
        /// </summary>
        object ICollection.SyncRoot { get { return null; } }

        int IList.Add(object value)
        {
            return Add((KeyValuePair<TKey, TValue>)value);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((KeyValuePair<TKey, TValue>)value);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (KeyValuePair<TKey, TValue>)value);
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (KeyValuePair<TKey, TValue>)value; }
        }

        void IList.Remove(object value)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)this).Remove((KeyValuePair<TKey, TValue>)value);
        }

        bool IList.IsReadOnly { get { return false; } }

        bool IList.IsFixedSize { get { return false; } }

        bool IList.Contains(object item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains((KeyValuePair<TKey, TValue>)item);
        }

        #endregion

        /// <summary>
        /// A read-only live view over the owner's keys in list order. Every mutating member throws
        /// NotSupportedException.
        /// </summary>
        public class OrderedDictionaryKeys : IList<TKey>
        {
            /// <summary>
            /// The owner of this collection
            /// </summary>
            private OrderedDictionary<TKey, TValue> m_owner;

            /// <summary>
            /// Creates an instance of this key collection
            /// </summary>
            /// <param name="owner">The dictionary that owns this colleciton</param>
            internal OrderedDictionaryKeys(OrderedDictionary<TKey, TValue> owner)
            {
                m_owner = owner;
            }

            public int IndexOf(TKey item)
            {
                int index;
                // A key lookup through the owner's index map, not a linear scan.
                if (!m_owner.m_dictionary.TryGetValue(item, out index))
                    return -1;
                return index;
            }

            void IList<TKey>.Insert(int index, TKey item)
            {
                throw new NotSupportedException();
            }

            void IList<TKey>.RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            public TKey this[int index]
            {
                get { return m_owner.m_list[index].Key; }
            }

            TKey IList<TKey>.this[int index]
            {
                get { return m_owner.m_list[index].Key; }
                set { throw new NotSupportedException(); }
            }

            void ICollection<TKey>.Add(TKey item)
            {
                throw new NotSupportedException();
            }

            void ICollection<TKey>.Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(TKey item)
            {
                return m_owner.m_dictionary.ContainsKey(item);
            }

            public void CopyTo(TKey[] array, int arrayIndex)
            {
                foreach (TKey key in this)
                {
                    array[arrayIndex] = key;
                    arrayIndex++;
                }
            }

            public int Count { get { return m_owner.m_list.Count; } }

            bool ICollection<TKey>.IsReadOnly { get { return true; } }

            bool ICollection<TKey>.Remove(TKey item)
            {
                throw new NotSupportedException();
            }

            public IEnumerator<TKey> GetEnumerator()
            {
                foreach (KeyValuePair<TKey, TValue> item in m_owner.m_list)
                    yield return item.Key;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// A read-only live view over the owner's values in list order. Every mutating member
        /// throws NotSupportedException.
        /// </summary>
        public class OrderedDictionaryValues : IList<TValue>, ICollection
        {
            private OrderedDictionary<TKey, TValue> m_owner;

            /// <summary>
            /// Creates an instance of this value collection
            /// </summary>
            /// <param name="owner">The dictionary that owns this colleciton</param>
            internal OrderedDictionaryValues(OrderedDictionary<TKey, TValue> owner)
            {
                m_owner = owner;
            }

            public int IndexOf(TValue item)
            {
                // Values are not indexed, so this is a linear scan that returns the first equal
                // value.
                for (int i = 0; i < m_owner.m_list.Count; i++)
                    if (object.Equals(m_owner.m_list[i].Value, item))
                        return i;
                return -1;
            }

            void IList<TValue>.Insert(int index, TValue item)
            {
                throw new NotSupportedException();
            }

            void IList<TValue>.RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            public TValue this[int index]
            {
                get { return m_owner.m_list[index].Value; }
            }

            TValue IList<TValue>.this[int index]
            {
                get { return m_owner.m_list[index].Value; }
                set { throw new NotSupportedException(); }
            }

            void ICollection<TValue>.Add(TValue item)
            {
                throw new NotSupportedException();
            }

            void ICollection<TValue>.Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(TValue item)
            {
                return IndexOf(item) >= 0;
            }

            public void CopyTo(TValue[] array, int arrayIndex)
            {
                foreach (TValue value in this)
                {
                    array[arrayIndex] = value;
                    arrayIndex++;
                }
            }

            public int Count { get { return m_owner.m_list.Count; } }

            bool ICollection<TValue>.IsReadOnly { get { return true; } }

            bool ICollection<TValue>.Remove(TValue item)
            {
                throw new NotSupportedException();
            }

            public IEnumerator<TValue> GetEnumerator()
            {
                foreach (KeyValuePair<TKey, TValue> item in m_owner.m_list)
                    yield return item.Value;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            void ICollection.CopyTo(Array array, int index)
            {
                // The cast throws InvalidCastException unless the array is a TValue[].
                CopyTo((TValue[])array, index);
            }

            bool ICollection.IsSynchronized { get { return false; } }

            object ICollection.SyncRoot { get { return null; } }
        }
        
        /// <summary>
        /// Adapts the generic list enumerator to IDictionaryEnumerator, yielding entries in
        /// insertion order.
        /// </summary>
        private class OrderedDictionaryEnumerator : IDictionaryEnumerator
        {
            /// <summary>
            /// The dictionary to iterate over
            /// </summary>
            private OrderedDictionary<TKey, TValue> m_owner;

            /// <summary>
            /// The enumerator used to iterate over the dictionary
            /// </summary>
            private IEnumerator<KeyValuePair<TKey, TValue>> m_enumerator;

            /// <summary>
            /// The current iterator entry
            /// </summary>
            private DictionaryEntry m_entry;

            /// <summary>
            /// Constructs an instance of the enumerator using an owner dictionary
            /// </summary>
            /// <param name="owner">The dictionary to iterate over</param>
            internal OrderedDictionaryEnumerator(OrderedDictionary<TKey, TValue> owner)
            {
                m_owner = owner;
                m_enumerator = m_owner.GetEnumerator();
            }

            public DictionaryEntry Entry { get { return m_entry; } }
            public object Key { get { return m_enumerator.Current.Key; } }
            public object Value { get { return m_enumerator.Current.Value; } }
            public object Current { get { return m_entry; } }

            public bool MoveNext()
            {
                // Entry is rebuilt on every successful step so it matches Key and Value.
                bool retval = m_enumerator.MoveNext();
                if (retval)
                    m_entry = new DictionaryEntry(Key, Value);
                else
                    m_entry.Key = new object();
                return retval;
            }

            public void Reset()
            {
                m_enumerator.Reset();
                m_entry = new DictionaryEntry();
            }
        }
    }
}
