/*
 * Holds the identity shared by every stored part, namely the module ID, saved version and a
 * creation timestamp, together with an abstract XML payload. Equality and hashing serialize the
 * payload and combine it with the ID and version, so two stores are equal when they describe the
 * same data, not when they are the same object. MelvizaModuleDataStore adds a DataGuid to that
 * identity and fills its header fields from module data.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using BRIROTO.DataModel.Package;
using ElnoVan;

namespace BRIROTO.DataModel.Storage
{
    /// <summary>
    /// Underlying information store for MELVIZA & DCIM
    /// </summary>
    public abstract class MelvizaStore : IStoredDataNativeV2, IEquatable<MelvizaStore>
    {
        /// <summary>
        /// Module ID header element, header only
        /// </summary>
        public UnknownId ModuleID
        {
            get;
            set;
        }

        /// <summary>
        /// Version of Module.ModuleSaveId associated with this data, set on load to the saved version
        /// </summary>
        public Version SavedVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Save Time info Header data, header only
        /// </summary>
        public DateTime UtcTimeStamp
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes the timestamp while leaving other info to the derived class
        /// </summary>
        public MelvizaStore()
        {
            // The timestamp is set once at construction and is not part of equality or the hash.
            UtcTimeStamp = DateTime.UtcNow;
        }

        /// <summary>
        /// Sealed so that every object-level comparison goes through the typed Equals overrides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return Equals(obj as MelvizaStore);
        }

        /// <summary>
        /// The hash covers the serialized payload bytes plus the ID and version, the same inputs
        /// Equals compares. Each call serializes the whole payload.
        /// </summary>
        public override int GetHashCode()
        {
            var retVal = 0;
            using (var ms = new MemoryStream())
            {
                var xmlWriter = StorePackage.GetSubPartWriter(ms);
                SaveData(xmlWriter);
                retVal = IntHashAlgorithm.GetHashCode(ms.ToArray());
            }
            return IntHashAlgorithm.GetHashCode(new object[] { ModuleID, SavedVersion }, retVal);
        }

        public static bool operator ==(MelvizaStore first, MelvizaStore second)
        {
            // The same reference short-circuits to true. If exactly one side is null the result is
            // false. Otherwise the typed Equals decides.
            if (first.RefEquals(second))
                return true;
            if (first.IsNull() || second.IsNull())
                return false;
            return first.Equals(second);
        }

        public static bool operator !=(MelvizaStore first, MelvizaStore second)
        {
            return !(first == second);
        }

        #region IStoredDataNative Members

        public abstract void SaveData(XmlWriter writer);

        public abstract void LoadData(XmlReaderEx reader);

        #endregion

        #region IsByteArrayIdentical
        /// <summary>
        /// The C runtime's memcmp is used to compare payload byte blocks.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int memcmp(byte[] b1, byte[] b2, UIntPtr count);
        #endregion

        #region IEquatable<MelvizaStore> Members
        /// <summary>
        /// Cheap checks run first: null, reference, exact runtime type, module ID and version. Only
        /// then are both payloads serialized and compared, first by length and then in 1024-byte
        /// blocks.
        /// </summary>
        public virtual bool Equals(MelvizaStore other)
        {
            if (other.IsNull())
                return false;

            if (this.RefEquals(other))
                return true;

            // The runtime types must match exactly, so instances of different derived types are
            // never equal even when their payloads match.
            if (this.GetType() != other.GetType())
                return false;

            if (!ModuleID.Equals(other.ModuleID))
                return false;

            if (SavedVersion != other.SavedVersion)
                return false;

            using (var m = new MemoryStream())
            {
                // The writer is disposed before the length is read, so all of its output has
                // reached the stream.
                using (var writer = StorePackage.GetSubPartWriter(m))
                    SaveData(writer);

                using (var m2 = new MemoryStream())
                {
                    using (var writer = StorePackage.GetSubPartWriter(m2))
                        other.SaveData(writer);

                    // Different lengths settle inequality without a byte comparison.
                    if (m.Length != m2.Length)
                        return false;
                    m.Seek(0, SeekOrigin.Begin);
                    m2.Seek(0, SeekOrigin.Begin);

                    const int byteGroupingSize = 1024;
                    byte[] bytesStore = new byte[byteGroupingSize];
                    byte[] bytesOther = new byte[byteGroupingSize];

                    int bytesRead;
                    while ((bytesRead = m.Read(bytesStore, 0, byteGroupingSize)) > 0)
                    {
                        m2.Read(bytesOther, 0, byteGroupingSize);
                        // Only bytesRead bytes are compared. For a 2500-byte payload the blocks
                        // are 1024, 1024 and 452, so stale bytes left in the buffers from the
                        // previous block are ignored.
                        int cmp=memcmp(bytesStore, bytesOther, new UIntPtr((uint)bytesRead)); 
                        if (cmp != 0)
                            return false;
                    }
                }
            }
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Used by all MELVIZA ModuleData elements
    /// </summary>
    public abstract class MelvizaModuleDataStore : MelvizaStore
    {
        /// <summary>
        /// This identifies which module data the store belongs to and serves as its key in package
        /// dictionaries.
        /// </summary>
        public Guid DataGuid
        {
            get;
            set;
        }

        /// <summary>
        /// The module ID is copied from the owner's ID parts. isConfigData chooses the version
        /// source: the concrete ModuleData's ObjectVersion, which requires that cast to succeed, or
        /// the initialization result's InitializedTo.
        /// </summary>
        public void UpdateMelvizaData(IModuleData moduleData, bool isConfigData)
        {
            DataGuid = moduleData.DataGuid;
            ModuleID = new UnknownId(moduleData.Owner.ModuleID.AllIdParts);
            if (isConfigData)
                SavedVersion = ((ModuleData)moduleData).ObjectVersion;
            else
                SavedVersion = moduleData.InitResult.InitializedTo;
        }

        public void UpdateMelvizaData(IModuleData moduleData, Version version)
        {
            DataGuid = moduleData.DataGuid;
            ModuleID = new UnknownId(moduleData.Owner.ModuleID.AllIdParts);
            SavedVersion = version;
        }

        /// <summary>
        /// DataGuid is folded into the payload-based base hash.
        /// </summary>
        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(new object[] { DataGuid }, base.GetHashCode());
        }

        public override bool Equals(MelvizaStore other)
        {
            var otherModuleDataStore = other as MelvizaModuleDataStore;
            // The GUID is compared only when the other store is also a module-data store. The base
            // then applies its type check and its remaining checks.
            if (otherModuleDataStore.IsNotNull())
                if (!DataGuid.Equals(otherModuleDataStore.DataGuid))
                    return false;
            return base.Equals(other);
        }
    }
}
