/*
 * Stores a node's configuration in a package and reads it back into a node. Saving builds the
 * whole package in a ChunkedMemoryStream before it opens the target file, and loading copies the
 * whole file into memory before it opens the package. In both directions PackageManager wraps the
 * stream and a NodeStoreSectionV2 sits over it. Saving fills that store from the owner's
 * SaveConfigData. Loading refreshes the store's databases from the package, asks the store for an
 * offline node, and feeds that node the store's configuration.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Package;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using System;
using System.IO;
using log4net;

namespace BRIROTO.DataModel
{
    public class NativeSaving : INativeSaving
    {
        /// <summary>
        /// The node whose configuration Save writes; only the internal constructor sets it.
        /// </summary>
        private Node m_owner;
        internal NativeSaving(Node owner)
        {
            m_owner = owner;
        }

        public INode Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        private const string XmlModules = "Modules";
        private const string XmlModule  = "Module_";

        /// <summary>
        /// Saves the node to the file specified.
        /// </summary>
        /// <param name="file">The file.</param>
        public void Save(string file)
        {
            using (Stream stream = new ChunkedMemoryStream())
            {
                // Only the file name, without its directory, goes to the package. The package is
                // built in memory first, so an exception here leaves any existing file untouched,
                // because FileMode.Create truncates it only afterwards.
                Save(stream, Path.GetFileName(file));
                // Rewinds the stream so the copy starts at the first byte the package wrote.
                stream.Position = 0;

                using (Stream fStream = new FileStream(file, FileMode.Create, FileAccess.Write))
                {
                    StreamHelper.CopyTo(stream, fStream);
                }
            }
        }

        public void Save(Stream stream)
        {
            // This default name is used when the caller has only a stream and no file name.
            Save(stream, "SavedData.iuux");
        }

        private void Save(Stream stream, string fileName)
        {
            using (var manager = PackageManager.GetPackage(stream, FileMode.Create, FileAccess.Write, fileName, false))
            {
                var nodeStore = new NodeStoreSectionV2(string.Empty, manager);
                // Captures the owner's configuration, including module data info, and LoadData
                // then copies it into the package store.
                var melvizaStore = m_owner.SaveConfigData(SaveConfigOptions.SaveModuleDataInfo);
                nodeStore.LoadData(melvizaStore, m_owner, true);
                // The package is written here while the manager is still open, before the using
                // block disposes it.
                manager.Save();
            }
        }

        private static readonly ILog logger = LogManager.GetLogger(typeof(Node));

        /// <summary>
        /// Loads node from the specified file. Load does not change the root container of the node or its children.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>Node that was saved in the file</returns>
        public static ResponseMessage<INode> Load(string file)
        {
            using (Stream stream = new ChunkedMemoryStream())
            {
                using (Stream fStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    StreamHelper.CopyTo(fStream, stream);
                }
                stream.Position = 0;

                // Unlike Save, this passes the full path as the file name.
                return Load(stream, file);
            }
        }

        public static ResponseMessage<INode> Load(Stream stream, string fileName)
        {
            using (var manager = PackageManager.GetPackage(stream, FileMode.Open, FileAccess.Read, fileName, false))
            {
                var nodeStore = new NodeStoreSectionV2(string.Empty, manager);
                // Pulls the package contents into the store before any node or configuration is
                // read from it.
                nodeStore.UpdateAllDbFromPackage();

                INode node = nodeStore.CreateOfflineNode();
                // When the store cannot produce a node, a TempNode gets only the node-level
                // configuration, without module data. The response then carries an
                // unsupported-device error, with the application name from the header store and
                // one suggested solution, and returns that TempNode alongside it.
                if (object.ReferenceEquals(node, null))
                {
                    node = new TempNode();
                    node.LoadConfigData(nodeStore.GetMelvizaStore(), LoadConfigOptions.LoadNodeConfiguration);
                    return new ResponseMessage<INode>(null, 
                                                      new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.UnsupportedDevice_Header,
                                                                                             string.Format(My.Resources.Resources.UnsupportedDevice_Message, ((NodeStoreFileV2)(object)nodeStore.HeaderStore).NodeStore.ApplicationName),
                                                                                             null,
                                                                                             new [] { My.Resources.Resources.UnsupportedDevice_Solution1 })),
                                                      node,
                                                      DateTime.UtcNow);
                }

                // A full load includes module data, and its ResultInfo goes back to the caller
                // unchanged.
                ResultInfo result = node.LoadConfigData(nodeStore.GetMelvizaStore(), LoadConfigOptions.LoadNodeConfiguration | LoadConfigOptions.LoadModuleDataConfiguration);
                return new ResponseMessage<INode>(null, result, node, DateTime.UtcNow);
            }
        }
    }
}
