/*
 * Stores module data and module headers as XML parts in a store package, and reads them back. Each
 * StoreFile writes one "Information" document with Header, CoreData and Data elements, and
 * subclasses fill core and data through abstract save and load hooks. The Basic* variants keep
 * those sections as raw XML buffers, so a part can be carried without knowing its concrete type.
 * StoreSection and ModuleDataSection index the parts of one package subfolder by GUID, read them
 * lazily and turn raw buffers into typed stores on request. ModuleStore fills a section from a
 * live Module or from V1 binary data, writes the V1 format back out, and records the module's
 * place in its node as a path of indices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ElnoVan;
using BRIROTO.BasicObjects;
using System.Xml;
using BRIROTO.DataModel.ConfigXml;
using BRIROTO.DataModel.Package;
using BRIROTO.DataModel.V1Files;
using System.Runtime.CompilerServices;
using System.Collections;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Base for one XML part. The header fields are shared by all parts, while core and data
    /// content come from subclasses. SaveHeader dereferences ClassTypeInfo and SavedVersion, so
    /// they must be set by LoadHeaderData, LoadFromStore or LoadFromStream before SaveToStream is
    /// called.
    /// </summary>
    public abstract class StoreFile
    {
        public UnknownId ModuleID { get; private set; }

        /// <summary>
        /// The core hooks are internal so sections and copies can move core XML between instances.
        /// The data hooks are reached only through SaveToStream, LoadFromStream and LoadFromStore.
        /// </summary>
        internal abstract void SaveCoreData(XmlWriter writer);
        internal abstract void LoadCoreData(XmlReaderEx reader);

        protected abstract void SaveData(XmlWriter writer);
        protected abstract void LoadData(XmlReaderEx reader);

        internal TypeInfo ClassTypeInfo { get; private set; }
        public Version SavedVersion { get; private set; }

        /// <summary>
        /// The same constant is the element name in SaveHeader and the case label in LoadHeader, so
        /// writing and reading always match.
        /// </summary>
        const string XmlPartName = "PartName";
        public string PartName { get; private set; }

        /// <summary>
        /// Returns a new stream holding the whole document, rewound to 0, and the caller owns it.
        /// Header, CoreData and Data are written in the same order that LoadFromStream expects as
        /// consecutive siblings.
        /// </summary>
        internal Stream SaveToStream()
        {
            var ret = new ChunkedMemoryStream();
            try
            {
                var writer = StorePackage.GetStandardWriter(ret);
                writer.WriteStartDocument();

                writer.WriteStartElement("Information");

                writer.WriteStartElement("Header");
                SaveHeader(writer);
                writer.WriteEndElement();

                writer.WriteStartElement("CoreData");
                SaveCoreData(writer);
                writer.WriteEndElement();

                writer.WriteStartElement("Data");
                SaveData(writer);
                writer.WriteEndElement();


                writer.WriteEndElement();

                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
                ret.Position = 0;
            }
            catch (Exception)
            {
                // On any failure the buffer is disposed before the exception is rethrown, so a
                // half-written stream is never returned.
                ret.Dispose();
                throw;
            }
            return ret;
        }

        /// <summary>
        /// Reads the three sections in fixed order and throws if any one is missing. If readData is
        /// false, the Data element must still be present, but its content is skipped and LoadData
        /// is never called, so any earlier data state stays as it was.
        /// </summary>
        internal void LoadFromStream(Stream stream, bool readData)
        {
            var readerEx = new XmlReaderEx(StorePackage.GetStandardReader(stream));
            if (!readerEx.Read())
                throw new Exception(string.Format("Unable to start reading package"));

            if (!readerEx.ReadToNextSibling("Information"))
                throw new Exception(string.Format("Root node isn't 'Information'"));

            if (!readerEx.ReadToDescendant("Header"))
                throw new Exception(string.Format("Standard Header is missing"));

            // ReadSubtree limits each hook to its own element. Once that reader is disposed, the
            // outer reader sits on the element's end, so ReadToNextSibling can find the next
            // section.
            using (var headerReader = new XmlReaderEx(readerEx.ReadSubtree()))
                LoadHeader(headerReader);



            // LoadHeader runs before this point, so PartName and the other header fields are
            // already set when LoadCoreData runs; ModuleDataStoreFile depends on this.
            if (!readerEx.ReadToNextSibling("CoreData"))
                throw new Exception(string.Format("Core Data is missing"));

            using (var corePartReader = new XmlReaderEx(readerEx.ReadSubtree()))
                LoadCoreData(corePartReader);



            if (!readerEx.ReadToNextSibling("Data"))
                throw new Exception(string.Format("Data is missing"));

            if (!readData)
                return;

            using (var customReader = new XmlReaderEx(readerEx.ReadSubtree()))
                LoadData(customReader);
        }



        /// <summary>
        /// Sets all four header fields from a live object, using its runtime type. The overload
        /// below takes the Type directly when no instance is at hand.
        /// </summary>
        internal void LoadHeaderData(object cacheObj, Version ver, ModuleId id, string partName)
        {
            ClassTypeInfo = new TypeInfo(cacheObj.GetType());
            ModuleID = new UnknownId(id.AllIdParts);
            SavedVersion = ver;
            PartName = partName;
        }

        internal void LoadHeaderData(Type cacheObjType, Version ver, ModuleId id, string partName)
        {
            ClassTypeInfo = new TypeInfo(cacheObjType);
            ModuleID = new UnknownId(id.AllIdParts);
            SavedVersion = ver;
            PartName = partName;
        }

        /// <summary>
        /// Element names here must match the case labels in LoadHeader.
        /// </summary>
        private void SaveHeader(XmlWriter writer)
        {
            writer.WriteStartElement("ClassType");
            ClassTypeInfo.Save(writer);
            writer.WriteEndElement();

            DatabasesV2.SaveIdAsElement("ID", writer, ModuleID);
            writer.WriteElementString("Ver", SavedVersion.ToString());
            writer.WriteElementString(XmlPartName, PartName);
        }

        /// <summary>
        /// Clears every field first so no value from an earlier load survives. Child elements may
        /// come in any order, and unknown names fall through the switch and are ignored. ClassType
        /// is optional, but ID, part name and version are required. Version0 serves as "unset", so
        /// a header that explicitly states Version0 is rejected just like one with no version.
        /// </summary>
        private void LoadHeader(XmlReaderEx reader)
        {
            ClassTypeInfo = null;
            ModuleID = null;
            SavedVersion = Math2.Version0;
            PartName = null;
            Version nextVer;
            string nextVerString;

            foreach (var name in reader.ChildNodes)
            {
                // The switch reads reader.Name, the element the reader is currently on.
                switch (reader.Name)
                {
                    case "ClassType":
                        ClassTypeInfo = new TypeInfo(reader);
                        break;
                    case "ID":
                        ModuleID = new UnknownId(ObjectCatalog.LoadIdPartsAtNode(reader));
                        break;
                    case "Ver":
                        nextVerString = reader.ReadElementContentAsString();
                        if (!Math2.TryParseVersion(nextVerString, out nextVer))                        
                            throw new Exception("Unable to parse version from core Info: " + nextVerString);
                        SavedVersion = nextVer;
                        break;
                    case XmlPartName:
                        PartName = reader.ReadElementContentAsString();
                        break;
                }
            }

            if (ModuleID == null)
                throw new Exception("No Module ID defined in header");
            if (PartName == null)
                throw new Exception("No File Name defined in header");
            if (SavedVersion == Math2.Version0)
                throw new Exception("No proper saved version in header");
        }


        /// <summary>
        /// Turns a raw BasicStoreFile into this typed store. It copies the header, then replays the
        /// buffered core XML into LoadCoreData and the buffered data XML into LoadData. Each buffer
        /// is rewound first because an earlier write leaves it positioned at its end.
        /// </summary>
        internal void LoadFromStore(BasicStoreFile basicStore)
        {
            ModuleID = basicStore.ModuleID;
            ClassTypeInfo = basicStore.ClassTypeInfo;
            SavedVersion = basicStore.SavedVersion;
            PartName = basicStore.PartName;

            basicStore.m_core.Position = 0;
            var reader = StorePackage.GetStandardReader(basicStore.m_core);
            LoadCoreData(new XmlReaderEx(reader));
            reader.Close();

            basicStore.m_data.Position = 0;
            reader = StorePackage.GetStandardReader(basicStore.m_data);
            LoadData(new XmlReaderEx(reader));
            reader.Close();
        }

        /// <summary>
        /// Copies any store by round-tripping through one temporary buffer. The core of toCopy is
        /// serialized and read into this instance, then the buffer is reused for the data. The
        /// header is copied first so LoadCoreData can rely on PartName. ModuleDataSection.ReadPart
        /// uses this to turn a raw store into the section's typed store.
        /// </summary>
        internal void LoadFromStore(StoreFile toCopy)
        {
            ModuleID = toCopy.ModuleID;
            ClassTypeInfo = toCopy.ClassTypeInfo;
            SavedVersion = toCopy.SavedVersion;
            PartName = toCopy.PartName;

            XmlReader reader;
            XmlWriter writer;
            using (Stream stream = new ChunkedMemoryStream())
            {
                writer = StorePackage.GetStandardWriter(stream);
                toCopy.SaveCoreData(writer);
                writer.Flush();
                writer.Close();

                stream.Position = 0;
                reader = StorePackage.GetStandardReader(stream);
                LoadCoreData(new XmlReaderEx(reader));
                reader.Close();

                // Truncating the buffer matters: if the core XML were longer than the data XML,
                // leftover core bytes would trail the data and corrupt what LoadData reads.
                stream.SetLength(0);
                stream.Position = 0;
                writer = StorePackage.GetStandardWriter(stream);
                toCopy.SaveData(writer);
                writer.Flush();
                writer.Close();

                stream.Position = 0;
                reader = StorePackage.GetStandardReader(stream);
                LoadData(new XmlReaderEx(reader));
                reader.Close();
            }
        }
    }

    /// <summary>
    /// A part named after the GUID of one module data object. Its core section is empty, and on
    /// load DataGuid is recovered from PartName instead of from XML.
    /// </summary>
    public abstract class ModuleDataStoreFile : StoreFile
    {
        public Guid DataGuid { get; private set; }

        /// <summary>
        /// Rejects null module data. The header records the object's runtime type, and the part
        /// name is the GUID formatted by GetFileName, so the name alone identifies the data.
        /// </summary>
        public void LoadHeaderCore(IModuleData moduleData, ModuleId id, Version version)
        {
            if (moduleData.IsNull())
                throw new ArgumentNullException("moduleData");

            LoadHeaderData(moduleData, version, id, GetFileName(moduleData.DataGuid));
            DataGuid = moduleData.DataGuid;
        }

        internal override void SaveCoreData(XmlWriter writer)
        {
        }
        /// <summary>
        /// The reader is ignored. This only works because PartName has already been set, either by
        /// LoadHeader or by LoadFromStore, and a part name that is not a GUID throws.
        /// </summary>
        internal override void LoadCoreData(XmlReaderEx reader)
        {
            Guid id;
            if (!Math2.TryParseGuid(PartName, out id))
                throw new Exception("Unable to interpret file name as GUID");
            DataGuid = id;
        }

       
        /// <summary>
        /// The "D" format with invariant culture gives 32 hex digits in hyphen-separated groups.
        /// The same text is used for writing, for PartExists and for ReadPart lookups, so they all
        /// agree.
        /// </summary>
        internal static string GetFileName(Guid id) => id.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
        
    }

    /// <summary>
    /// Holds the data section of a GUID part as raw XML, so the part can be read and rewritten
    /// without knowing its module type. ModuleDataSection.ReadPart later converts it into a typed
    /// store.
    /// </summary>
    class BasicModuleDataStoreFile : ModuleDataStoreFile
    {
        ChunkedMemoryStream m_data;

        /// <summary>
        /// If nothing has been loaded, nothing is written, which leaves an empty Data element.
        /// </summary>
        protected override void SaveData(XmlWriter writer)
        {
            if (m_data.IsNull())
                return;
            m_data.Position = 0;
            var reader = StorePackage.GetStandardReader(m_data);
            writer.WriteNode(reader, false);
            reader.Close();
        }
        /// <summary>
        /// Reuses the buffer and truncates old content before copying, so a second load does not
        /// append to the first. The buffer is written with the sub-part writer and read back with
        /// the standard reader in SaveData.
        /// </summary>
        protected override void LoadData(XmlReaderEx reader)
        {
            if (m_data.IsNotNull())
                m_data.SetLength(0);
            else
                m_data = new ChunkedMemoryStream();
            m_data.Position = 0;
            var writer = StorePackage.GetSubPartWriter(m_data);
            writer.WriteNode(reader, false);
            writer.Flush();
            writer.Close();
        }
    }

    /// <summary>
    /// One subfolder of a store package together with its header part. StorePackage may be null, in
    /// which case the section lives only in memory and nothing is written.
    /// </summary>
    public abstract class StoreSection
    {
        internal static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(StoreSection));

        /// <summary>
        /// Part name used for the header in every subfolder. ModuleHeaderStoreFile stores it as its
        /// PartName.
        /// </summary>
        internal const string HeaderFileName = "_Header";

        internal string SubFolder { get; private set; }

        internal StorePackage StorePackage { get; private set; }
        internal bool ConfigData { get; private set; }


        HeaderStoreFile m_headerStore;
        public HeaderStoreFile HeaderStore  
        {
            get 
            { 
                return m_headerStore; 
            }
            // Rejects null. With no package, or a read-only one, the header is only kept in
            // memory. Otherwise it is adopted only if the package write succeeds, so the field
            // never runs ahead of what the package holds.
            protected set
            { 
                if (value.IsNull())
                    throw new ArgumentNullException("value");
                if(StorePackage.IsNull() || !StorePackage.CanWrite)
                {
                    this.m_headerStore = value;
                    return;
                }
                if (StorePackage.WritePart(this.SubFolder, value, this.ConfigData))
                    this.m_headerStore = value;
            }
        }


        internal StoreSection(string subFolder, StorePackage storePackage, bool configData)
        {
            SubFolder = subFolder;
            StorePackage = storePackage;
            ConfigData = configData;
        }


        /// <summary>
        /// Bypasses the setter, so reading the header never writes it back. If the part cannot be
        /// read the header becomes null. With no package the current value is left as it is.
        /// </summary>
        protected void LoadHeaderFromPackage()
        {
            if (StorePackage.IsNotNull())
            {
                m_headerStore = GetNewHeaderFile();
                if (!StorePackage.ReadPart(SubFolder, HeaderFileName, true, m_headerStore))
                    m_headerStore = null;
            }
        }       

        protected abstract HeaderStoreFile GetNewHeaderFile();
    }

    /// <summary>
    /// Parts of one subfolder keyed by data GUID.
    /// </summary>
    public abstract class ModuleDataSection : StoreSection
    {
        /// <summary>
        /// A null value means the part exists in the package but has not been read yet. A non-null
        /// value is a store written or cached through this section.
        /// </summary>
        Dictionary<Guid, ModuleDataStoreFile> m_data;

        /// <summary>
        /// Returns a copy of the keys, so callers can loop over it while WritePart adds entries.
        /// </summary>
        protected List<Guid> Parts { get { return new List<Guid>(m_data.Keys); } }

        internal ModuleDataSection(string subFolder, StorePackage storePackage, bool configData)
            : base(subFolder, storePackage, configData)
        {
            m_data = new Dictionary<Guid, ModuleDataStoreFile>();
            if(StorePackage.IsNotNull())
            {
                // The package directory is scanned under the package lock. Only files whose name
                // without extension parses as a GUID become placeholder entries, so the "_Header"
                // part is skipped.
                lock (StorePackage.Lock)
                {
                    var dir = this.StorePackage.GetDirectory(this.SubFolder);
                    if (dir.IsNotNull())
                    {
                        Guid guid;
                        foreach (var file in dir.Files.Values)
                        {
                            if (Math2.TryParseGuid(Path.GetFileNameWithoutExtension(file.Name), out guid))
                                m_data.Add(guid, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the package itself rather than m_data.
        /// </summary>
        internal bool PartExists(Guid id)
        {
            return this.StorePackage.PartExists(this.SubFolder, ModuleDataStoreFile.GetFileName(id));
        }

        /// <summary>
        /// A transient section only caches the store. Otherwise the store is cached only after the
        /// package reports a successful write. Either way an existing entry with the same GUID is
        /// replaced.
        /// </summary>
        internal void WritePart(ModuleDataStoreFile store)
        {
            if (store.IsNull())
                throw new ArgumentNullException("store");

            if (this.StorePackage.IsNull())//if we are transient data only
            {
                m_data[store.DataGuid] = store;
                return;
            }

            if (this.StorePackage.WritePart(this.SubFolder, store, this.ConfigData))
                m_data[store.DataGuid] = store;
        }

        /// <summary>
        /// Returns null for a GUID the section does not know. A cached raw store is converted into
        /// the type from CreateNewStore through LoadFromStore and the converted copy is returned,
        /// while the cache keeps the raw one. A placeholder is read fresh from the package each
        /// time and the result is not cached.
        /// </summary>
        internal ModuleDataStoreFile ReadPart(IModuleData typeData)
        {
            ModuleDataStoreFile retStore;
            if (!m_data.TryGetValue(typeData.DataGuid, out retStore))
                return null;

            if (retStore.IsNotNull())
            {
                if (retStore is BasicModuleDataStoreFile)
                {
                    var convertedStore = this.CreateNewStore(typeData);
                    if (convertedStore.IsNull())
                        return null;
                    convertedStore.LoadFromStore(retStore);
                    retStore = convertedStore;
                }
                return retStore;
            }

            retStore = CreateNewStore(typeData);
            this.StorePackage.ReadPart(this.SubFolder, ModuleDataStoreFile.GetFileName(typeData.DataGuid), true, retStore);
            return retStore;
        }
        /// <summary>
        /// Same lookup as ReadPart, but placeholders are read as BasicModuleDataStoreFile, so any
        /// part can be handled without its concrete type.
        /// </summary>
        protected ModuleDataStoreFile ReadBasicPart(Guid guid)
        {
            ModuleDataStoreFile retStore;
            if (!m_data.TryGetValue(guid, out retStore))
                return null;

            if (retStore.IsNotNull())
                return retStore;

            retStore = new BasicModuleDataStoreFile();
            this.StorePackage.ReadPart(this.SubFolder, ModuleDataStoreFile.GetFileName(guid), true, retStore);
            return retStore;
        }

        internal void BasicMergeInStore(ModuleDataSection store)
        {
            // The incoming header replaces the current one when this is config data, when there is
            // no current header, or when the incoming one is newer. For example, 2.1 over 2.0
            // replaces it; 2.0 over 2.0 keeps the current header unless this is config data.
            if (store.HeaderStore.IsNotNull() && (this.ConfigData || this.HeaderStore.IsNull() || store.HeaderStore.SavedVersion > this.HeaderStore.SavedVersion))
                this.HeaderStore = store.HeaderStore;
            ModuleDataStoreFile currentStore;
            // Every part of the other section is copied in raw form, overwriting entries with the
            // same GUID.
            foreach (Guid guid in store.m_data.Keys)
            {
                currentStore = store.ReadBasicPart(guid);
                this.WritePart(currentStore);
            }
        }

        internal abstract ModuleDataStoreFile CreateNewStore(IModuleData data);

        /// <summary>
        /// Writes the header and then every part into the given package and subfolder. Parts not
        /// yet read are first loaded raw from this section's own package.
        /// </summary>
        internal void SaveToPackage(string subFolder, StorePackage package)
        {
            package.WritePart(subFolder, this.HeaderStore, this.ConfigData);
            foreach (Guid guid in this.m_data.Keys)
                package.WritePart(subFolder, this.ReadBasicPart(guid), this.ConfigData);
        }
    }

    /// <summary>
    /// Creates only raw stores, so a section can be copied or merged without knowing any module
    /// types.
    /// </summary>
    class BasicModuleDataSection : ModuleDataSection
    {
        public BasicModuleDataSection(string subFolder, StorePackage storePackage, bool configData)
            : base(subFolder, storePackage, configData)
        {
        }

        internal override ModuleDataStoreFile CreateNewStore(IModuleData data) => new BasicModuleDataStoreFile();

        protected override HeaderStoreFile GetNewHeaderFile() => new BasicHeaderStoreFile();
    }

    /// <summary>
    /// A section for one Module. Its header is read from the package at construction.
    /// </summary>
    public abstract class ModuleStore : ModuleDataSection
    {
        internal ModuleStore(string subFolder, StorePackage storePackage, bool configData)
            : base(subFolder, storePackage, configData)
        {
            LoadHeaderFromPackage();
        }

        /// <summary>
        /// The cast depends on the header being a ModuleHeaderStoreFile, which is what
        /// GetNewHeaderFile and this class's header-building methods create.
        /// </summary>
        public new ModuleHeaderStoreFile HeaderStore { get { return (ModuleHeaderStoreFile)base.HeaderStore; } }

        /// <summary>
        /// Finds the Module in the specified node based on the saved path to the Module to search
        /// within this ModuleStore's HeaderStore.
        /// </summary>
        public Module GetCorrespondingModule(INode node)
        {
            ModuleHeaderStoreFile header = this.HeaderStore;
            // An empty path means the module had no owner when the header was built, so no
            // position can be found.
            if (header.NodePath.Count == 0)
                return null;

            return GetCorrespondingModule(node, header.NodePath);
        }

        /// <summary>
        /// Finds the Module in the specified node based on the passed path.
        /// </summary>
        public Module GetCorrespondingModule(INode node, IList<int> path)
        {
            // The node must be a Node, or the cast throws. Each index picks a sub-element of the
            // current module set, and any missing step returns null. For path [1,3] the walk is
            // node.SubElements[1], then that set's SubElements[3], which must be a Module.
            NodeCacheable current = (Node)node;
            SubElement currentElement;
            for (int i = 0; i < path.Count; i++)
            {
                IModuleSet ms = current as IModuleSet;
                if (ms.IsNull())
                    return null;

                if (!ms.SubElements.TryGetValue(path[i], out currentElement))
                    return null;

                current = currentElement;
                if (current.IsNull())
                    return null;
            }
            return current as Module;
        }


        /// <summary>
        /// Copies module information into the HeaderStore 
        /// if the header doesn't exist, its version is out of date with the module,
        /// or the module was initialized from a connection.
        /// </summary>
        internal void SaveHeader(Module module)
        {
            var currentHeader = base.HeaderStore;
            // DidInitializeFrom is a bit set. A set Connection bit forces a rewrite even when the
            // saved version is already current. Assigning through the base setter writes the
            // header to the package.
            if (currentHeader.IsNull() ||
                currentHeader.SavedVersion < module.InitResult.InitializedTo ||
                EnumHelper.IsBitSetUInt32(module.InitResult.DidInitializeFrom, InitializeFrom.Connection))
            {
                ModuleHeaderStoreFile modHeader = new ModuleHeaderStoreFile();
                modHeader.LoadData(module, ConfigData);
                base.HeaderStore = modHeader;
            }
        }

        /// <summary>
        /// Copies all data from the Module header and ModuleData into the
        /// ModuleHeaderStore and ModuleDataStores.
        /// </summary>
        /// <remarks>
        /// The modinfo will be added if it is initialized, regardless of whether it is the most up to date
        /// or not.
        /// 
        /// It is assumed that the module is initialized.
        /// </remarks>
        internal void LoadData(Module module)
        {
            // The header is always rebuilt here and written through the base setter.
            ModuleHeaderStoreFile modHeader = new ModuleHeaderStoreFile();
            modHeader.LoadData(module, ConfigData);
            base.HeaderStore = modHeader;

            ModuleDataStoreFile dataStore;
            Version fileVersion;            
            foreach (var data in module.Data.Values_NoInitialize)
            {
                // Data never initialized has nothing to store. SaveStore may also return null to
                // skip a data type.
                if (data.InitResult.InitializedTo == Math2.Version0)
                    continue;
                dataStore = SaveStore(data);
                if (dataStore.IsNull())
                    continue;
                
                // Config data is stamped with its object version, other data with the version it
                // was initialized to. LoadHeaderCore sets DataGuid before WritePart uses it as the
                // key.
                fileVersion = this.ConfigData ? data.ObjectVersion : data.InitResult.InitializedTo;
                dataStore.LoadHeaderCore(data, module.ModuleID, fileVersion);
                WritePart(dataStore);
            }
        }

        /// <summary>
        /// Builds the header at version 1.0 with an empty node path, then converts each V1 binary
        /// blob into a typed store.
        /// </summary>
        internal void LoadDataFromV1(ModuleId id, VersionedSavingData<Guid> data, IEnumerable<ModuleData> modData)
        {
            ModuleHeaderStoreFile modHeader = new ModuleHeaderStoreFile();
            modHeader.LoadData(id, new Version(1, 0), ConfigData);
            base.HeaderStore = modHeader;

            DataToSave saveTo;
            
            using (MemoryStream dataStream = new MemoryStream())
            {
                foreach (var moduleData in modData)
                {
                    // Only module data whose store implements IStoredDataNativeV1 and that has
                    // saved bytes is converted.
                    IStoredDataNativeV1 dataStore = this.CreateNewStore(moduleData) as IStoredDataNativeV1;
                    if (dataStore.IsNull())
                        continue;
                    if (!data.TryGetValue(moduleData.DataGuid, out saveTo) || saveTo.Data.IsNull())
                        continue;
                   
                    // The stream is reused for each item and truncated first, so a shorter payload
                    // never carries bytes left over from a longer one.
                    dataStream.SetLength(0);
                    dataStream.Write(saveTo.Data, 0, saveTo.Data.Length);
                    dataStream.Position = 0;
                     
                    (dataStore as ModuleDataStoreFile).LoadHeaderCore(moduleData, id, saveTo.Version);
                    object dataObj = DefaultFormatter.Deserialize(dataStream);
                    dataStore.LoadData(dataObj, saveTo.Version);
                    (dataStore as ModuleDataStoreFile).LoadHeaderCore(moduleData, id, saveTo.Version);

                    this.WritePart((dataStore as ModuleDataStoreFile));
                }
            }
        }

        protected override HeaderStoreFile GetNewHeaderFile() => new ModuleHeaderStoreFile();

        /// <summary>
        /// Writes every part in V1 form: a 4-byte integer 1, followed by the table of serialized
        /// blobs keyed by GUID with their versions. Only parts whose store implements
        /// IStoredDataNativeV1 are included.
        /// </summary>
        public void SaveDataV1(Stream saveStream)
        {
            VersionedSavingData<Guid> toWrite = new VersionedSavingData<Guid>();

            IStoredDataNativeV1 convertedStore;
            object saveData;
            Version saveVersion;
            using (var block = new MemoryStream())
            {
                foreach (Guid guid in Parts)
                {
                    convertedStore = ReadBasicPart(guid) as IStoredDataNativeV1;
                    if (convertedStore.IsNull())
                        continue;

                    convertedStore.SaveData(out saveData, out saveVersion);
                    block.Position = 0;
                    block.SetLength(0);
                    DefaultFormatter.Serialize(block, saveData);
                    toWrite.SetData(guid, saveVersion, block.ToArray());
                }
            }

            // BitConverter uses the machine's byte order for this leading integer.
            saveStream.Write(BitConverter.GetBytes(1), 0, 4);
            toWrite.Save(saveStream);
            saveStream.Flush();
        }

        /// <summary>
        /// Returns the typed store for one module data object, or null to leave that data out.
        /// </summary>
        internal abstract ModuleDataStoreFile SaveStore(IModuleData data);
    }

    ///<Summary>Reads and saves version 2 information from the CustomData</Summary>
    public abstract class HeaderStoreFile : StoreFile
    {
        /// <summary>
        /// The core section holds FileName, and loading requires it to be non-empty.
        /// </summary>
        const string XmlFileName = "FileName";

        public string FileName { get; private set; }

        internal override void SaveCoreData(XmlWriter writer)
        {
            writer.WriteElementString(XmlFileName, FileName);
        }
        internal override void LoadCoreData(XmlReaderEx reader)
        {
            // Resetting FileName means a missing element throws instead of keeping a value from an
            // earlier load.
            FileName = string.Empty;
            foreach (var name in reader.ChildNodes)
            {
                bool handled;
                // Each child element is offered to the virtual LoadCoreItem chain, and elements no
                // override handles are ignored.
                LoadCoreItem(reader, reader.Name, out handled);
            }
            if(String.IsNullOrEmpty(FileName))
                throw new Exception("No File Name provided for the Custom Data");
        }

        /// <summary>
        /// Overrides call this first and handle an element only when handled is still false.
        /// </summary>
        internal virtual void LoadCoreItem(XmlReaderEx reader, string name, out bool handled)
        {
            handled = false;
            if (name == XmlFileName)
            {
                FileName = reader.ReadElementContentAsString();
                handled = true;
            }
        }
        internal void LoadFileName(string fileName)
        {
            FileName = fileName;
        }
    }

    /// <summary>
    /// Header of a ModuleStore. NodePath holds the indices from the owning node down to the module.
    /// </summary>
    public class ModuleHeaderStoreFile : HeaderStoreFile
    {
        internal List<int> NodePath = new List<int>();


        const string XmlModulePath = "ModulePath";

        internal ModuleHeaderStoreFile()
        {
        }

        internal override void SaveCoreData(XmlWriter writer)
        {
            base.SaveCoreData(writer);
            // The path is written as a hex list only when it is non-empty. On load, a missing
            // element leaves it empty because LoadCoreData clears it first.
            if (NodePath.Count > 0)
                writer.WriteElementString(XmlModulePath, Math2.ToHexList(NodePath));
        }

        internal override void LoadCoreData(XmlReaderEx reader)
        {
            NodePath.Clear();
            base.LoadCoreData(reader);
        }

        internal override void LoadCoreItem(XmlReaderEx reader, string name, out bool handled)
        {
            base.LoadCoreItem(reader, name, out handled);
            if (handled)
                return;
            if (name == XmlModulePath)
            {
                string path = reader.ReadElementContentAsString();
                // The out argument replaces the NodePath list, and text that does not parse
                // throws.
                if (!Math2.TryParseHexList(path, out NodePath))
                    throw new Exception("Unable to parse path to Module from file: " + path);
            }
        }

        #region Don't Overwrite in core data, not needed for things that aren't custom data

        protected override void SaveData(XmlWriter writer)
        {
        }

        protected override void LoadData(XmlReaderEx reader)
        {
        }

        #endregion

        internal void LoadData(Module module, bool config)
        {
            LoadData(module, module.InitResult.InitializedTo, config);
        }
        /// <summary>
        /// Used for V1 data, which has no owner information, so the path stays empty and the
        /// recorded type is Module.
        /// </summary>
        internal void LoadData(ModuleId moduleId, Version initTo, bool config)
        {
            NodePath.Clear();
            

            LoadFileName(DatabasesV2.GetModuleDataFileName(moduleId, config));
            LoadHeaderData(typeof(Module), initTo, moduleId, StoreSection.HeaderFileName);
        }

        /// <summary>
        /// Builds the path as the module's index, then each owner's index up to the first INode,
        /// which is not included. The list is then reversed so it runs from the node down. Example:
        /// a module with index 3 in a set with index 1 directly under a node collects [3,1], which
        /// becomes [1,3].
        /// </summary>
        internal void LoadData(Module module, Version initTo, bool config)
        {
            NodePath.Clear();
            if (module.Owner.IsNotNull())
            {
                this.NodePath.Add(module.Index);

                for (var current = module.Owner; current.IsNotNull() && !(current is INode); current = current.Owner)
                    NodePath.Add(current.Index);

                NodePath.Reverse();
            }

            LoadFileName(DatabasesV2.GetModuleDataFileName(module.ModuleID, config));
            LoadHeaderData(module, initTo, module.ModuleID, StoreSection.HeaderFileName);
        }
    }

    /// <summary>
    /// Keeps both core and data as raw XML, but still parses FileName from the core.
    /// </summary>
    class BasicHeaderStoreFile : HeaderStoreFile
    {
        ChunkedMemoryStream m_core, m_data;
        protected override void SaveData(XmlWriter writer)
        {
            if (m_data.IsNull())
                return;
            m_data.Position = 0;
            var reader = StorePackage.GetStandardReader(m_data);
            writer.WriteNode(reader, false);
            reader.Close();
        }
        protected override void LoadData(XmlReaderEx reader)
        {
            if (m_data.IsNotNull())
                m_data.SetLength(0);
            else
                m_data = new ChunkedMemoryStream();
            m_data.Position = 0;
            var writer = StorePackage.GetSubPartWriter(m_data);
            writer.WriteNode(reader, false);
            writer.Flush();
            writer.Close();
        }
        internal override void SaveCoreData(XmlWriter writer)
        {
            if (m_core.IsNull())
                return;
            m_core.Position = 0;
            var reader = StorePackage.GetStandardReader(m_core);
            writer.WriteNode(reader, false);
            reader.Close();
        }
        /// <summary>
        /// The incoming reader can be consumed only once, so the core is buffered first and then
        /// re-read for base parsing. The buffer keeps elements such as ModulePath so they can be
        /// saved again unchanged.
        /// </summary>
        internal override void LoadCoreData(XmlReaderEx reader)
        {
            if (m_core.IsNotNull())
                m_core.SetLength(0);
            else
                m_core = new ChunkedMemoryStream();
            m_core.Position = 0;
            var writer = StorePackage.GetSubPartWriter(m_core);
            writer.WriteNode(reader, false);
            writer.Flush();
            writer.Close();

            m_core.Position = 0;
            reader = new XmlReaderEx(StorePackage.GetStandardReader(m_core));
            base.LoadCoreData(reader);
        }                
    }

    /// <summary>
    /// Raw buffers for both sections, exposed internally so StoreFile.LoadFromStore can replay them
    /// into a typed store.
    /// </summary>
    class BasicStoreFile : StoreFile
    {
        internal ChunkedMemoryStream m_data;
        internal ChunkedMemoryStream m_core;

        internal override void SaveCoreData(XmlWriter writer)
        {
            if (m_core.IsNull())
                return;
            m_core.Position = 0;
            var reader = StorePackage.GetStandardReader(m_core);
            writer.WriteNode(reader, false);
            reader.Close();
        }
        internal override void LoadCoreData(XmlReaderEx reader)
        {
            if (m_core.IsNotNull())
                m_core.SetLength(0);
            else
                m_core = new ChunkedMemoryStream();
            m_core.Position = 0;
            var writer = StorePackage.GetSubPartWriter(m_core);
            writer.WriteNode(reader, false);
            writer.Flush();
            writer.Close();
        }
        protected override void SaveData(XmlWriter writer)
        {
            if (m_data.IsNull())
                return;
            m_data.Position = 0;
            var reader = StorePackage.GetStandardReader(m_data);
            writer.WriteNode(reader, false);
            reader.Close();
        }
        protected override void LoadData(XmlReaderEx reader)
        {
            if (m_data.IsNotNull())
                m_data.SetLength(0);
            else
                m_data = new ChunkedMemoryStream();
            m_data.Position = 0;
            var writer = StorePackage.GetSubPartWriter(m_data);
            writer.WriteNode(reader, false);
            writer.Flush();
            writer.Close();
        }
    }
}
