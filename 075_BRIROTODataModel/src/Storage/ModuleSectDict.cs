/*
 * Dictionary of module data stores for one section, optionally seeded with the keys of a back
 * source whose values are loaded on first access and then kept. Each value added or set is stamped
 * with the owning section's time stamp. A modification counter lets the enumerator detect changes
 * made while it runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace BRIROTO.DataModel.Storage
{
    using ElnoVan;
    /// <summary>
    /// A dictionary that works on the sections.
    /// </summary>
    internal class ModuleSectDict : IDictionary<Guid, MelvizaModuleDataStore>
    {
        private MelvizaStoreSection m_owner;
        /// <summary>
        /// Incremented by Add, Remove, the setter and Clear, but not by lazy loading, so loading
        /// values during enumeration does not trip the enumerator's check.
        /// </summary>
        private int m_modifyIndex;
        /// <summary>
        /// A null value means the entry is only in the back source and not loaded yet; without a
        /// back source no null value is ever stored, because Add rejects null and the setter
        /// removes the key instead.
        /// </summary>
        private Dictionary<Guid, MelvizaModuleDataStore> m_dict = new Dictionary<Guid, MelvizaModuleDataStore>();
        CollectConvert<KeyValuePair<Guid, MelvizaModuleDataStore>, MelvizaModuleDataStore> m_valueCollection;
        IModuleStoreSectionDict m_backDataSource;
        public ModuleSectDict(MelvizaStoreSection owner)
        {
            m_owner = owner;
            m_backDataSource = null;
            // Values maps each pair through the indexer, so reading a value loads it if needed.
            m_valueCollection = new CollectConvert<KeyValuePair<Guid, MelvizaModuleDataStore>, MelvizaModuleDataStore>(this, kvp => this[kvp.Key]);
        }
        public ModuleSectDict(MelvizaStoreSection owner, IModuleStoreSectionDict backDataSource)
        {
            m_owner = owner;
            m_backDataSource = backDataSource;
            m_valueCollection = new CollectConvert<KeyValuePair<Guid, MelvizaModuleDataStore>, MelvizaModuleDataStore>(this, kvp => this[kvp.Key]);
            // Copies only keys; each value is fetched from the back source on first access.
            foreach (var guid in m_backDataSource.Keys)
            {
                m_dict.Add(guid, null);
            }
        }
        #region IDictionary<Guid,MelvizaModuleDataStore> Members

        public void Add(Guid key, MelvizaModuleDataStore value)
        {
            if (value.IsNull())
                throw new ArgumentNullException("value", "cannot set a null value");
            System.Threading.Interlocked.Increment(ref m_modifyIndex);
            // The value takes the owner's time stamp before it is stored.
            value.UtcTimeStamp = m_owner.UtcTimeStamp;
            m_dict.Add(key, value);
        }

        public bool ContainsKey(Guid key)
        {
            return m_dict.ContainsKey(key);
        }

        public ICollection<Guid> Keys
        {
            get { return m_dict.Keys; }
        }

        /// <summary>
        /// Only the in-memory map changes; the back source is not told.
        /// </summary>
        public bool Remove(Guid key)
        {
            System.Threading.Interlocked.Increment(ref m_modifyIndex);
            return m_dict.Remove(key);
        }

        /// <summary>
        /// True only when the key exists and its value is available; an entry whose back source
        /// returns null stays null and reports false.
        /// </summary>
        public bool TryGetValue(Guid key, out MelvizaModuleDataStore value)
        {
            bool ret = m_dict.TryGetValue(key, out value);
            if (ret && value.IsNull())
                value = this[key];
            return ret && value.IsNotNull();
        }

        public ICollection<MelvizaModuleDataStore> Values
        {
            get { return m_valueCollection; }
        }

        public MelvizaModuleDataStore this[Guid key]
        {
            get
            {
                // An unknown key throws from the inner dictionary.
                MelvizaModuleDataStore ret = m_dict[key];
                if (ret.IsNull())
                {
                    // The loaded value is kept so the back source is asked only once per key,
                    // unless it returns null.
                    ret = m_backDataSource[key];
                    m_dict[key] = ret;
                }
                return ret;
            }
            set
            {
                System.Threading.Interlocked.Increment(ref m_modifyIndex);
                // Assigning null removes the key instead of storing it.
                if (value.IsNull())
                {
                    m_dict.Remove(key);
                    return;
                }
                value.UtcTimeStamp = m_owner.UtcTimeStamp;
                m_dict[key] = value;
            }
        }

        #endregion

        #region ICollection<KeyValuePair<Guid,MelvizaModuleDataStore>> Members

        public void Add(KeyValuePair<Guid, MelvizaModuleDataStore> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            System.Threading.Interlocked.Increment(ref m_modifyIndex);
            m_dict.Clear();
        }

        public bool Contains(KeyValuePair<Guid, MelvizaModuleDataStore> item)
        {
            MelvizaModuleDataStore store;
            if (!TryGetValue(item.Key, out store))
                return false;
            // Compares the loaded value with the given one using the value's Equals.
            return store.Equals(item.Value);
        }

        public void CopyTo(KeyValuePair<Guid, MelvizaModuleDataStore>[] array, int arrayIndex)
        {
            foreach (var item in this)
            {
                array[arrayIndex] = item;
                arrayIndex++;
            }
        }

        /// <summary>
        /// Counts unloaded keys too, so enumeration may yield fewer pairs when a back source
        /// returns null.
        /// </summary>
        public int Count { get { return m_dict.Count; } }

        public bool IsReadOnly { get { return false; } }

        public bool Remove(KeyValuePair<Guid, MelvizaModuleDataStore> item)
        {
            return Remove(item.Key);
        }

        public IEnumerator<KeyValuePair<Guid, MelvizaModuleDataStore>> GetEnumerator()
        {
            int start = m_modifyIndex;
            // Copying the keys first lets the loop write loaded values into m_dict without
            // iterating the dictionary it changes.
            List<Guid> keys = new List<Guid>(m_dict.Keys);
            foreach (var guid in keys)
            {
                // Fires only for changes made through this class, between one step and the next.
                if (start != m_modifyIndex)
                    throw new InvalidOperationException("Collection modified during enumeration");
                MelvizaModuleDataStore val = this[guid];
                if (!val.IsNull()) // in case it was removed since reading guid
                    yield return new KeyValuePair<Guid, MelvizaModuleDataStore>(guid, val);
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_dict.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Read-only view that converts each item of a source collection on enumeration; Count is
        /// the source's Count and all changes throw.
        /// </summary>
        private class CollectConvert<TSource, TDest> : ICollection<TDest>
        {
            private ICollection<TSource> m_source;
            private Func<TSource, TDest> m_convert;
            public CollectConvert(ICollection<TSource> source, Func<TSource, TDest> convert)
            {
                m_source = source;
                m_convert = convert;
            }
            #region ICollection<TDest> Members

            public void Add(TDest item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Linear search using object.Equals over converted items.
            /// </summary>
            public bool Contains(TDest item)
            {
                foreach (var val in this)
                {
                    if (Equals(item, val))
                        return true;
                }
                return false;
            }

            public void CopyTo(TDest[] array, int arrayIndex)
            {
                foreach (var item in this)
                {
                    array[arrayIndex] = item;
                    arrayIndex++;
                }
            }

            public int Count
            {
                get { return m_source.Count; }
            }

            public bool IsReadOnly { get { return true; } }

            public bool Remove(TDest item)
            {
                throw new NotSupportedException();
            }

            public IEnumerator<TDest> GetEnumerator()
            {
                foreach (TSource item in m_source)
                {
                    yield return m_convert(item);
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
}
