/*
 * A set that holds its members weakly. Each item is wrapped in a WeakRefKey that stores its hash
 * from the given comparer, and the inner HashSet matches these keys through WeakEqualityComparer.
 * Add and Remove first purge entries whose targets were collected. Contains, Count and CopyTo do
 * not purge, so Count can include dead entries, while enumeration skips them.
 */
using System;
using System.Collections.Generic;

namespace ElnoVan
{
    public class WeakHashSet<T> : ICollection<T>
        where T : class
    {
        private HashSet<WeakRefKey<T>> m_hashSet;
        private IEqualityComparer<T> m_equalityComparer;

        #region Constructors

        public WeakHashSet()
            : this(RefEqualityComparer<T>.Instance)
        {
        }

        public WeakHashSet(IEqualityComparer<T> comparer)
        {
            // The same comparer hashes items here and compares targets inside
            // WeakEqualityComparer, so the two agree.
            if (object.ReferenceEquals(comparer, null))
            {
                throw new ArgumentNullException("comparer");
            }

            m_equalityComparer = comparer;
            m_hashSet = new HashSet<WeakRefKey<T>>(new WeakEqualityComparer<T>(comparer));
        }

        #endregion

        #region Public Methods

        public void RemoveWeakReferences()
        {
            m_hashSet.RemoveWhere(item => !item.IsAlive);
        }

        #endregion

        #region ICollection<T> Members

        public void Add(T item)
        {
            RemoveWeakReferences();
            // The caller's item stays alive through the call, so the new key cannot be dead when
            // it is added.
            m_hashSet.Add(new WeakRefKey<T>(item, m_equalityComparer.GetHashCode(item)));
        }

        public void Clear()
        {
            m_hashSet.Clear();
        }

        public bool Contains(T item)
        {
            return m_hashSet.Contains(new WeakRefKey<T>(item, m_equalityComparer.GetHashCode(item)));
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (WeakRefKey<T> item in m_hashSet)
            {
                // A target collected before the copy is written as null.
                array[arrayIndex] = item.Target;
                arrayIndex++;
            }
        }

        public int Count
        {
            get { return m_hashSet.Count; }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return ((ICollection<WeakRefKey<T>>)m_hashSet).IsReadOnly; }
        }

        public bool Remove(T item)
        {
            RemoveWeakReferences();
            return m_hashSet.Remove(new WeakRefKey<T>(item, m_equalityComparer.GetHashCode(item)));
        }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            foreach (WeakRefKey<T> weakItem in m_hashSet)
            {
                T item = weakItem.Target;
                // Target is read before IsAlive, so an item reported alive stays reachable while
                // it is yielded.
                if (weakItem.IsAlive)
                {
                    yield return item;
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
    }
}
