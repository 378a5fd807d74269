using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.ConfigXml;
using ElnoVan;

namespace BRIROTO.DataModel.Package
{
    /// <summary>
    /// Internal Structure to keep track of a package file
    /// </summary>
    class ModuleStoreFileV2 : StoreFileV2
    {
        /// <summary>
        /// The setter passes through Store, so any checks on the store type apply.
        /// </summary>
        public MelvizaModuleStore ModuleStore
        {
            get { return Store as MelvizaModuleStore; }
            set
            { Store= value; }
        }

        #region Header Data

        const string XmlModulePath = "ModulePath";
        public ModuleStoreFileV2()
            : base(true)
        {}

        #region Core data needed
        protected override void SaveCoreData(XmlWriter writer)
        {
            base.SaveCoreData(writer); // do normal file name handling

            // An empty path writes no element; on load NodePath is then left empty by the clear in
            // LoadCoreData.
            if (ModuleStore.NodePath.Count == 0)
                return; // no module path data to save

            // store data
            writer.WriteElementString(XmlModulePath, ModuleStore.NodePath.ToHexList());
        }
        /// <summary>
        /// Cleared before loading because the path element is optional.
        /// </summary>
        protected override void LoadCoreData(XmlReaderEx reader)
        {
            ModuleStore.NodePath.Clear();
            
            base.LoadCoreData(reader);
        }

        protected override void LoadCoreItem(XmlReaderEx reader, string name, out bool handled)
        {
            base.LoadCoreItem(reader, name, out handled);
            if (handled)
                return;

            if (name == XmlModulePath)
            {
                var pathStr = reader.ReadElementContentAsString();
                List<int> pathList;
                if (!Math2.TryParseHexList(pathStr, out pathList))
                    throw new Exception("Unable to parse path to Module from file: " + pathStr);
                ModuleStore.NodePath.Clear();
                ModuleStore.NodePath.AddRange(pathList);
                handled = true;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Rebuilds the path of indexes from the owning node down to the module
        /// </summary>
        public void UpdateNodePath(Module module)
        {
            // Built from the module upwards and then reversed, so index 0 is the child just below
            // the node and the module's own index is last; for example module 3 under 5 under a
            // node gives [5, 3].
            ModuleStore.NodePath.Clear();
            ModuleStore.NodePath.Add(module.Index);

            // go up until we find a node
            if (module.Owner.IsNotNull())
                for (var owner = module.Owner;
                    owner.IsNotNull() && !(owner is INode);
                    owner = owner.Owner)
                    ModuleStore.NodePath.Add(owner.Index);

            // flip around so Node goes first
            ModuleStore.NodePath.Reverse();
        }
    }
}
