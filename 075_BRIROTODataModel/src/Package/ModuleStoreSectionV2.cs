using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.ConfigXml;
using BRIROTO.DataModel.Storage;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.DataModel.Package
{
    /// <summary>
    /// Package section for one module: a header file plus one store file per module data element,
    /// keyed by data GUID.
    /// </summary>
    internal class ModuleStoreSectionV2 : StoreSectionV2
    {
        // stores the individual data elements of the module
        private StorePackageDict ModuleData;

        // constructor for loading modules with specific store (e.g. on load)
        internal ModuleStoreSectionV2(string subFolder, StorePackage storePackage, Func<Guid, MelvizaModuleDataStore> getTypeStore)
            : base(subFolder, storePackage)
        {
            // The header is read after the data dictionary exists, so the dictionary is built with
            // the caller's per-GUID factory rather than one based on the header.
            ModuleData = new StorePackageDict(subFolder, storePackage, getTypeStore);
            LoadHeaderFromPackage();
        }

        internal ModuleStoreSectionV2(string subFolder, StorePackage storePackage, Func<ModuleData, MelvizaModuleDataStore> getTypeStore)
            : base(subFolder, storePackage)
        {
            // The header has to be loaded first here, because its ModuleID selects which module
            // data definitions drive the factory below.
            LoadHeaderFromPackage();
            var moduleDataSet = ModuleDataFileData.GetModuleData(HeaderStore.Store.ModuleID).ResponseData;

            var modDataDict = new Dictionary<Guid, ModuleData>();
            // A null result leaves the dictionary empty, so every element falls back to the basic
            // store.
            if(moduleDataSet.IsNotNull())
            {
                // Add throws on a duplicate DataGuid in the definition set.
                foreach(var moduleData in moduleDataSet)
                    modDataDict.Add(moduleData.DataGuid, moduleData);
            }

            // GUIDs with no definition still load, as MelvizaBasicModuleDataStore, so unknown elements
            // are kept rather than dropped.
            ModuleData = new StorePackageDict(subFolder, storePackage, guid =>
                {
                    ModuleData data;
                    if(modDataDict.TryGetValue(guid, out data))
                        return getTypeStore(data);
                    return new MelvizaBasicModuleDataStore();
                });
        }

        protected override StoreFileV2 GetNewHeaderFile()
        {
            return new ModuleStoreFileV2
                {
                    Store = new MelvizaModuleStore()
                };
        }

        // returns a MelvizaModuleStoreSection represenation of the stored module
        public MelvizaModuleStoreSection GetMelvizaStore()
        {
            var result = new MelvizaModuleStoreSection(ModuleData);

            // The cast throws if the header is some other StoreFileV2 type; a null header yields a
            // result with no Header.
            var moduleHeader = (ModuleStoreFileV2) HeaderStore;
            if(moduleHeader.IsNotNull())
            {
                result.Header = new MelvizaModuleStore
                {
                    ModuleID = moduleHeader.ModuleStore.ModuleID,
                    SavedVersion = moduleHeader.ModuleStore.SavedVersion
                };
                result.ModuleHeader.NodePath.AddRange(moduleHeader.ModuleStore.NodePath);
            }

            return result;
        }

        // loads the Module specified into this instance, optionally merging loaded data with existing data
        internal void LoadData(ModuleStoreSectionV2 inputStore, bool mergeData)
        {
            // set new version of header if newer
            if(!mergeData || HeaderStore.IsNull() || HeaderStore.Store.SavedVersion < inputStore.HeaderStore.Store.SavedVersion)
                HeaderStore = inputStore.HeaderStore;

            // clear destination module data if not merging
            if(!mergeData)
                ModuleData.Clear();

            // loop over providers to add data
            foreach(var part in (IEnumerable<ModuleDataStoreFileV2>) inputStore.ModuleData)
            {
                // During a merge an element is replaced only when the incoming SavedVersion is
                // strictly greater; equal versions keep the existing data.
                MelvizaModuleDataStore dataHeader;
                // add data if no existing data or existing data of lower version
                if(!mergeData
                   || !ModuleData.TryGetValue(part.ModuleDataStore.DataGuid, out dataHeader)
                   || dataHeader.SavedVersion < part.ModuleDataStore.SavedVersion)
                    ModuleData.WritePart(part);
            }
        }

        /// <summary>
        /// Same version rules as the overload above, but the data comes from an in-memory section
        /// and a live module.
        /// </summary>
        public void LoadData(MelvizaModuleStoreSection store, Module module, bool mergeData)
        {
            // set new version of header if newer
            if(!mergeData || HeaderStore.IsNull() || HeaderStore.Store.SavedVersion < store.Header.SavedVersion)
            {
                // The header is rebuilt rather than reused so that its type info and file name
                // belong to this package.
                var headerV2 = new ModuleStoreFileV2();
                headerV2.ClassTypeInfo = new TypeInfo(typeof(Module));
                headerV2.Store = store.Header;
                headerV2.FileName = StorePackage.FileName;

                // recalculate node path (in the case that there is is one in the source, but not here)
                headerV2.UpdateNodePath(module);

                // Only assigned inside the version check, so during a merge an older or equal
                // incoming header leaves the current one unchanged.
                HeaderStore = headerV2;
            }

            // clear destination module data if not merging
            if(!mergeData)
                ModuleData.Clear();

            // loop over providers to add data
            MelvizaModuleDataStore melvizaDataStore;
            foreach(var data in store.ModuleData)
            {
                // add data if no existing data or existing data of lower version
                if(!mergeData
                   || !ModuleData.TryGetValue(data.Key, out melvizaDataStore)
                   || melvizaDataStore.SavedVersion < data.Value.SavedVersion)
                {
                    // Elements whose GUID the live module does not hold are skipped, even when the
                    // store has a value for them.
                    ModuleData iduData;
                    if(module.Data.TryGetValue_NoInitialize(data.Key, out iduData))
                        ModuleData.Set(data.Value, iduData);
                }
            }
        }
    }
}
