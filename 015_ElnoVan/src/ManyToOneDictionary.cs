namespace ElnoVan
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Map for many-to-one mappings
    /// </summary>
    /// <typeparam name="TKey">Type of keys for the dictionary</typeparam>
    /// <typeparam name="TValue">Type of values for the dictionary</typeparam>
    [Serializable]
    public class ManyToOneDictionary<TKey, TValue>
        : IManyToOneDictionary<TKey, TValue>, IDictionary<TKey, TValue>, ICollection
    {
        /// <summary>
        /// Stores one-to-one key-value mapping
        /// </summary>
        private Dictionary<TKey, TValue> m_valuesForKeys;

        /// <summary>
        /// Stores one-to-many value-key mapping
        /// </summary>
        private Dictionary<TValue, ICollection<TKey>> m_keysForValues;

        /// <summary>
        /// Syncronization object
        /// </summary>
        private object m_syncObject = new object();

        /// <summary>
        /// Collection of keys in the dictionary
        /// </summary>
        private ValueKeyCollection m_valueKeyCollection;

        /// <summary>
        /// Collection of values in the dictionary
        /// </summary>
        private ValueCollection m_valueCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManyToOneDictionary{TKey, TValue}"/> class.
        /// </summary>
        public ManyToOneDictionary()
        {
            // The two maps must always agree. Each key in m_valuesForKeys appears in exactly one
            // key set, the one stored under its value in m_keysForValues. No key set is ever left
            // empty.
            m_valuesForKeys = new Dictionary<TKey, TValue>();
            m_keysForValues = new Dictionary<TValue, ICollection<TKey>>();
            m_valueKeyCollection = new ValueKeyCollection(this);
            m_valueCollection = new ValueCollection(this);
        }

        /// <summary>
        /// Inits a new instance of the <see cref="ManyToOneDictionary{TKey, TValue}"/> class by copying the mappings of a
        /// <see cref="IManyToOneDictionary"/>
        /// </summary>
        /// <param name="collection">Many to one map</param>
        public ManyToOneDictionary(IManyToOneDictionary<TKey, TValue> collection)
        {
            // Both maps are copied from the source. Each key set taken from
            // collection.ValueKeys is copied into a new set owned by this instance.
            m_valuesForKeys = new Dictionary<TKey, TValue>(collection);
            m_keysForValues = new Dictionary<TValue, ICollection<TKey>>();
            foreach (KeyValuePair<TValue, ICollection<TKey>> pair in collection.ValueKeys)
            {
                m_keysForValues.Add(pair.Key, new HashSet<TKey>(pair.Value, m_valuesForKeys.Comparer));
            }
            m_valueKeyCollection = new ValueKeyCollection(this);
            m_valueCollection = new ValueCollection(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManyToOneDictionary{TKey, TValue}"/> class with a custom key
        /// comparer.
        /// </summary>
        /// <param name="keyComparer">Key comparer.</param>
        public ManyToOneDictionary(IEqualityComparer<TKey> keyComparer)
        {
            // Only the key map gets the custom comparer. Values are grouped with the default
            // equality comparer for TValue.
            m_valuesForKeys = new Dictionary<TKey, TValue>(keyComparer);
            m_keysForValues = new Dictionary<TValue, ICollection<TKey>>();
            m_valueKeyCollection = new ValueKeyCollection(this);
            m_valueCollection = new ValueCollection(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManyToOneDictionary{TKey, TValue}"/> class with a
        /// custom <see cref="IEqualityComparer"/> for keys and values.
        /// </summary>
        /// <param name="keyComparer">Key comparer.</param>
        /// <param name="valueComparer">Value comparer.</param>
        public ManyToOneDictionary(IEqualityComparer<TKey> keyComparer, IEqualityComparer<TValue> valueComparer)
        {
            m_valuesForKeys = new Dictionary<TKey, TValue>(keyComparer);
            m_keysForValues = new Dictionary<TValue, ICollection<TKey>>(valueComparer);
            m_valueKeyCollection = new ValueKeyCollection(this);
            m_valueCollection = new ValueCollection(this);
        }

        /// <summary>
        /// Inits a new instance of the <see cref="ManyToOneDictionary{TKey, TValue}"/> class by copying the mappings of a
        /// <see cref="IManyToOneDictionary"/>
        /// </summary>
        /// <param name="collection">Many to one map</param>
        /// <param name="keyComparer">Key comparer.</param>
        /// <param name="valueComparer">Value comparer.</param>
        public ManyToOneDictionary(
            IManyToOneDictionary<TKey, TValue> collection,
            IEqualityComparer<TKey> keyComparer,
            IEqualityComparer<TValue> valueComparer)
        {
            m_valuesForKeys = new Dictionary<TKey, TValue>(collection, keyComparer);
            m_keysForValues = new Dictionary<TValue, ICollection<TKey>>(valueComparer);
            foreach (KeyValuePair<TValue, ICollection<TKey>> pair in collection.ValueKeys)
            {
                m_keysForValues.Add(pair.Key, new HashSet<TKey>(pair.Value, m_valuesForKeys.Comparer));
            }
            m_valueKeyCollection = new ValueKeyCollection(this);
            m_valueCollection = new ValueCollection(this);
        }

        #region IManyToOneDictionary<TKey, TValue> Members

        /// <summary>
        /// Collection of lists of keys
        /// </summary>
        public ValueKeyCollection ValueKeys
        {
            get
            {
                return m_valueKeyCollection;
            }
        }

        /// <summary>
        /// Explicit implementation, so the public property can return the concrete
        /// ValueKeyCollection type.
        /// </summary>
        IDictionary<TValue, ICollection<TKey>> IManyToOneDictionary<TKey, TValue>.ValueKeys
        {
            get
            {
                return this.ValueKeys;
            }
        }

        #endregion

        #region IDictionary<TKey, TValue> Members

        /// <summary>
        /// Adds a value to the dictionary.
        /// </summary>
        /// <param name="key">Key to index value by</param>
        /// <param name="value">Value to add</param>
        /// <exception cref="ArgumentException">If the key being added is already present in the dictionary</exception>
        public void Add(TKey key, TValue value)
        {
            ICollection<TKey> keys;

            // Checked before touching either map, so a duplicate key leaves both maps unchanged.
            if (m_valuesForKeys.ContainsKey(key))
            {
                throw new ArgumentException("Key already present", "key");
            }

            // The first key for a value creates that value's key set.
            if (!m_keysForValues.TryGetValue(value, out keys))
            {
                keys = new HashSet<TKey>(m_valuesForKeys.Comparer);
                m_keysForValues[value] = keys;
            }

            // The key set is updated before the forward map, so both maps record the pair by the
            // time Add returns.
            keys.Add(key);
            m_valuesForKeys.Add(key, value);
        }

        /// <summary>
        /// Tests if the specified key is contained in the dictionary.
        /// </summary>
        /// <param name="key">Key to test</param>
        /// <returns>True if contained in the dictionary, false otherwise</returns>
        public bool ContainsKey(TKey key)
        {
            return m_valuesForKeys.ContainsKey(key);
        }

        /// <summary>
        /// Key collection
        /// </summary>
        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get
            {
                return m_valuesForKeys.Keys;
            }
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys
        {
            get
            {
                return this.Keys;
            }
        }

        /// <summary>
        /// Removes a key from the dictionary, and all values associated with it
        /// </summary>
        /// <param name="key">Key to remove</param>
        /// <returns>True if the key was removed, false otherwise</returns>
        public bool Remove(TKey key)
        {
            TValue val;
            ICollection<TKey> keys;

            if (!m_valuesForKeys.TryGetValue(key, out val))
            {
                return false;
            }

            // The key's value is read first, because the value is needed to find the key set to
            // update.
            m_valuesForKeys.Remove(key);

            keys = m_keysForValues[val];
            keys.Remove(key);

            // Drops the value once its last key is gone, so Values only lists values that some key
            // still maps to.
            if (keys.Count == 0)
            {
                m_keysForValues.Remove(val);
            }

            return true;
        }

        /// <summary>
        /// Removes a value from the dictionary.  Will also remove any keys mapped to it.
        /// </summary>
        /// <param name="value">Value to remove</param>
        /// <returns>True if value was found, false otherwise</returns>
        public bool Remove(TValue value)
        {
            ICollection<TKey> keys;

            if (!m_keysForValues.TryGetValue(value, out keys))
            {
                return false;
            }

            // Every key sharing this value is removed from the forward map before the value entry
            // itself goes.
            foreach (TKey key in keys)
            {
                m_valuesForKeys.Remove(key);
            }

            m_keysForValues.Remove(value);

            return true;
        }

        /// <summary>
        /// Tries to get a value corresponding to the supplied key index.
        /// </summary>
        /// <param name="key">Key to search for</param>
        /// <param name="value">Value corresponding to the key if one was found</param>
        /// <returns>True if a value was found for the corresponding key, false otherwise</returns>
        /// <remarks>If this method returns false, then value is set to default(TValue).</remarks>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return m_valuesForKeys.TryGetValue(key, out value);
        }


        /// <summary>
        /// Dictionary values
        /// </summary>
        public ValueCollection Values
        {
            get
            {
                return m_valueCollection;
            }
        }

        ICollection<TValue> IDictionary<TKey, TValue>.Values
        {
            get
            {
                return this.Values;
            }
        }

        /// <summary>
        /// Indexes a key-value pair in the dictionary.
        /// </summary>
        /// <param name="key">Key to index by.</param>
        /// <value>Value to set</value>
        /// <returns>Value in dictionary</returns>
        /// <remarks>If the key is already present in the dictionary, then the key-value mapping is replaced by
        /// overwriting the key with the new value.</remarks>
        public TValue this[TKey key]
        {
            get
            {
                return m_valuesForKeys[key];
            }
            set
            {
                // Removing first keeps the reverse map in step when a key moves to a new value. A
                // missing key makes Remove return false harmlessly, and then Add inserts it.
                this.Remove(key);
                this.Add(key, value);
            }
        }
        #endregion

        /// <summary>
        /// Adds a key value pair to the dictionary.
        /// </summary>
        /// <param name="item">Item to add.</param>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            this.Add(item.Key, item.Value);
        }

        /// <summary>
        /// Clears the dictionary.
        /// </summary>
        public void Clear()
        {
            // Both maps are cleared together so they stay consistent. The view objects read the
            // live maps, so they need no reset.
            m_valuesForKeys.Clear();
            m_keysForValues.Clear();
        }
        
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return (m_valuesForKeys as ICollection<KeyValuePair<TKey, TValue>>).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            (m_valuesForKeys as ICollection<KeyValuePair<TKey, TValue>>).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Number of key-value pairs in the dictionary
        /// </summary>
        public int Count
        {
            get
            {
                return m_valuesForKeys.Count;
            }
        }

        /// <summary>
        /// Tests if the dictionary is read-only (it is not)
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            ICollection<TKey> keys;

            // Removes only if the key currently maps to exactly this value. A key mapped to
            // another value is left alone.
            if (!m_keysForValues.TryGetValue(item.Value, out keys) || !keys.Contains(item.Key))
            {
                return false;
            }

            return this.Remove(item.Key);
        }


        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return m_valuesForKeys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void CopyTo(Array array, int index)
        {
            (m_valuesForKeys as ICollection).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                return m_syncObject;
            }
        }

        /// <summary>
        /// Collection of keys in the <see cref="ManyToOneDictionary{TKey, TValue}"/>
        /// </summary>
        [Serializable]
        public class ValueKeyCollection : IDictionary<TValue, ICollection<TKey>>, ICollection
        {
            /// <summary>
            /// List of keys
            /// </summary>
            private ManyToOneDictionary<TKey, TValue> m_owner;

            /// <summary>
            /// Initializes a new instance of the <see cref="ValueKeyCollection"/> class.
            /// </summary>
            /// <param name="owner">Owning dictionary</param>
            internal ValueKeyCollection(ManyToOneDictionary<TKey, TValue> owner)
            {
                m_owner = owner;
            }

            void IDictionary<TValue, ICollection<TKey>>.Add(TValue value, ICollection<TKey> keys)
            {
                throw new NotSupportedException("Collection is read only");
            }

            /// <summary>
            /// Checks if the collection contains a specified key
            /// </summary>
            /// <param name="value">Value lookup</param>
            /// <returns>True if the collection contains the value, false otherwise.</returns>
            public bool ContainsKey(TValue value)
            {
                // The value here is a lookup key in the reverse map.
                return m_owner.m_keysForValues.ContainsKey(value);
            }

            /// <summary>
            /// List of all keys in the dictionary
            /// </summary>
            public ICollection<TValue> Values
            {
                get
                {
                    // Live view of the owner's values, which are the keys of the reverse map.
                    return m_owner.m_keysForValues.Keys;
                }
            }

            ICollection<TValue> IDictionary<TValue, ICollection<TKey>>.Keys
            {
                get
                {
                    return this.Values;
                }
            }

            /// <summary>
            /// Not supported for <see cref="ValueKeyCollection"/>
            /// </summary>
            /// <exception cref="NotSupportedException">Always</exception>
            public bool Remove(TValue value)
            {
                throw new NotSupportedException("Collection is read only");
            }

            /// <summary>
            /// If the value is in the collection, trys to get it, otherwise returns the default value of type
            /// </summary>
            /// <param name="value">Value to get</param>
            /// <param name="keys">Output found if value indexed by value was found in the collection,
            /// otherwise default(TKey)</param>
            /// <returns>True if the value was found in the collection, otherwise false.</returns>
            public bool TryGetValue(TValue value, out ICollection<TKey> keys)
            {
                return m_owner.m_keysForValues.TryGetValue(value, out keys);
            }

            /// <summary>
            /// Collection of all values
            /// </summary>
            public ICollection<ICollection<TKey>> Keys
            {
                get
                {
                    // The key sets returned are the owner's internal sets. They change as the
                    // owner changes.
                    return m_owner.m_keysForValues.Values;
                }
            }

            ICollection<ICollection<TKey>> IDictionary<TValue, ICollection<TKey>>.Values
            {
                get
                {
                    return m_owner.m_keysForValues.Values;
                }
            }

            /// <summary>
            /// Indexes this collection to get a value
            /// </summary>
            /// <param name="value">Value that corresponds to keys to get</param>
            /// <returns></returns>
            public ICollection<TKey> this[TValue value]
            {
                get
                {
                    return m_owner.m_keysForValues[value];
                }
            }

            ICollection<TKey> IDictionary<TValue, ICollection<TKey>>.this[TValue val]
            {
                get
                {
                    return this[val];
                }
                set
                {
                    throw new NotSupportedException("Collection is read only");
                }
            }


            void ICollection<KeyValuePair<TValue, ICollection<TKey>>>.Add(KeyValuePair<TValue, ICollection<TKey>> item)
            {
                throw new NotSupportedException("Collection is read only");
            }

            /// <summary>
            /// Not supported for <see cref="ValueKeyCollection" />
            /// </summary>
            /// <exception cref="NotSupportedException">Always</exception>
            public void Clear()
            {
                throw new NotSupportedException("Collection is read only");
            }

            /// <summary>
            /// Checks if the collection contains a specified key
            /// </summary>
            /// <param name="item">Item to look for</param>
            /// <returns>True if the collection contains the key, false otherwise.</returns>
            public bool Contains(KeyValuePair<TValue, ICollection<TKey>> item)
            {
                return (m_owner.m_keysForValues as ICollection<KeyValuePair<TValue, ICollection<TKey>>>).Contains(item);
            }

            /// <summary>
            /// Copies the collection into an array
            /// </summary>
            /// <param name="array">Array to copy to</param>
            /// <param name="arrayIndex">Starting index</param>
            public void CopyTo(KeyValuePair<TValue, ICollection<TKey>>[] array, int arrayIndex)
            {
                (m_owner.m_keysForValues as ICollection<KeyValuePair<TValue, ICollection<TKey>>>).CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// Number of values in the dictionary
            /// </summary>
            public int Count
            {
                get
                {
                    return m_owner.m_keysForValues.Count;
                }
            }

            /// <summary>
            /// Tests if the collection is read-only (it is)
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Not supported for <see cref="ValueKeyCollection" />
            /// </summary>
            /// <exception cref="NotSupportedException">Always</exception>
            public bool Remove(KeyValuePair<TValue, ICollection<TKey>> item)
            {
                throw new NotSupportedException("Collection is read only");
            }


            /// <summary>
            /// Gets an enumerator of the collection
            /// </summary>
            /// <returns>Enumerator for the collection</returns>
            IEnumerator IEnumerable.GetEnumerator()
            {
                // Enumerates the live reverse map. Changing the owner during enumeration
                // invalidates the enumerator.
                return (m_owner.m_keysForValues as IEnumerable).GetEnumerator();
            }

            /// <summary>
            /// Copies the collection into an array
            /// </summary>
            /// <param name="array">Array to copy to</param>
            /// <param name="index">Starting index</param>
            void ICollection.CopyTo(Array array, int index)
            {
                (m_owner.m_keysForValues as ICollection).CopyTo(array, index);
            }

            /// <summary>
            /// Tests if this collection is synchronized (it is not)
            /// </summary>
            bool ICollection.IsSynchronized
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Gets the master synchronization object
            /// </summary>
            object ICollection.SyncRoot
            {
                get
                {
                    // Shares the owner's lock object, so locking any view serializes with the
                    // dictionary itself.
                    return m_owner.m_syncObject;
                }
            }
            #region ICollection<KeyValuePair<TValue,ICollection<TKey>>> Members


            public IEnumerator<KeyValuePair<TValue, ICollection<TKey>>> GetEnumerator()
            {
                return (m_owner.m_keysForValues as IEnumerable<KeyValuePair<TValue, ICollection<TKey>>>).GetEnumerator();
            }
            #endregion
        }

        /// <summary>
        /// Collection of values in the dictionary
        /// </summary>
        [Serializable]
        public class ValueCollection : ICollection<TValue>, ICollection
        {
            /// <summary>
            /// Owning dictionary
            /// </summary>
            private ManyToOneDictionary<TKey, TValue> m_owner;

            /// <summary>
            /// Stored value collection
            /// </summary>
            private ICollection<TValue> m_collection;

            /// <summary>
            /// Initializes a new instance of the <see cref="ValueCollection"/> class.
            /// </summary>
            /// <param name="owner">Owning dictionary</param>
            internal ValueCollection(ManyToOneDictionary<TKey, TValue> owner)
            {
                m_owner = owner;
                // The key collection is a live view of the reverse map, so caching it here still
                // tracks later changes to the owner.
                m_collection = m_owner.m_keysForValues.Keys;
            }

            void ICollection<TValue>.Add(TValue item)
            {
                throw new NotSupportedException("Collection is read only");
            }

            void ICollection<TValue>.Clear()
            {
                throw new NotSupportedException("Collection is read only");
            }

            /// <summary>
            /// Checks if the collection contains a specific value
            /// </summary>
            /// <param name="item">Value to check for</param>
            /// <returns>True if the collection contains the value, false otherwise.</returns>
            public bool Contains(TValue item)
            {
                // Each value appears once here however many keys map to it. Count is therefore the
                // number of distinct values, not the owner's Count.
                return m_collection.Contains(item);
            }

            /// <summary>
            /// Copies the collection to an array
            /// </summary>
            /// <param name="array">Array to copy to</param>
            /// <param name="arrayIndex">Starting index</param>
            public void CopyTo(TValue[] array, int arrayIndex)
            {
                m_collection.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// Number of values in the collection
            /// </summary>
            public int Count
            {
                get
                {
                    return m_collection.Count;
                }
            }

            /// <summary>
            /// Tests if the collection is read-only (it is)
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            bool ICollection<TValue>.Remove(TValue item)
            {
                throw new NotSupportedException("Collection is read only");
            }

            /// <summary>
            /// Gets an enumerator for the collection
            /// </summary>
            /// <returns>Enumerator</returns>
            public IEnumerator<TValue> GetEnumerator()
            {
                return m_collection.GetEnumerator();
            }

            /// <summary>
            /// Gets an enumerator for the collection
            /// </summary>
            /// <returns>Enumerator</returns>
            IEnumerator IEnumerable.GetEnumerator()
            {
                return m_collection.GetEnumerator();
            }

            void ICollection.CopyTo(Array array, int index)
            {
                (m_collection as ICollection).CopyTo(array, index);
            }

            /// <summary>
            /// Tests if the collection is synchronized (it is not)
            /// </summary>
            bool ICollection.IsSynchronized
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Master synchronization object
            /// </summary>
            object ICollection.SyncRoot
            {
                get
                {
                    return m_owner.m_syncObject;
                }
            }
        }
    }
}
