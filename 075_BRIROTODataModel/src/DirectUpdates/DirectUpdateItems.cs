/*
 * Keeps the set of IChangingValue items watched by one DirectUpdate, keyed by reference identity,
 * each with a holder for the last value delivered. Add, Remove and Clear change the set and notify
 * the owner, which keeps its per-source registrations in step. The locked members lock the owner's
 * m_2_localLock through SyncRoot, so membership changes cannot interleave with the owner's event
 * handling or UpdateToCurrentValues.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using System.Collections;
using ElnoVan;

namespace BRIROTO.DataModel.DirectUpdates
{
    /// <summary>
    /// <b>Non-Drived</b><br/>
    /// Basically an ICollection of IChangingValue.
    /// </summary>
    public class DirectUpdateItems : ICollection<IChangingValue>, ICollection
    {
        DirectUpdate m_owner;
        /// <summary>
        /// Reference identity means two distinct value objects that compare equal are both kept.
        /// </summary>
        internal Dictionary<IChangingValue, ValueData> m_values_2 = new Dictionary<IChangingValue, ValueData>(RefEqualityComparer<IChangingValue>.Instance);

        internal DirectUpdateItems(DirectUpdate owner)
        {
            m_owner = owner;
        }

        #region ICollection<DirectUpdateItem> Members

        /// <summary>
        /// Add a source to listen to.
        /// </summary>
        /// <param name="item"></param>
        public void Add(IChangingValue item)
        {
            lock (this.SyncRoot)
            {
                if (Object.ReferenceEquals(item, null))
                    { throw new ArgumentNullException("item", "Cannot add null to collection"); }
                // Adding an item already present is ignored, so the owner's listener count rises
                // once per distinct item.
                if (m_values_2.ContainsKey(item))
                    { return; }

                // The holder starts with null Data, so the first full refresh for this item passes
                // the timestamp check.
                m_values_2.Add(item, new ValueData());
                m_owner.ItemAdded_Unlocked2(item);
            }
        }

        /// <summary>
        /// Clear the collection.
        /// </summary>
        public void Clear()
        {
            lock (this.SyncRoot)
            {
                // Each key is reported to the owner before the dictionary is cleared, so every
                // source registration is released.
                foreach (IChangingValue cv in m_values_2.Keys)
                {
                    m_owner.ItemRemoved_Unlocked2(cv);
                }
                m_values_2.Clear();
            }
        }

        /// <summary>
        /// Is the specified item in the collection?
        /// </summary>
        /// <param name="item"></param>
        public bool Contains(IChangingValue item)
        {
            // Null counts as absent here, while Add and Remove throw on null.
            if (Object.ReferenceEquals(item, null)) { return false; }
            lock (this.SyncRoot)
            {
                return m_values_2.ContainsKey(item);
            }
        }

        /// <summary>
        /// Copy to an array.
        /// </summary>
        public void CopyTo(IChangingValue[] array, int arrayIndex)
        {
            lock (this.SyncRoot)
            {
                m_values_2.Keys.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// The size of the collection.
        /// </summary>
        public int Count
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                lock (this.SyncRoot)
                {
                    return m_values_2.Count;
                }
            }
        }

        /// <summary>
        /// Is the collection read only?
        /// </summary>
        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Remove the specified item from the collection.
        /// </summary>
        public bool Remove(IChangingValue item)
        {
            lock (this.SyncRoot)
            {
                if (Object.ReferenceEquals(item, null))
                    { throw new ArgumentNullException("item", "Cannot add null to collection"); }
                // Removing an absent item returns false without notifying the owner.
                if (!m_values_2.Remove(item))
                    { return false; }
                m_owner.ItemRemoved_Unlocked2(item);
                return true;
            }
        }

        #endregion
        #region IEnumerable<DirectUpdateItem> Members

        /// <summary>
        /// Enumerate the items in the collection.
        /// </summary>
        public IEnumerator<IChangingValue> GetEnumerator()
        {
            return m_values_2.Keys.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            lock (this.SyncRoot)
            {
                ((ICollection)m_values_2.Keys).CopyTo(array, index);
            }
        }

        /// <summary>
        /// Reports true because the locking members lock SyncRoot.
        /// </summary>
        public bool IsSynchronized { get { return true; } }

        public object SyncRoot { get { return this.m_owner.m_2_localLock; } }

        #endregion

        /// <summary>
        /// A mutable holder, so the handler can replace Data without replacing the dictionary's
        /// entries.
        /// </summary>
        internal class ValueData
        {
            public KindredData Data;
        }
    }
}
