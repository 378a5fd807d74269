/*
 * Lays out a package part as an Information root holding Header, CoreData and Data sections, in
 * that fixed order. SaveToStream writes the sections and LoadFromStream reads them back in the
 * same order. The Header carries the class type, module ID, version and part name. CoreData is
 * extended by subclasses through SaveCoreData and LoadCoreItem. Data is delegated to the attached
 * store. LoadFromStore copies another part by serializing its core data and payload into a buffer
 * and loading them back. BasicStoreFileV2 keeps both core data and payload as raw XML, so parts
 * can be moved without knowing their concrete type.
 */
using System;
using System.IO;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using BRIROTO.DataModel.ConfigXml;

namespace BRIROTO.DataModel.Package
{
    /// <summary>
    /// Internal Structure to keep track of a package file
    /// </summary>
    abstract class StoreFileV2
    {
        /// <summary>
        /// The store whose ModuleID and SavedVersion fill the Header and whose payload fills Data.
        /// It must be set before saving, loading or copying, because those paths dereference it.
        /// </summary>
        MelvizaStore m_store;
        public virtual MelvizaStore Store
        {
            get { return m_store; }
            set
            {
                // check for supported types
                if (value.IsNotNull() && value == null)
                    throw new ArgumentException("value must be IStoredDataNativeV2");

                m_store = value;
            }
        }

        /// <summary>
        /// Strongly typed reference to native data store
        /// </summary>
        public IStoredDataNativeV2 NativeStore
        {
            // Any MelvizaStore is usable here because MelvizaStore implements IStoredDataNativeV2.
            get { return m_store; }
        }

        /// <summary>
        /// For header files, this is the name that should be used to store/retrieve the file
        /// </summary>
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// Generally, whether the file represents data matching the id header in this package file or 
        /// is a global header file listing all mutable information
        /// </summary>
        public bool IsHeaderFile
        {
            get;
            set;
        }

        public StoreFileV2(bool isHeaderFile)
        {
            IsHeaderFile = isHeaderFile;
            // Header files always use the shared header part name. Other files keep PartName null
            // until a subclass or LoadHeader sets it, and SaveHeader refuses an empty name.
            if (IsHeaderFile)
                PartName = StoreSectionV2.HeaderFileName;
        }

        /// <summary>
        /// Type info used to make the class
        /// </summary>
        public TypeInfo ClassTypeInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Part Name (used to save subfolder name in MELVIZA)
        /// </summary>
        public string PartName
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a new buffer rewound to position 0 that the caller owns and must dispose.
        /// </summary>
        public Stream SaveToStream()
        {
            var binaryStream = new ChunkedMemoryStream();
            try
            {
                var writer = StorePackage.GetStandardWriter(binaryStream);
                writer.WriteStartDocument();

                // Save header
                writer.WriteStartElement("Information");
                // The sections are written in the same order LoadFromStream expects. That reader
                // only moves forward with ReadToNextSibling, so reordering them would make loading
                // fail.
                writer.WriteStartElement("Header");
                SaveHeader(writer);
                writer.WriteEndElement();

                // Save Core Data
                writer.WriteStartElement("CoreData");
                SaveCoreData(writer);
                writer.WriteEndElement();

                // Save Data
                writer.WriteStartElement("Data");
                // The store writes its own payload directly inside the Data element.
                NativeStore.SaveData(writer);
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();

                // Rewind so the caller reads the document from its start.
                binaryStream.Position = 0;
            }
            catch (Exception)
            {
                // A failed write disposes the half-filled buffer before rethrowing, so only
                // complete documents are returned.
                binaryStream.Dispose();
                throw;
            }

            return binaryStream;
        }

        /// <summary>
        /// Loads the state of this object from the input stream
        /// </summary>
        /// <param name="stream">The input stream</param>
        public void LoadFromStream(Stream stream)
        {
            LoadFromStream(stream, true);
        }

        /// <summary>
        /// When readData is false, the method stops after locating Data. The header and core data
        /// are then loaded while the store's payload is left as it was.
        /// </summary>
        internal void LoadFromStream(Stream stream, bool readData)
        {
            var reader = new XmlReaderEx(StorePackage.GetStandardReader(stream));

            // Get into the root node
            if (!reader.Read())
                throw new Exception("Unable to start reading package");

            // Information is reached as a sibling of the first node read, such as the XML
            // declaration written by WriteStartDocument.
            if (!reader.ReadToNextSibling("Information"))
                throw new Exception("Root node isn't 'Information'");

            // get to Headers section
            if (!reader.ReadToDescendant("Header"))
                throw new Exception("Standard Header is missing");

            // Parse header
            using (var info = new XmlReaderEx(reader.ReadSubtree()))
                LoadHeader(info);

            // Skip to Core Data 
            if (!reader.ReadToNextSibling("CoreData"))
                throw new Exception("Core Data is missing");

            // Each section is parsed through its own subtree reader, so a handler cannot read past
            // its section. Disposing that reader leaves the outer reader on the section's end tag,
            // ready for the next ReadToNextSibling.
            using (var info = new XmlReaderEx(reader.ReadSubtree()))
                LoadCoreData(info);

            // Skip to Data
            if (!reader.ReadToNextSibling("Data"))
                throw new Exception("Data is missing");

            if (!readData)
                return;

            using (var info = new XmlReaderEx(reader.ReadSubtree()))
                NativeStore.LoadData(info);
        }

        /// <summary>
        /// The Header element children are written in the order ClassType, ID, Ver and PartName.
        /// This needs PartName, ClassTypeInfo and Store to be set.
        /// </summary>
        private void SaveHeader(XmlWriter writer)
        {
            if (string.IsNullOrEmpty(PartName))
                throw new InvalidOperationException("No Part Name for Store V2");

            // make/write class type info
            writer.WriteStartElement("ClassType");
            ClassTypeInfo.Save(writer);
            writer.WriteEndElement();

            // Write Module ID
            DatabasesV2.SaveIdAsElement("ID", writer, Store.ModuleID);

            // Write version
            writer.WriteElementString("Ver", Store.SavedVersion.ToString());

            //Write Part Name
            writer.WriteElementString(XmlPartName, PartName);
        }

        /// <summary>
        /// Clears every header field first so that values from an earlier load cannot satisfy the
        /// checks below. Elements with other names are ignored.
        /// </summary>
        private void LoadHeader(XmlReaderEx reader)
        {
            ClassTypeInfo = null;
            Store.ModuleID = null;
            Store.SavedVersion = Math2.Version0;
            PartName = null;

            foreach (var name in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case ("ClassType"):
                        ClassTypeInfo = new TypeInfo(reader);
                        break;
                    case ("ID"):
                        Store.ModuleID = new UnknownId(ObjectCatalog.LoadIdPartsAtNode(reader));
                        break;
                    case ("Ver"):
                        var vString = reader.ReadElementContentAsString();
                        System.Version version;
                        // The version text must parse, or the load fails. A missing Ver element
                        // leaves the sentinel Math2.Version0 in place and fails the final check.
                        if (!Math2.TryParseVersion(vString, out version))
                            throw new Exception("Unable to parse version from core Info: " + vString);
                        Store.SavedVersion = version;
                        break;
                    case (XmlPartName):
                        PartName = reader.ReadElementContentAsString();
                        break;
                }
            }

            // ID, PartName and a real version are mandatory. ClassType may be absent, in which
            // case ClassTypeInfo stays null.
            if (Store.ModuleID == null)
                throw new Exception("No Module ID defined in header");

            if (PartName == null)
                throw new Exception("No File Name defined in header");

            if (Store.SavedVersion == Math2.Version0)
                throw new Exception("No proper saved version in header");
        }

        /// <summary>
        /// The base writes only the FileName of a header file, which it requires to be non-empty.
        /// Subclasses call this and then append their own elements.
        /// </summary>
        protected virtual void SaveCoreData(XmlWriter writer)
        {
            if (IsHeaderFile)
            {
                if (String.IsNullOrEmpty(FileName))
                    throw new InvalidOperationException("No filename set for header file");
                writer.WriteElementString(XmlFileName, FileName);
            }
        }

        const string XmlPartName = "PartName";

        // This element is used when storing the ModuleDataGuid header
        const string XmlFileName = "FileName";

        /// <summary>
        /// Each child element is offered to the virtual LoadCoreItem. Subclasses extend parsing by
        /// overriding that method and calling base first. Items nobody handles are ignored, because
        /// the handled flag is discarded here.
        /// </summary>
        protected virtual void LoadCoreData(XmlReaderEx reader)
        {
            FileName = String.Empty;

            bool handled;
            foreach (string name in reader.ChildNodes)
                LoadCoreItem(reader, reader.Name, out handled);

            // A header file without a FileName element is rejected after all items are read.
            if (IsHeaderFile && String.IsNullOrEmpty(FileName))
                throw new Exception("No File Name provided in the header file");
        }

        /// <summary>
        /// The base claims only FileName, and only for header files. Overrides return early when it
        /// is handled and otherwise test their own element names.
        /// </summary>
        protected virtual void LoadCoreItem(XmlReaderEx reader, string name, out bool handled)
        {
            handled = false;
            if (IsHeaderFile && name == XmlFileName)
            {
                FileName = reader.ReadElementContentAsString();
                handled = true;
            }
        }

        /// <summary>
        /// Identity fields are copied directly. Core data and payload go through each side's own
        /// save and load logic using one shared buffer, so subclass-specific elements are carried
        /// over as well. The stores of both parts must be set.
        /// </summary>
        internal void LoadFromStore(StoreFileV2 toCopy)
        {
            m_store.ModuleID = toCopy.m_store.ModuleID;
            ClassTypeInfo = toCopy.ClassTypeInfo;
            m_store.SavedVersion = toCopy.m_store.SavedVersion;
            PartName = toCopy.PartName;

            // Copy general Data
            using (var memStream = new ChunkedMemoryStream())
            {
                // Copy Core Data
                var toWriter = StorePackage.GetSubPartWriter(memStream);
                // Core data is saved from the source and reloaded into this part. This runs
                // LoadCoreData's resets and checks, so a header file still needs a FileName.
                toCopy.SaveCoreData(toWriter);
                toWriter.Flush();
                toWriter.Close();
                memStream.Position = 0;

                var fromReader = StorePackage.GetStandardReader(memStream);
                LoadCoreData(new XmlReaderEx(fromReader));
                fromReader.Close();

                // The buffer is emptied before the payload pass so that the core-data bytes do not
                // precede the payload.
                memStream.SetLength(0);
                memStream.Position = 0;

                toWriter = StorePackage.GetSubPartWriter(memStream);
                toCopy.NativeStore.SaveData(toWriter);
                toWriter.Flush();
                toWriter.Close();
                memStream.Position = 0;

                fromReader = StorePackage.GetStandardReader(memStream);
                NativeStore.LoadData(new XmlReaderEx(fromReader));
                fromReader.Close();
            }
        }
    }

    /// <summary>
    /// Implementation of ModuleData Files V2
    /// </summary>
    class BasicStoreFileV2 : StoreFileV2
    {
        /// <summary>
        /// This holds the captured CoreData element and stays null until LoadCoreData runs.
        /// </summary>
        internal ChunkedMemoryStream m_core = null;

        public BasicStoreFileV2()
            : base(false)
        {
            // The raw-XML module data store keeps the payload without needing the module type.
            Store = new MelvizaBasicModuleDataStore();
        }

        /// <summary>
        /// The whole CoreData subtree is captured verbatim instead of being parsed item by item, so
        /// elements unknown to this class survive a load and save round trip.
        /// </summary>
        protected override void LoadCoreData(XmlReaderEx reader)
        {
            if (m_core.IsNotNull())
                m_core.SetLength(0);
            else
                m_core = new ChunkedMemoryStream();

            m_core.Position = 0;
            // get writer
            var writer = StorePackage.GetSubPartWriter(m_core);
            writer.WriteNode(reader, false);
            writer.Flush();
            writer.Close();
        }

        protected override void SaveCoreData(XmlWriter writer)
        {
            if (m_core.IsNull())
                return; // this will happen with the base part files

            m_core.Position = 0;
            var reader = StorePackage.GetStandardReader(m_core);
            // The captured core data is replayed unchanged into the caller's writer.
            writer.WriteNode(reader, false);
            reader.Close();
        }
    }
}
