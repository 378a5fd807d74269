/*
 * Holds a keyed map of byte arrays, each tagged with a Version, and writes or reads it as one
 * blob: a four-byte class version followed by the dictionary serialized through DefaultFormatter.
 * StoreInfoV1 fills instances with SetData, merges them with MergeIn and calls Save; Load reverses
 * this and always goes through Load_v1. All state lives in m_data, which the indexer, Remove
 * overloads, enumerators and TryGetValue use directly.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using log4net;
using ElnoVan;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    /// <summary>This is a very simple class that provides a way to associate a version number with your data.</summary>
    internal sealed class VersionedSavingData<TKey> : IEnumerable<KeyValuePair<TKey, DataToSave>>
    {
        /// <summary>
        /// Runs once per closed TKey type; a TKey without SerializableAttribute makes the first use
        /// of that VersionedSavingData&lt;TKey&gt; fail with a TypeInitializationException wrapping
        /// this ArgumentException.
        /// </summary>
        static VersionedSavingData()
        {
            logger = LogManager.GetLogger(typeof(VersionedSavingData<TKey>));
            //test if this is a serializable type
            var attr = Attribute.GetCustomAttribute(typeof(TKey), typeof (SerializableAttribute));
            if(attr == null)
                throw new ArgumentException("TKey must be serializable.", "TKey");
        }

        private const int ClassVersion = 1;
        static ILog logger;

        #region Static Methods
        public static VersionedSavingData<TKey> Load(Stream loadStream)
        {
            System.IO.BinaryReader reader = new System.IO.BinaryReader(loadStream);
            int ver = reader.ReadInt32();
            // A newer stored version is only logged; the payload is still read as version 1, and
            // the version has already been consumed, so Load_v1 starts at the dictionary.
            if (ver > ClassVersion && logger.IsInfoEnabled)
                logger.Info("loading data from a newer version than this object - some data may be lost");

            return Load_v1(loadStream);
        }
        #endregion
        #region Constructor And Initializer
        public VersionedSavingData() { }

        #endregion

        #region public Methods
        /// <summary>
        /// Takes an incoming entry when its key is absent or its Version is strictly newer, and
        /// returns those keys. Example: existing 1.0 and incoming 1.2 takes the incoming value;
        /// incoming 1.0 keeps the existing one. The DataToSave references are shared, not copied.
        /// </summary>
        public IList<TKey> MergeIn(VersionedSavingData<TKey> toAddIn)
        {
            List<TKey> addedKeys = new List<TKey>();
            DataToSave existing;
            foreach (KeyValuePair<TKey, DataToSave> dataToKeep in toAddIn.m_data)
            {
                if (!m_data.TryGetValue(dataToKeep.Key, out existing) ||
                    existing.Version < dataToKeep.Value.Version)
                {
                    addedKeys.Add(dataToKeep.Key);
                    m_data[dataToKeep.Key] = dataToKeep.Value;
                }
            }
            return addedKeys;
        }

        public void Save(Stream saveStream)
        {
            saveStream.Write(BitConverter.GetBytes(ClassVersion), 0, 4);
            //save the data!
            DefaultFormatter.Serialize(saveStream, m_data);
        }

        public void SetData(TKey key, Version version, byte[] data)
        {
            this[key] = new DataToSave(version, data);
        }

        public void SetData(TKey key, DataToSave dataToSave)
        {
            this[key] = dataToSave;
        }

        /// <summary>
        /// Keys are gathered first and removed in a second loop because removing from a Dictionary
        /// while enumerating it throws. Example: maxVersion 2.0 with entries 1.5, 2.0 and 2.1
        /// removes only 2.1.
        /// </summary>
        public IList<KeyValuePair<TKey, DataToSave>> RemoveForVersion(Version maxVersion)
        {
            if (ReferenceEquals(maxVersion, null))
                throw new ArgumentNullException("maxVersion", "maxVersion cannot be null");

            List<KeyValuePair<TKey, DataToSave>> removedKeys = new List<KeyValuePair<TKey, DataToSave>>();
            foreach (var pair in m_data)
            {
                if (pair.Value.Version > maxVersion)
                    removedKeys.Add(pair);
            }
            foreach (KeyValuePair<TKey, DataToSave> removedKey in removedKeys)
            {
                m_data.Remove(removedKey.Key);
            }
            return removedKeys;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Keys and Data are live views of m_data, so they change with later SetData or Remove
        /// calls.
        /// </summary>
        public ICollection<TKey> Keys { [DebuggerStepThrough] get { return m_data.Keys; } }

        public ICollection<DataToSave> Data { [DebuggerStepThrough] get { return m_data.Values; } }

        public DataToSave this[TKey key]
        {
            [DebuggerStepThrough]
            get { return m_data[key]; }
            set
            {
                //version and data cannot be null or we will have issues when serializing the object in the Save method.
                if (value == null)
                    throw new ArgumentNullException("value", "value cannot be null");

                m_data[key] = value;
            }
        }
        #endregion

        #region internal Methods
        internal void Remove(IEnumerable<TKey> toRemove)
        {
            foreach (TKey guid in toRemove)
            {
                m_data.Remove(guid);
            }
        }

        public void Remove(TKey key)
        {
            m_data.Remove(key);
        }
        #endregion

        #region private Methods
        private static VersionedSavingData<TKey> Load_v1(Stream loadStream)
        {
            VersionedSavingData<TKey> returnValue = new VersionedSavingData<TKey>();

            // The stream must hold a Dictionary<TKey, DataToSave> here or the cast throws; it
            // replaces the empty dictionary from the field initializer.
            returnValue.m_data = (Dictionary<TKey, DataToSave>)DefaultFormatter.Deserialize(loadStream);

            return returnValue;
        }
        #endregion

        private Dictionary<TKey, DataToSave> m_data = new Dictionary<TKey, DataToSave>();


        #region IEnumerable<KeyValuePair<TKey,DataToSave>> Members

        public IEnumerator<KeyValuePair<TKey, DataToSave>> GetEnumerator()
        {
            return m_data.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_data.GetEnumerator();
        }

        public bool TryGetValue(TKey key, out DataToSave data)
        {
            return m_data.TryGetValue(key, out data);
        }
        #endregion
    }




    /// <summary>
    /// Serializable because instances are written inside m_data by Save. The constructor rejects a
    /// null version but accepts a null byte array, which is why the loaders check Data for null.
    /// </summary>
    [Serializable]
    [DebuggerStepThrough]
    internal sealed class DataToSave
    {
        public DataToSave(Version version, byte[] data)
        {
            if (ReferenceEquals(version, null))
                throw new ArgumentNullException("version", "version cannot be null");

            Data = data;
            Version = version;
        }

        #region Properties
        public byte[] Data { get; private set; }

        public Version Version { get; private set; }
        #endregion
    }
}
