using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace ElnoVan
{
    /// <summary>
    /// A read-only wrapper around a HashSet.
    /// </summary>
    /// <typeparam name="T">The type of data stored in the set.</typeparam>
    /// <remarks>ISet was added in .Net 4, so templates/plugins supporting .Net 3.5 will have to use this
    /// class instead of passing ISet&lt;T&gt;.</remarks>
    public class ReadOnlyHashSet<T> : ICollection<T>
    {
        /// <summary>
        /// Holds the caller's set itself, not a copy, so later changes to that set show through
        /// this wrapper.
        /// </summary>
        HashSet<T> m_hashSet;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyHashSet&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="hashSet">The hash set to wrap in this read-only wrapper.</param>
        public ReadOnlyHashSet(HashSet<T> hashSet)
        {
            // No null check is made. A null set is accepted here and only fails when a member is
            // used.
            m_hashSet = hashSet;
        }

        /// <summary>
        /// Gets the comparer.
        /// </summary>
        /// <value>The comparer.</value>
        public IEqualityComparer<T> Comparer
        {
            // Exposes the wrapped set's comparer so callers can apply the same equality rules.
            [DebuggerStepThrough]
            get { return m_hashSet.Comparer; }
        }

        #region IEnumerable<T> Members

        /// <summary>
        /// Explicit implementation, so foreach binds through IEnumerable&lt;T&gt;. It then gets the
        /// set's struct enumerator boxed, which throws if the wrapped set changes during
        /// enumeration.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return m_hashSet.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return m_hashSet.GetEnumerator();
        }

        #endregion

        #region ICollection<T> Members

        /// <summary>
        /// Determines whether the sequence contains a specific element.
        /// </summary>
        /// <param name="item">The item to find.</param>
        /// <returns>true if the item is found; otherwise false.</returns>
        [DebuggerStepThrough]
        public bool Contains(T item)
        {
            // Hash lookup using the wrapped set's comparer.
            return m_hashSet.Contains(item);
        }

        /// <summary>
        /// Copies the items in the sequence to the given array.
        /// </summary>
        /// <param name="array">The array to copy to.</param>
        /// <param name="arrayIndex">Index in the array to start copying.</param>
        [DebuggerStepThrough]
        public void CopyTo(T[] array, int arrayIndex)
        {
            // The target array must have room from arrayIndex for Count items.
            m_hashSet.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of items in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
        /// </summary>
        /// <value></value>
        /// <returns>The number of items contained in the ICollection is the sequence.</returns>
        public int Count
        {
            [DebuggerStepThrough]
            get { return m_hashSet.Count; }
        }

        /// <summary>
        /// The mutators are hidden behind explicit implementations and throw NotSupportedException,
        /// the ICollection&lt;T&gt; convention that matches IsReadOnly returning true.
        /// </summary>
        [DebuggerStepThrough]
        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException();
        }

        [DebuggerStepThrough]
        void ICollection<T>.Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reports true even though the wrapped set itself stays writable through the original
        /// reference.
        /// </summary>
        bool ICollection<T>.IsReadOnly
        {
            [DebuggerStepThrough]
            get { return true; }
        }

        [DebuggerStepThrough]
        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Set Members

        /// <summary>
        /// Determines whether the set is a proper subset of the specified collection.
        /// </summary>
        /// <param name="other">The collection to compare against.</param>
        /// <returns>true if the set is a proper subset of <paramref name="other"/>; otherwise false.</returns>
        [DebuggerStepThrough]
        public bool IsProperSubsetOf(IEnumerable<T> other)
        {
            return m_hashSet.IsProperSubsetOf(other);
        }

        /// <summary>
        /// Determines whether the set is a proper superset of the specified collection.
        /// </summary>
        /// <param name="other">The collection to compare against.</param>
        /// <returns>true if the set is a proper superset of <paramref name="other"/>; otherwise false.</returns>
        [DebuggerStepThrough]
        public bool IsProperSupersetOf(IEnumerable<T> other)
        {
            return m_hashSet.IsProperSupersetOf(other);
        }

        /// <summary>
        /// Determines whether the set is a subset of the specified collection.
        /// </summary>
        /// <param name="other">The collection to compare against.</param>
        /// <returns>true if the set is a subset of <paramref name="other"/>; otherwise false.</returns>
        [DebuggerStepThrough]
        public bool IsSubsetOf(IEnumerable<T> other)
        {
            return m_hashSet.IsSubsetOf(other);
        }

        /// <summary>
        /// Determines whether the set is a superset of the specified collection.
        /// </summary>
        /// <param name="other">The collection to compare against.</param>
        /// <returns>true if the set is a superset of <paramref name="other"/>; otherwise false.</returns>
        [DebuggerStepThrough]
        public bool IsSupersetOf(IEnumerable<T> other)
        {
            return m_hashSet.IsSupersetOf(other);
        }

        /// <summary>
        /// Determines whether the set shares any elements with the specified collection.
        /// </summary>
        /// <param name="other">The collection to compare against.</param>
        /// <returns>true if the set and <paramref name="other"/> share at least one element; otherwise false.</returns>
        [DebuggerStepThrough]
        public bool Overlaps(IEnumerable<T> other)
        {
            return m_hashSet.Overlaps(other);
        }

        /// <summary>
        /// Determines whether the set contains the same elements as the specified collection.
        /// </summary>
        /// <param name="other">The collection to compare against.</param>
        /// <returns>true if the set equals <paramref name="other"/>; otherwise false.</returns>
        [DebuggerStepThrough]
        public bool SetEquals(IEnumerable<T> other)
        {
            return m_hashSet.SetEquals(other);
        }

        #endregion
    }
}
