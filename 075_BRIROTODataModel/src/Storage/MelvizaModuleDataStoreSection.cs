/*
 * Store section whose header must be a MelvizaModuleDataStore and which holds further module data
 * stores keyed by guid in a ModuleSectDict. That dictionary is either purely in memory or seeded
 * from a back source and filled lazily. Setting the time stamp pushes it to the header and to
 * every module data value, and equality and hashing cover the header plus all module data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRIROTO.DataModel.Storage
{
    using ElnoVan;
    /// <summary>
    /// Section whose header must be an MelvizaModuleDataStore. Module data is held in a ModuleSectDict,
    /// loaded lazily when a back source is given.
    /// </summary>
    public sealed class MelvizaModuleDataStoreSection : MelvizaStoreSection
    {
        public IDictionary<Guid, MelvizaModuleDataStore> ModuleData { get; private set; }
        public override MelvizaStore Header
        {
            get
            {
                return base.Header;
            }

            set
            {
                // Rejects any other header type, so ModuleDataHeader can cast without checking.
                if (!(value is MelvizaModuleDataStore))
                    throw new ArgumentException("Header must be " + typeof(MelvizaModuleDataStore).Name);
                base.Header = value;
            }
        }
        public override DateTime UtcTimeStamp 
        { 
            get
            {
                return base.UtcTimeStamp;
            }
            set
            {
                // The base setter stamps the header; then every value is stamped, which loads each
                // entry still held only in the back source.
                base.UtcTimeStamp = value;
                foreach (MelvizaModuleDataStore item in ModuleData.Values)
                {
                    item.UtcTimeStamp = value;
                }
            }
        }
        public MelvizaModuleDataStore ModuleDataHeader { get { return (MelvizaModuleDataStore)Header; } }
        public MelvizaModuleDataStoreSection()
        {
            ModuleData = new ModuleSectDict(this);
        }
        public MelvizaModuleDataStoreSection(IModuleStoreSectionDict moduleData)
        {
            ModuleData = new ModuleSectDict(this, moduleData);
        }

        public override int GetHashCode()
        {
            // Enumerating Values loads every lazy entry before the hashes are combined with the
            // header's hash.
            return IntHashAlgorithm.GetHashCode(ModuleData.Values.Cast<object>().ToArray(),base.GetHashCode());
        }

        public override bool Equals(MelvizaStoreSection other)
        {
            if (!base.Equals(other))
                return false;
            // The cast holds because the base Equals already required the same runtime type.
            MelvizaModuleDataStoreSection otherSection = (MelvizaModuleDataStoreSection)other;
            if (ModuleData.Count != otherSection.ModuleData.Count)
                return false;
            MelvizaModuleDataStore otherData;
            // Matches the count first, then looks up each key in the other section and compares
            // values, so equal sections must hold the same guids with equal stores.
            foreach (var kvp in ModuleData)
            {
                if (!otherSection.ModuleData.TryGetValue(kvp.Key, out otherData))
                    return false;
                if (!kvp.Value.Equals(otherData))
                    return false;
            }
            return true;
        }
    }
}
