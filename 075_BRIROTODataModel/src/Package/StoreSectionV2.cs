/*
 * Binds a package subfolder to its header part. For module data, it also binds a dictionary of
 * per-data parts. The header is loaded by the derived constructors through the abstract
 * GetNewHeaderFile. Assigning HeaderStore writes the part at once when the package is writable.
 * ModuleDataStoreSectionV2 supplies the store factories, builds a MelvizaModuleDataStoreSection
 * from the loaded header, and fills itself from another section or from an in-memory section. When
 * merging, it keeps whichever entry has the newer SavedVersion.
 */
using System;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.ConfigXml;
using ElnoVan;
using System.Linq;

namespace BRIROTO.DataModel.Package
{
    /// <summary>
    /// Internal structure to keep track of a package section
    /// </summary>
    abstract class StoreSectionV2
    {
        /// <summary>
        /// Name used for all header files
        /// </summary>
        internal const string HeaderFileName = "_Header";

        /// <summary>
        /// This stays null when there is no package or when the header part could not be read.
        /// </summary>
        StoreFileV2 m_headerStore = null;
        /// <summary>
        /// This is called only through LoadHeaderFromPackage, which derived constructors call after
        /// their own fields are set, because the override may depend on those fields.
        /// </summary>
        protected abstract StoreFileV2 GetNewHeaderFile();

        public string SubFolder
        {
            get;
            private set;
        }

        public StorePackage StorePackage
        {
            get;
            private set;
        }

        public StoreFileV2 HeaderStore
        {
            get { return m_headerStore; }
            set 
            {
                // A null header is rejected. On a writable package the part is written before the
                // field changes, so the old header stays if WritePart throws.
                if (value.IsNull())
                    throw new ArgumentNullException("value");
                if (StorePackage.IsNotNull() && StorePackage.CanWrite)
                    StorePackage.WritePart(SubFolder, value); 
                m_headerStore = value; 
            }
        }

        internal StoreSectionV2(string subFolder, StorePackage storePackage)
        {
            SubFolder = subFolder;
            StorePackage = storePackage;
        }

        protected void LoadHeaderFromPackage()
        {
            if(StorePackage.IsNotNull())
            {
                m_headerStore = GetNewHeaderFile();
                // If the read fails, the header is dropped rather than keeping a partly filled
                // file.
                if (!StorePackage.ReadPart(SubFolder, HeaderFileName, true, m_headerStore))
                    m_headerStore = null;
            }
        }
    }

    /// <summary>
    /// Used by ICustomObjModuleData saves
    /// </summary>
    class ModuleDataStoreSectionV2 : StoreSectionV2
    {
        /// <summary>
        /// These are the per-data parts, keyed by data GUID. The lambda given to the dictionary
        /// produces the store for a GUID.
        /// </summary>
        private StorePackageDict ModuleData;
        /// <summary>
        /// We need to be able to call GetNewObj so that data is with last known configuration.
        /// </summary>
        private Func<MelvizaModuleDataStore> m_getOwnerStore;

        internal ModuleDataStoreSectionV2(ICustomDefModuleData owner, string subFolder, StorePackage storePackage)
            :base(subFolder, storePackage)
        {
            // This must be assigned before LoadHeaderFromPackage, because GetNewHeaderFile calls
            // it.
            m_getOwnerStore = () => owner.GetNewCustomObj();

            ModuleData = new StorePackageDict(subFolder, storePackage,
                    g =>
                    {
                        ModuleData mdTemp;
                        // A GUID the owner no longer has data for yields null instead of a store.
                        if (!owner.Owner.Data.TryGetValue_NoInitialize(g, out mdTemp))
                            return null;
                        // Otherwise the owner supplies the store suited to that module data.
                        return owner.GetStoreForModule(mdTemp);
                    });

            LoadHeaderFromPackage();
        }

        /// <summary>
        /// Constructs the class, storing objects as a Basic settings class
        /// </summary>
        /// <param name="subFolder">The sub folder in the package to look for data</param>
        /// <param name="storePackage">The package from which the data will be read if it exists.</param>
        internal ModuleDataStoreSectionV2(string subFolder, StorePackage storePackage)
            : base(subFolder, storePackage)
        {
            // Without an owner, the header and every entry use raw-XML stores, so the data is
            // carried through unchanged.
            m_getOwnerStore = () => new MelvizaBasicModuleDataStore();
            ModuleData = new StorePackageDict(subFolder, storePackage, g => new MelvizaBasicModuleDataStore());

            LoadHeaderFromPackage();
        }

        /// <summary>
        /// Expects a loaded header of type ModuleDataStoreFileV2. The new section gets a fresh
        /// header store from the factory, and only the header's GUID, module ID and saved version
        /// are copied into it, not its payload.
        /// </summary>
        public MelvizaModuleDataStoreSection GetMelvizaStore()
        {
            var section = new MelvizaModuleDataStoreSection(ModuleData);

            var header = (ModuleDataStoreFileV2)HeaderStore;
            section.Header = m_getOwnerStore();
            section.ModuleDataHeader.DataGuid = header.ModuleDataStore.DataGuid;
            section.ModuleDataHeader.ModuleID = header.ModuleDataStore.ModuleID;
            section.ModuleDataHeader.SavedVersion = header.ModuleDataStore.SavedVersion;
            return section;
        }

        #region OverRides
        protected override StoreFileV2 GetNewHeaderFile()
        {
            // A header part whose store comes from the current factory, so reading it uses the
            // latest configuration.
            return new ModuleDataStoreFileV2(true) { Store = m_getOwnerStore() };
        }

        /// <summary>
        /// Without merging, the input header replaces this one when it has one, all entries are
        /// cleared, and every input file is written. With merging, the header is taken only if none
        /// exists here or this one is older. A file is written only if its GUID is absent here or
        /// the local SavedVersion is lower. For example, local 1.2 against input 1.3 is
        /// overwritten, while local 1.3 against input 1.3 is kept.
        /// </summary>
        internal void LoadData(ModuleDataStoreSectionV2 inputStore, bool mergeData)
        {
            // Copy if old or empty
            if(inputStore.HeaderStore.IsNotNull() && (!mergeData || HeaderStore.IsNull() || HeaderStore.Store.SavedVersion < inputStore.HeaderStore.Store.SavedVersion))
                HeaderStore = inputStore.HeaderStore;

            if (!mergeData)
                ModuleData.Clear();

            foreach (var file in (System.Collections.Generic.IEnumerable<ModuleDataStoreFileV2>)inputStore.ModuleData)
            {
                MelvizaModuleDataStore tstStore;
                if (!mergeData || !ModuleData.TryGetValue(file.ModuleDataStore.DataGuid, out tstStore) ||
                    !(tstStore.SavedVersion >= file.ModuleDataStore.SavedVersion))
                    ModuleData.WritePart(file);
            }
        }

        /// <summary>
        /// Without merging, or when no header exists, a new header file is built from the in-memory
        /// header and named after the package file. With merging, an existing header is kept
        /// regardless of version. Entries follow the same version rule as the section overload.
        /// </summary>
        public void LoadData(MelvizaModuleDataStoreSection store, IModuleData moduleData, bool mergeData)
        {
            // Copy if old or empty
            if(!mergeData || HeaderStore.IsNull())
            {
                var file = new ModuleDataStoreFileV2(true);
                file.ClassTypeInfo = new TypeInfo(moduleData.GetType());
                file.Store = store.Header;
                file.FileName = StorePackage.FileName;
                HeaderStore = file;
            }


            if (!mergeData)
                ModuleData.Clear();

            var owner = moduleData.Owner;
            foreach (var dataPair in store.ModuleData)
            {
                MelvizaModuleDataStore tstStore;
                ModuleData moduleDataStore;
                if (!mergeData || !ModuleData.TryGetValue(dataPair.Key, out tstStore) || 
                    !(tstStore.SavedVersion >= dataPair.Value.SavedVersion))
                {
                    // we validated that the module data will be in the store at save?
                    if (owner.Data.TryGetValue_NoInitialize(dataPair.Key, out moduleDataStore))
                        ModuleData.Set(dataPair.Value, moduleDataStore);
                }
            }
        }
        #endregion
    }
}
