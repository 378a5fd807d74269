using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BRIROTO.DataModel.Storage
{
    using ElnoVan;
    public sealed class MelvizaModuleStore : MelvizaStore
    {
        public List<int> NodePath { get { return m_nodePath; } }
        /// <summary>
        /// Collects indexes from the module up through its owners, stopping before the first INode.
        /// The list is then reversed. Example: module 2 in set 5 under a node gives [5, 2].
        /// </summary>
        public Module ModuleNodePathSet
        {
            set
            {
                m_nodePath.Clear();
                m_nodePath.Add(value.Index);
                if (value.Owner.IsNotNull())
                {
                    //get all owners of a module except the node.
                    for (IModuleSet owner = value.Owner; owner.IsNotNull() && !(owner is INode); owner = owner.Owner)
                        m_nodePath.Add(owner.Index);
                }
                m_nodePath.Reverse();//get what is in the same order as it is on the tree.
            }
        }
        /// <summary>
        /// NodePath is neither written nor read here.
        /// </summary>
        public override void SaveData(XmlWriter writer)
        {
        }

        public override void LoadData(XmlReaderEx reader)
        {
        }
        private List<int> m_nodePath = new List<int>();
    }
}
