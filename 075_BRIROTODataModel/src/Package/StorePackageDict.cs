/*
 * Exposes the module data parts stored in one sub-folder of a StorePackage as a dictionary keyed
 * by guid, and can serve as the back source of ModuleSectDict through IModuleStoreSectionDict. The
 * constructor lists the folder and records each guid-named file as a key with a null placeholder.
 * Reads go through ReadPart, which gets the type store from the supplied callback and reads the
 * part from the package on every call without keeping it. WritePart and Set keep the written
 * object in the map and forward it to the package. Add and the indexer setter are unsupported, and
 * Remove and Clear delete files and need a writable package.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace BRIROTO.DataModel.Package
{
    using Storage;
    using ElnoVan;
    using ConfigXml;
    using GUI.Utilities;
 
    /// <summary>
    /// A dictionary that works directly with a StorePackage. Does not cache.
    /// </summary>
    internal class StorePackageDict : IModuleStoreSectionDict, IEnumerable<ModuleDataStoreFileV2>
    {
        /// <summary>
        /// Folder inside the package that holds one file per guid; every path built here joins it
        /// with the file name derived from a guid.
        /// </summary>
        string m_subFolder;
        /// <summary>
        /// Known guids. A value stays null until WritePart or Set stores an object, because
        /// ReadPart never writes back, so null means the part exists in the package and is read on
        /// demand.
        /// </summary>
        Dictionary<Guid, ModuleDataStoreFileV2> m_data;
        StorePackage m_storePackage;
        /// <summary>
        /// Built once in the constructor and returned by Values, so every call hands out the same
        /// read-only view.
        /// </summary>
        ValueCollection m_valCollection;
        /// <summary>
        /// Inits the dictionary using the specific package as back-end.
        /// </summary>
        /// <param name="subFolder"></param>
        /// <param name="storePackage"></param>
        /// <param name="getTypeStore"></param>
        public StorePackageDict(string subFolder, StorePackage storePackage, Func<Guid, MelvizaModuleDataStore> getTypeStore)
        {
            // With a null package the map starts empty and only WritePart or Set can add keys.
            this.m_subFolder = subFolder;
            m_data = new Dictionary<Guid, ModuleDataStoreFileV2>();
            this.m_storePackage = storePackage;
            this.m_getTypeStore = getTypeStore;
            //If there is a storePackage, read the existing guids.
            if (m_storePackage.IsNotNull())
            {
                // The folder listing is read while holding the package's Lock, so it is
                // consistent with any code that changes files under the same lock.
                lock (m_storePackage.Lock)
                {
                    PackageDir dir = m_storePackage.GetDirectory(m_subFolder);
                    if (dir.IsNotNull())
                        foreach (PackageFile file in dir.Files.Values)
                        {
                            Guid guid = Guid.Empty;
                            // Only files whose name without extension parses as a guid become
                            // keys; two files with the same guid name but different extensions
                            // would make Add throw.
                            if (Math2.TryParseGuid(Path.GetFileNameWithoutExtension(file.Name), out guid))
                                m_data.Add(guid, null);
                        }
                }
            }
            m_valCollection = new ValueCollection(this);
        }

        #region IDictionary<Guid,MelvizaModuleDataStore> Members

        /// <summary>
        /// New entries come in only through WritePart or Set.
        /// </summary>
        public void Add(Guid key, MelvizaModuleDataStore value)
        {
            throw new NotSupportedException();
        }

        public bool ContainsKey(Guid key)
        {
            return m_data.ContainsKey(key);
        }

        public ICollection<Guid> Keys
        {
            get { return m_data.Keys; }
        }

        /// <summary>
        /// Needs a writable package. The key leaves the map first and the file is deleted only if
        /// the key was known, so an unknown guid returns false without touching the package.
        /// </summary>
        public bool Remove(Guid key)
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Cannot remove item when read-only");
            if (m_data.Remove(key))
            {
                m_storePackage.DeletePath(StorePackage.GetStorePath(m_subFolder, ModuleDataStoreFileV2.GetFileName(key)));
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Gives the module data store for a guid; a null result makes ReadPart return null, so
        /// that guid reads as missing.
        /// </summary>
        Func<Guid, MelvizaModuleDataStore> m_getTypeStore;
        /// <summary>
        /// Returns false both for an unknown guid and for a known guid whose store the callback
        /// cannot supply.
        /// </summary>
        public bool TryGetValue(Guid key, out MelvizaModuleDataStore value)
        {
            ModuleDataStoreFileV2 part = ReadPart(key);
            if (part.IsNull())
            {
                value = null;
                return false;
            }
            value = part.ModuleDataStore;
            return true;
        }

        public ICollection<MelvizaModuleDataStore> Values
        {
            get { return m_valCollection; }
        }

        /// <summary>
        /// An unknown key throws, while a known key whose part cannot be resolved returns null,
        /// which the enumerators then skip.
        /// </summary>
        public MelvizaModuleDataStore this[Guid key]
        {
            get
            {
                ModuleDataStoreFileV2 part = ReadPart(key);
                if (part.IsNull())
                {
                    if (!ContainsKey(key))
                        throw new ArgumentOutOfRangeException("key does not exist");
                    return null;
                }
                return part.ModuleDataStore;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        #region ICollection<KeyValuePair<Guid,MelvizaModuleDataStore>> Members

        public void Add(KeyValuePair<Guid, MelvizaModuleDataStore> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Throws on a read-only package before any file is deleted; otherwise deletes the file of
        /// each key, then empties the map.
        /// </summary>
        public void Clear()
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Cannot clear all items when read-only");
            foreach (var guid in m_data.Keys)
            {
                m_storePackage.DeletePath(StorePackage.GetStorePath(m_subFolder, ModuleDataStoreFileV2.GetFileName(guid)));
            }
            m_data.Clear();
        }

        /// <summary>
        /// Only the key is checked; the value in the pair is ignored.
        /// </summary>
        public bool Contains(KeyValuePair<Guid, MelvizaModuleDataStore> item)
        {
            return m_data.ContainsKey(item.Key);
        }

        /// <summary>
        /// Writes only the pairs the enumerator yields, so fewer than Count items may be written
        /// when some parts cannot be resolved.
        /// </summary>
        public void CopyTo(KeyValuePair<Guid, MelvizaModuleDataStore>[] array, int arrayIndex)
        {
            foreach (var item in this)
            {
                array[arrayIndex] = item;
                arrayIndex++;
            }
        }

        /// <summary>
        /// Counts every known guid, including those whose part may fail to resolve.
        /// </summary>
        public int Count { get { return m_data.Count; } }

        public bool IsReadOnly
        {
            get { return !m_storePackage.CanWrite; }
        }

        public bool Remove(KeyValuePair<Guid, MelvizaModuleDataStore> item)
        {
            return Remove(item.Key);
        }

        /// <summary>
        /// Each step reads through the indexer, so enumerating reads every part not written through
        /// WritePart or Set from the package again.
        /// </summary>
        public IEnumerator<KeyValuePair<Guid, MelvizaModuleDataStore>> GetEnumerator()
        {
            foreach (var guid in m_data.Keys)
            {
                MelvizaModuleDataStore val = this[guid];
                if (!val.IsNull()) // in case it was removed since reading guid
                    yield return new KeyValuePair<Guid, MelvizaModuleDataStore>(guid, val);
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// An unknown guid gives null and a stored object from WritePart or Set is returned as is.
        /// Otherwise a new ModuleDataStoreFileV2 is built around the type store and filled from the
        /// package file, and it is not kept in m_data, so the next call reads again.
        /// </summary>
        private ModuleDataStoreFileV2 ReadPart(Guid guid)
        {
            ModuleDataStoreFileV2 ret;
            if (!m_data.TryGetValue(guid, out ret))
                return null;
            if (ret.IsNotNull())
                return ret;
            //first read its module store
            ret = new ModuleDataStoreFileV2(false)
            {
                Store = m_getTypeStore(guid)
            };
            // Stops before touching the package when the callback has no store for this guid.
            if (ret.Store.IsNull())
                return null;
            //now read its module data store
            m_storePackage.ReadPart(m_subFolder, ModuleDataStoreFile.GetFileName(guid), true, ret);
            return ret;
        }

        #region IModuleStoreSectionDict Members

        /// <summary>
        /// Only the runtime type of moduleData is used, as the type recorded with the part.
        /// </summary>
        public void WritePart(MelvizaModuleDataStore store, IModuleData moduleData)
        {
            if (moduleData.IsNull())
                throw new ArgumentNullException("moduleData");
            WritePart(store, moduleData.GetType());
        }

        public void WritePart(MelvizaModuleDataStore store, Type savingType)
        {
            if (store.IsNull())
                throw new ArgumentNullException("store");
            if (savingType.IsNull())
                throw new ArgumentNullException("savingType");
            // The part name comes from the store's DataGuid and the type info from savingType.
            ModuleDataStoreFileV2 toSave = new ModuleDataStoreFileV2(false);
            toSave.Store = store;
            toSave.PartName = ModuleDataStoreFileV2.GetFileName(store.DataGuid);
            toSave.ClassTypeInfo = new TypeInfo(savingType);
            WritePart(toSave);
        }

        /// <summary>
        /// The map entry is set before writing, so later reads return this object even without a
        /// package; an existing entry for the same guid is replaced.
        /// </summary>
        public void WritePart(ModuleDataStoreFileV2 toSave)
        {
            m_data[toSave.ModuleDataStore.DataGuid] = toSave;
            if (m_storePackage.IsNotNull())
                m_storePackage.WritePart(m_subFolder, toSave);
        }

        public void Set(MelvizaModuleDataStore store, IModuleData moduleData)
        {
            WritePart(store, moduleData);
        }

        /// <summary>
        /// Does the same as WritePart for a ready-made file object.
        /// </summary>
        public void Set(ModuleDataStoreFileV2 store)
        {
            m_data[store.ModuleDataStore.DataGuid] = store;
            if (m_storePackage.IsNotNull())
                m_storePackage.WritePart(m_subFolder, store);
        }

        /// <summary>
        /// Yields the file objects for keys whose part resolves, reading them through ReadPart.
        /// </summary>
        IEnumerator<ModuleDataStoreFileV2> IEnumerable<ModuleDataStoreFileV2>.GetEnumerator()
        {
            foreach (var kvp in this)
            {
                ModuleDataStoreFileV2 ret = ReadPart(kvp.Key);
                if (ret.IsNotNull())
                    yield return ret;
            }
        }
        #endregion

        /// <summary>
        /// Read-only view of the values. Count is the owner's Count, which includes unresolved
        /// keys, so enumeration can yield fewer items than Count.
        /// </summary>
        private class ValueCollection : ICollection<MelvizaModuleDataStore>
        {
            private StorePackageDict m_owner;
            public ValueCollection(StorePackageDict owner)
            {
                m_owner = owner;
            }

            #region ICollection<MelvizaModuleDataStore> Members

            public void Add(MelvizaModuleDataStore item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Linear search that reads each part and compares it with object.Equals.
            /// </summary>
            public bool Contains(MelvizaModuleDataStore item)
            {
                foreach (var val  in this)
                {
                    if(Equals(item,val))
                        return true;
                }
                return false;
            }

            public void CopyTo(MelvizaModuleDataStore[] array, int arrayIndex)
            {
                foreach (var item in this)
                {
                    array[arrayIndex] = item;
                    arrayIndex++;
                }
            }

            public int Count
            {
                get { return m_owner.Count; }
            }

            public bool IsReadOnly { get { return true; } }

            public bool Remove(MelvizaModuleDataStore item)
            {
                throw new NotSupportedException();
            }

            public IEnumerator<MelvizaModuleDataStore> GetEnumerator()
            {
                foreach (Guid guid in m_owner.Keys)
                {
                    MelvizaModuleDataStore ret = m_owner[guid];
                    if (!ret.IsNull())
                        yield return ret;
                }
            }
            #endregion

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
