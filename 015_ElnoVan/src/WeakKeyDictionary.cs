/*
 * A dictionary that holds its keys weakly and its values strongly. Each key is wrapped in a
 * WeakRefKey that carries the comparer's hash for it, and the inner Dictionary matches these keys
 * through WeakEqualityComparer. Add, Remove and the indexer setter first purge entries whose keys
 * were collected. Lookups, Count, Values and CopyTo do not purge, so they can still see dead
 * entries until the next purge. Keys is a read-only view over the inner key collection that skips
 * dead keys when enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElnoVan
{
    public sealed class WeakKeyDictionary<TKey, TValue> : IDictionary<TKey, TValue>
        where TKey : class
    {
        private Dictionary<WeakRefKey<TKey>, TValue> m_dictionary;
        /// <summary>
        /// Wraps m_dictionary.Keys itself once, so the view reflects later changes to the
        /// dictionary.
        /// </summary>
        private WeakCollection<TKey> m_keyCollection;
        private IEqualityComparer<TKey> m_equalityComparer;

        #region Constructors

        public WeakKeyDictionary()
            : this(RefEqualityComparer<TKey>.Instance)
        {
        }

        public WeakKeyDictionary(IEqualityComparer<TKey> comparer)
        {
            if (object.ReferenceEquals(comparer, null))
            {
                throw new ArgumentNullException("comparer");
            }

            m_equalityComparer = comparer;
            m_dictionary = new Dictionary<WeakRefKey<TKey>, TValue>(new WeakEqualityComparer<TKey>(comparer));
            m_keyCollection = new WeakCollection<TKey>(m_dictionary.Keys, comparer);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Dead keys are gathered first and removed afterwards, because removing from the
        /// dictionary while enumerating its Keys would break that enumeration.
        /// </summary>
        public void RemoveWeakReferences()
        {
            List<WeakRefKey<TKey>> itemsToRemove = new List<WeakRefKey<TKey>>();
            foreach (WeakRefKey<TKey> weakKey in m_dictionary.Keys)
            {
                if (!weakKey.IsAlive)
                {
                    itemsToRemove.Add(weakKey);
                }
            }
            foreach (var weakKey in itemsToRemove)
            {
                m_dictionary.Remove(weakKey);
            }
        }

        #endregion

        #region IDictionary<TKey, TValue> Members

        public void Add(TKey key, TValue value)
        {
            RemoveWeakReferences();
            // Throws ArgumentException when an equal live key is already present; the indexer
            // setter overwrites instead.
            m_dictionary.Add(new WeakRefKey<TKey>(key, m_equalityComparer.GetHashCode(key)), value);
        }

        public bool ContainsKey(TKey key)
        {
            // The probe wraps the caller's key, which stays alive through the call, so the
            // comparer's liveness check lets it match only a live entry.
            return m_dictionary.ContainsKey(new WeakRefKey<TKey>(key, m_equalityComparer.GetHashCode(key)));
        }

        #endregion

        #region ICollection<KeyValuePair<TKey, TValue>> Members

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            m_dictionary.Clear();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            if (!TryGetValue(item.Key, out value))
            {
                return false;
            }
            // Values are compared with object.Equals, so the pair matches only when the key is
            // present with an equal value; two nulls count as equal.
            return object.Equals(value, item.Value);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            foreach (KeyValuePair<WeakRefKey<TKey>, TValue> pair in m_dictionary)
            {
                // A key collected before the copy is written as null.
                array[arrayIndex] = new KeyValuePair<TKey, TValue>(pair.Key.Target, pair.Value);
                arrayIndex++;
            }
        }

        public int Count
        {
            // Includes dead entries that were not yet purged.
            get { return m_dictionary.Count; }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return Remove(item.Key);
        }

        #endregion

        #region IDictionary<TKey, TValue> Members

        public ICollection<TKey> Keys
        {
            get { return m_keyCollection; }
        }

        public bool Remove(TKey key)
        {
            RemoveWeakReferences();
            return m_dictionary.Remove(new WeakRefKey<TKey>(key, m_equalityComparer.GetHashCode(key)));
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return m_dictionary.TryGetValue(new WeakRefKey<TKey>(key, m_equalityComparer.GetHashCode(key)), out value);
        }

        public ICollection<TValue> Values
        {
            // Also holds the values of keys that were collected but not yet purged.
            get { return m_dictionary.Values; }
        }

        public TValue this[TKey key]
        {
            get
            {
                // Throws KeyNotFoundException when no equal live key is present.
                return m_dictionary[new WeakRefKey<TKey>(key, m_equalityComparer.GetHashCode(key))];
            }
            set
            {
                RemoveWeakReferences();
                // Adds the key, or overwrites the value of an equal live key.
                m_dictionary[new WeakRefKey<TKey>(key, m_equalityComparer.GetHashCode(key))] = value;
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (KeyValuePair<WeakRefKey<TKey>, TValue> item in m_dictionary)
            {
                TKey key = item.Key.Target;
                // The key is read before IsAlive, so a key reported alive stays reachable while it
                // is yielded.
                if (item.Key.IsAlive)
                {
                    yield return new KeyValuePair<TKey, TValue>(key, item.Value);
                }
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// A read-only key view: Add, Clear and Remove throw NotSupportedException, while Contains
        /// hashes its probe with the dictionary's comparer.
        /// </summary>
        private class WeakCollection<T> : ICollection<T>
            where T : class
        {
            private ICollection<WeakRefKey<T>> m_collection;
            private IEqualityComparer<T> m_comparer;

            public WeakCollection(ICollection<WeakRefKey<T>> collection, IEqualityComparer<T> comparer)
            {
                m_collection = collection;
                m_comparer = comparer;
            }

            public void Add(T item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(T item)
            {
                return m_collection.Contains(new WeakRefKey<T>(item, m_comparer.GetHashCode(item)));
            }

            public void CopyTo(T[] array, int arrayIndex)
            {
                foreach (WeakRefKey<T> item in m_collection)
                {
                    array[arrayIndex] = item.Target;
                    arrayIndex++;
                }
            }

            public int Count
            {
                get { return m_collection.Count; }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public bool Remove(T item)
            {
                throw new NotSupportedException();
            }

            public IEnumerator<T> GetEnumerator()
            {
                foreach (WeakRefKey<T> item in m_collection)
                {
                    T value = item.Target;
                    if (item.IsAlive)
                    {
                        yield return value;
                    }
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
