/*
 * Store section whose header must be a MelvizaModuleStore, holding that module's data stores keyed
 * by guid in a ModuleSectDict. The header's NodePath, filled by
 * MelvizaModuleStore.ModuleNodePathSet, lists sub-element indices from the node down to the
 * module, and GetCorrespondingModule walks that path in a given node to find the module again.
 * Time stamp, equality and hashing behave as in MelvizaModuleDataStoreSection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRIROTO.DataModel.Storage
{
    using ElnoVan;

    public sealed class MelvizaModuleStoreSection : MelvizaStoreSection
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
                // Rejects any other header type, so ModuleHeader can cast without checking.
                if (!(value is MelvizaModuleStore))
                    throw new ArgumentException("Header must be " + typeof(MelvizaModuleStore).Name);
                base.Header = value;
            }
        }
        public MelvizaModuleStore ModuleHeader { get { return (MelvizaModuleStore)Header; } }

        public override DateTime UtcTimeStamp 
        { 
            get
            {
                return base.UtcTimeStamp;
            }
            set
            {
                // The base setter stamps the header; each value is then stamped, loading any entry
                // held only in the back source.
                base.UtcTimeStamp = value;
                foreach (MelvizaModuleDataStore item in ModuleData.Values)
                {
                    item.UtcTimeStamp = value;
                }
            }
        }
        public MelvizaModuleStoreSection()
        {
            ModuleData = new ModuleSectDict(this);
        }
        public MelvizaModuleStoreSection(IModuleStoreSectionDict moduleData)
        {
            ModuleData = new ModuleSectDict(this,moduleData);
        }

        public Module GetCorrespondingModule(INode node)
        {
            MelvizaModuleStore header = ModuleHeader;
            // An empty path means the header never had a module set, so there is nothing to find.
            if (header.NodePath.Count == 0)
                return null;
            return GetCorrespondingModule(node, header.NodePath);
        }
        /// <summary>
        /// Follows the indices one level at a time. For example, with path [2, 0] it takes
        /// sub-element 2 of the node and then sub-element 0 of that. A level that is not an
        /// IModuleSet, a missing index or a null element gives null. An empty path returns the node
        /// itself if it is a Module, and a node that is not a Node throws on the cast.
        /// </summary>
        public Module GetCorrespondingModule(INode node, IList<int> path)
        {
            NodeCacheable item = (Node)node;
            SubElement dest;
            for (int i = 0; i < path.Count; i++)
            {
                if (!(item is IModuleSet))
                    return null;
                if (!(item as IModuleSet).SubElements.TryGetValue(path[i], out dest))
                    return null;
                item = dest;
                if (item.IsNull())
                    return null;
            }
            return item as Module;
        }

        public override int GetHashCode()
        {
            // Enumerating Values loads every lazy entry before the hashes are combined.
            return IntHashAlgorithm.GetHashCode(ModuleData.Values.Cast<object>().ToArray(), base.GetHashCode());
        }

        public override bool Equals(MelvizaStoreSection other)
        {
            if (!base.Equals(other))
                return false;
            // The cast holds because the base Equals already required the same runtime type.
            MelvizaModuleStoreSection otherSection = (MelvizaModuleStoreSection)other;
            if (ModuleData.Count != otherSection.ModuleData.Count)
                return false;
            MelvizaModuleDataStore otherData;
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
