/*
 * Two types that store a node in a package. NodeStoreFileV2 writes the node header's application
 * name, custom XML tag and last connection to XML and reads them back, on top of the base store
 * file. NodeStoreSectionV2 works on one package subfolder and shares m_typedNode, which the
 * constructor resolves from the header's ModuleID or LoadData clones from a live node, with
 * GetNewHeaderFile and CreateOfflineNode. LoadData clears the package and then writes the header,
 * one config sub-package per module under ModuleConfig and, if asked, definition and custom data
 * under DatabaseData. GetMelvizaStore reads ModuleConfig back, and UpdateAllDbFromPackage pushes
 * DatabaseData into the definition databases.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using BRIROTO.DataModel.ConfigXml;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using log4net;

namespace BRIROTO.DataModel.Package
{
    internal class NodeStoreFileV2 : StoreFileV2
    {
        /// <summary>
        /// Declared with new, so this class writes and matches its own constant instead of the base
        /// member with the same name.
        /// </summary>
        private new const string XmlAppName = "AppName";
        private const string XmlCustomXmlTag = "CustomXmlTag";
        private const string XmlConnection = "Connection";
        private const string XmlPath = "Path";
        private const string XmlNodeCreator = "NodeCreator";
        private const string XmlConnectionGuid = "ConnectionGuid";

        public override MelvizaStore Store
        {
            get
            {
                return base.Store;
            }
            set
            {
                // Only MelvizaNodeStore or null is accepted, so NodeStore returns null only when
                // Store itself is null.
                if(value.IsNotNull() && !(value is MelvizaNodeStore))
                    throw new ArgumentException("value must be MelvizaNodeStore");
                base.Store = value;
            }
        }

        public MelvizaNodeStore NodeStore
        {
            get
            {
                return Store as MelvizaNodeStore;
            }
        }

        public NodeStoreFileV2()
            :base(true)
        {
        }

        /// <summary>
        /// Empty application names and a null custom tag are left out of the file. LoadCoreData
        /// resets them to empty and null, so a file without them loads the same values.
        /// </summary>
        protected override void SaveCoreData(XmlWriter writer)
        {
            base.SaveCoreData(writer);

            if(!string.IsNullOrEmpty(NodeStore.ApplicationName))
                writer.WriteElementString(XmlAppName, NodeStore.ApplicationName);

            if(NodeStore.CustomXmlTag.IsNotNull())
            {
                writer.WriteStartElement(XmlCustomXmlTag);
                NodeStore.CustomXmlTag.WriteTo(writer);
                writer.WriteEndElement();
            }

            // The outer Connection element wraps an inner Connection holding the connection type,
            // then Path, NodeCreator and ConnectionGuid. ReadConnection matches these same child
            // names.
            var connection = NodeStore.LastConnection;
            if(connection.IsNotNull())
            {
                writer.WriteStartElement(XmlConnection);
                writer.WriteStartElement(XmlConnection);
                connection.ConnectionType.Save(writer);
                writer.WriteEndElement();
                writer.WriteElementString(XmlPath, connection.ConnectionPath);

                writer.WriteStartElement(XmlNodeCreator);
                connection.NodeCreatorType.Save(writer);
                writer.WriteEndElement();

                // The D format writes the GUID as 32 hex digits split 8-4-4-4-12 by hyphens, with
                // no braces and no culture dependency.
                writer.WriteElementString(XmlConnectionGuid, connection.ConnectionGuid.ToString("D", CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Clears the three node fields before the base load, so values from an earlier load do not
        /// survive when this file lacks those elements.
        /// </summary>
        protected override void LoadCoreData(XmlReaderEx reader)
        {
            NodeStore.ApplicationName = string.Empty;
            NodeStore.CustomXmlTag = null;
            NodeStore.LastConnection = null;

            base.LoadCoreData(reader);
        }

        protected override void LoadCoreItem(XmlReaderEx reader, string name, out bool handled)
        {
            // The base class gets the first chance at each element. Names that neither level knows
            // end with handled set to false, so the caller can decide what to do with them.
            base.LoadCoreItem(reader, name, out handled);
            if(handled)
                return;

            handled = true;
            switch(name)
            {
                case XmlAppName:
                    NodeStore.ApplicationName = reader.ReadElementContentAsString();
                    break;
                case XmlCustomXmlTag:
                    // The node is read through a new XmlDocument that is used only for this
                    // element and then dropped.
                    NodeStore.CustomXmlTag = new XmlDocument().ReadNode(reader);
                    break;
                case XmlConnection:
                    ReadConnection(reader);
                    break;
                default:
                    handled = false;
                    break;
            }
        }

        /// <summary>
        /// All four parts are required. A GUID string that does not parse throws with the raw text,
        /// and a parsed Guid.Empty counts as missing. Child elements with other names are skipped.
        /// </summary>
        private void ReadConnection(XmlReaderEx reader)
        {
            TypeInfo connectionType = null;
            string connectionPath = null;
            TypeInfo nodeCreatorType = null;
            Guid connectionGuid = Guid.Empty;
            string sGuid = null;

            foreach(var childNode in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlConnection:
                        connectionType = new TypeInfo(reader);
                        break;
                    case XmlPath:
                        connectionPath = reader.ReadElementContentAsString();
                        break;
                    case XmlNodeCreator:
                        nodeCreatorType = new TypeInfo(reader);
                        break;
                    case XmlConnectionGuid:
                        sGuid = reader.ReadElementContentAsString();
                        if(!Math2.TryParseGuid(sGuid, out connectionGuid))
                            throw new Exception("Unable to parse GUID from file: " + sGuid);
                        break;
                }
            }

            if(connectionType.IsNull() || connectionPath.IsNull() || nodeCreatorType.IsNull() || connectionGuid.Equals(Guid.Empty))
                throw new Exception("Not all required information for connection was present");

            NodeStore.LastConnection = new ConnectionInfo(connectionType, nodeCreatorType, connectionGuid, connectionPath);
        }
    }

    /// <summary>
    /// Manages a node section of a package. m_typedNode is the catalog or offline node that decides
    /// which header store type is created.
    /// </summary>
    internal class NodeStoreSectionV2 : StoreSectionV2
    {
        private INode m_typedNode;

        internal NodeStoreSectionV2(string subFolder, StorePackage storePackage)
            : base(subFolder, storePackage)
        {
            // The first header load only supplies the ModuleID used to look up the node type.
            // GetNewHeaderFile picks its store from m_typedNode, so the header is loaded again
            // once that field is set.
            LoadHeaderFromPackage();
            if(HeaderStore.IsNotNull())
            {
                m_typedNode = ObjectCatalog.GetNode(HeaderStore.Store.ModuleID).ResponseData;

                // An unknown type is only logged. Construction goes on, and CreateOfflineNode then
                // returns null.
                if(m_typedNode.IsNull())
                    ObjectCatalog.logger.Error("Attempting to create node of unknown type: " + HeaderStore.Store.ModuleID);
                LoadHeaderFromPackage();
            }
        }

        public INode CreateOfflineNode()
        {
            if(m_typedNode.IsNull())
                return null;
            return m_typedNode.CloneAndInitOffline();
        }

        // updates all the definition databases from the package, as necessary
        public void UpdateAllDbFromPackage()
        {
            try
            {
                // Expected layout is SubFolder/DatabaseData/<database dir>/<definition files>,
                // with one custom-definition subfolder per custom GUID inside each database dir.
                // The method returns without changes when DatabaseData is absent.
                var dbDir = StorePackage.GetDirectory(SubFolder + "/DatabaseData");
                if(dbDir.IsNull())
                    return;

                foreach(var databaseDir in dbDir.SubDirectories.Values)
                {
                    foreach(var definitionFile in databaseDir.Files.Values)
                    {
                        ModuleId moduleId;
                        using(var fileStream = StorePackage.ReadStream(definitionFile.FullName))
                        {
                            // When a definition stream is missing, its custom folders are skipped
                            // too, because they need the ModuleId that UpdateDatabase returns.
                            if(fileStream.IsNull())
                                continue;
                            moduleId = Module.UpdateDatabase(fileStream, true);
                        }

                        // Custom folders are applied after each definition file, using that file's
                        // ModuleId. A database dir with no definition files therefore applies no
                        // custom data.
                        foreach(var customFolder in databaseDir.SubDirectories.Values)
                        {
                            var customGuid = CustomDefinitionData.GetGuidForFolderName(customFolder.Name);
                            foreach(var customFile in customFolder.Files.Values)
                            {
                                // Each custom file has its own try, so one bad file is logged and
                                // the rest still load. Errors outside it are caught by the outer
                                // handler, which logs them and stops the whole update.
                                try
                                {
                                    using(var fileStream = StorePackage.ReadStream(customFile.FullName))
                                        CustomDefinitionData.UpdateFile(moduleId, customGuid, customFile.Name, fileStream, true);
                                }
                                catch(Exception e)
                                {
                                    var sFileName = "_Unknown_";
                                    if(customFile.IsNotNull() && customFile.FullName.IsNotNull())
                                        sFileName = customFile.FullName;
                                    ObjectCatalog.logger.Error("Error updating custom file: " + sFileName, e);
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                ObjectCatalog.logger.Error("Error updating set of Node files", e);
            }
        }

        // returns an MelvizaNodeStoreSection containing settings in this Node
        public MelvizaNodeStoreSection GetMelvizaStore()
        {
            // Each ModuleConfig/Module_<hex> folder is parsed back to the index LoadConfigData
            // wrote. Returns null when ModuleConfig does not exist.
            int index;
            var module = new List<MelvizaModuleStoreSection>();

            // get all the child modules
            var configDir = StorePackage.GetDirectory(SubFolder + "/ModuleConfig");
            if(configDir.IsNull()) return null;
            foreach(var subdir in configDir.SubDirectories)
            {
                // Substring(7) drops the seven characters of the Module_ prefix before the hex
                // parse. Folders with other names or non-hex suffixes are ignored.
                if(subdir.Key.StartsWith("Module_") && Math2.TryParseHex(subdir.Key.Substring(7), out index))
                {
                    // Pads the list so the index is valid. For example, folders 0 and 3 alone give
                    // four entries, with null at 1 and 2.
                    while(module.Count <= index)
                        module.Add(null);
                    foreach(var file in subdir.Value.Files)
                        using(var fileReader = StorePackage.ReadStream(file.Value.FullName))
                        using(var subPackage = PackageManager.GetPackage(fileReader, FileMode.Open, FileAccess.Read, file.Value.FullName, false))
                        {
                            // Definitions that implement IConfigModuleData get their own config
                            // object, and all others get a basic store, so every stored element is
                            // kept.
                            var module1 = new ModuleStoreSectionV2(string.Empty, subPackage, md =>
                                {
                                    var config = md as IConfigModuleData;
                                    if(config.IsNotNull())
                                        return config.GetNewConfigObj();
                                    return new MelvizaBasicModuleDataStore();
                                }).GetMelvizaStore();

                            // Copies into a new section keyed by DataGuid and drops null data
                            // entries. If a folder holds several files, the last one read fills
                            // the slot.
                            var newModule1 = new MelvizaModuleStoreSection {Header = module1.Header};
                            foreach(var moduleData in module1.ModuleData.Values)
                                if(moduleData.IsNotNull())
                                    newModule1.ModuleData.Add(moduleData.DataGuid, moduleData);

                            module[index] = newModule1;
                        }
                }
            }
            return new MelvizaNodeStoreSection(module) {Header = ((NodeStoreFileV2) HeaderStore).NodeStore};
        }

        /// <summary>
        /// Uses the typed node's config object when it is known, otherwise a basic node store.
        /// </summary>
        protected override StoreFileV2 GetNewHeaderFile()
        {
            MelvizaNodeStore node;
            if(m_typedNode.IsNull())
                node = new MelvizaBasicNodeStore();
            else
                node = m_typedNode.GetNewConfigObj();

            return new NodeStoreFileV2
                {
                    Store = node
                };
        }

        // Populates the data in this node with data from a nodeConfig tree
        public void LoadData(MelvizaNodeStoreSection store, Node node, bool saveAllDbData)
        {
            // Clearing the whole package first means a save replaces the earlier content rather
            // than merging with it.
            StorePackage.ClearAllFiles();

            m_typedNode = node.CloneAndInitOffline();

            HeaderStore = new NodeStoreFileV2
                {
                    Store = store.NodeHeader,
                    ClassTypeInfo = new TypeInfo(node.GetType()),
                    FileName = StorePackage.FileName
                };

            LoadConfigData(store, node);

            if(saveAllDbData)
            {
                // The HashSet removes duplicate ModuleIds. The same list is passed to both
                // loaders, so the definition and custom data for a module share one Database_<hex>
                // index.
                var moduleIds = new HashSet<ModuleId>();
                foreach(var module in store.Modules)
                    moduleIds.Add(module.ModuleHeader.ModuleID);
                var allModuleIds = moduleIds.ToList();

                LoadDefinitionData(allModuleIds);
                LoadCustomDefData(allModuleIds);
            }
        }

        // loads configurable data not in the definition databases
        private void LoadConfigData(MelvizaNodeStoreSection store, Node node)
        {
            // One memory stream is reused for every module. SetLength(0) empties it before each
            // sub-package is written into it.
            using(var package = new ChunkedMemoryStream())
            {
                for(var i = 0; i < store.Modules.Count; i++)
                {
                    package.SetLength(0);
                    var mpath = string.Format("{0}/ModuleConfig/Module_{1}/", SubFolder, Math2.ToHexString(i));
                    var module = store.Modules[i];
                    var fileName = DatabasesV2.DatabaseName(module.Header.ModuleID.AllIdParts, false);
                    // Each module is saved under ModuleConfig/Module_<hex of i>/, so its list
                    // position can be rebuilt on load.
                    var corModule = store.Modules[i].GetCorrespondingModule(node);

                    using(var subPackage = PackageManager.GetPackage(package, FileMode.Create, FileAccess.Write, fileName, false))
                    {
                        // mergeData is false, so the sub-store is cleared and filled only with
                        // entries whose data the matching live module holds.
                        var subStore = new ModuleStoreSectionV2(string.Empty, subPackage, (Guid guid) => new MelvizaBasicModuleDataStore());
                        subStore.LoadData(module, corModule, false);
                        subPackage.Save();
                    }
                    package.Position = 0;

                    // Position was reset to 0, so the copy starts at the beginning of the
                    // sub-package that was just saved.
                    StorePackage.WriteStream(mpath + fileName + ".iucx", package);
                }
            }
        }

        // loads the definition files
        private void LoadDefinitionData(IList<ModuleId> modules)
        {
            for(var m = 0; m < modules.Count; m++)
            {
                var path = string.Format("{0}/DatabaseData/Database_{1}", SubFolder, Math2.ToHexString(m));
                var filename = DatabasesV2.DatabaseName(modules[m].AllIdParts, false);
                // No file is written when a module has no definition stream, but index m is still
                // used, so Database_ numbers can skip values.
                using(var definitionStream = Module.GetDatabaseDataAsStream(modules[m]))
                    if(definitionStream.IsNotNull())
                        StorePackage.WriteStream(path + "/" + filename + ".iudx", definitionStream);
            }
        }

        // loads the custom data for all custom definitions
        private void LoadCustomDefData(IList<ModuleId> modules)
        {
            for(var m = 0; m < modules.Count; m++)
            {
                var moduleData = Module.GetAllCustomDataAsStream(modules[m]);
                foreach(var kvp in moduleData)
                {
                    // Custom data goes into the same Database_<hex> folder as its definition, in a
                    // subfolder named from the custom key. UpdateAllDbFromPackage turns that
                    // folder name back into a GUID.
                    var path = string.Format("{0}/DatabaseData/Database_{1}/{2}/", SubFolder, Math2.ToHexString(m), CustomDefinitionData.GetSubFolderName(kvp.Key));
                    foreach(var dataPart in kvp.Value)
                    using(var dStream = dataPart.GetStream())
                        StorePackage.WriteStream(path + dataPart.FileName, dStream);
                }
            }
        }
    }
}
