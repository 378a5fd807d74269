using System;
using System.Xml;
using System.Globalization;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.ConfigXml;
using ElnoVan;

namespace BRIROTO.DataModel.Package
{
    /// <summary>
    /// Implementation of ModuleData Files V2
    /// </summary>
    class ModuleDataStoreFileV2 : StoreFileV2
    {
        public override MelvizaStore Store
        {
            get { return base.Store; }
            // Rejects other store kinds at assignment, so ModuleDataStore never returns null for a
            // non-null store.
            set
            {
                // check for supported types
                if (value.IsNotNull() && !(value is MelvizaModuleDataStore))
                    throw new ArgumentException("value must be MelvizaModuleDataStore");

                base.Store = value;
            }
        }

        /// <summary>
        /// Strongly typed reference to ModuleData native data store
        /// </summary>
        public MelvizaModuleDataStore ModuleDataStore
        {
            get { return Store as MelvizaModuleDataStore; }
        }

        public ModuleDataStoreFileV2(bool isHeaderFile)
            :base(isHeaderFile)
        {}

        /// <summary>
        /// Standard constructor, contains enough info for a normal ModuleData file
        /// </summary>
        /// <param name="moduleData">The data that this file represents</param>
        public ModuleDataStoreFileV2(MelvizaModuleDataStore store, IModuleData moduleData) : base(false)
        {
            Store = store;
            ClassTypeInfo = new TypeInfo(moduleData.GetType());
            // Normal data files are named by their DataGuid, so LoadCoreData can recover the GUID
            // from the part name.
            PartName = GetFileName(moduleData.DataGuid);
        }

        #region Header Data
        const string XmlDataGuid = "DataGuid";

        /// <summary>
        /// Builds the class, mostly used to build header listings
        /// </summary>
        /// <param name="fileName">Name of the package part</param>
        /// <param name="moduleData">The data that this file represents</param>
        public ModuleDataStoreFileV2(MelvizaModuleDataStore store, IModuleData moduleData, string fileName)
            : base(true)
        {
            Store = store;
            ClassTypeInfo = new TypeInfo(moduleData.GetType());
            FileName = fileName;
        }
        protected override void SaveCoreData(XmlWriter writer)
        {
            base.SaveCoreData(writer); // do normal file name handling
            if (IsHeaderFile)
                writer.WriteElementString(XmlDataGuid, GetFileName(ModuleDataStore.DataGuid));
        }

        protected override void LoadCoreData(XmlReaderEx reader)
        {
            // Cleared first, so Guid.Empty after loading means no DataGuid element was present.
            ModuleDataStore.DataGuid = Guid.Empty;
            base.LoadCoreData(reader);

            Guid id;
            if (ModuleDataStore.DataGuid.Equals(Guid.Empty))
            {
                // Fallback for data files: the part name is the GUID in "D" format, for example
                // 0f8fad5b-d9cb-469f-a165-70867728950e.
                if (!Math2.TryParseGuid(PartName, out id))
                    throw new Exception("Unable to interpret file name as GUID");
                ModuleDataStore.DataGuid = id;
            }
        }

        /// <summary>
        /// Runs after the base handler, so the FileName element is never read as a GUID.
        /// </summary>
        protected override void LoadCoreItem(XmlReaderEx reader, string name, out bool handled)
        {
            base.LoadCoreItem(reader, name, out handled);
            if (handled)
                return;

            Guid id;
            if (name == XmlDataGuid)
            {
                if (!Math2.TryParseGuid(reader.ReadElementContentAsString(), out id))
                    throw new Exception("Unable to interpret Data GUID");
                ModuleDataStore.DataGuid = id;
                handled = true;
            }
        }

        #endregion

        /// <summary>
        /// Returns the appropriate file name for a data guid
        /// </summary>
        public static string GetFileName(Guid id)
        {
            // "D" is the hyphenated 36-character form; the invariant culture keeps the name the
            // same on every machine.
            return id.ToString("D", CultureInfo.InvariantCulture);
        }
    }
}
