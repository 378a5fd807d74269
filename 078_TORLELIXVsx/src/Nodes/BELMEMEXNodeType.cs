namespace TORLELIX.Vsx.Nodes
{
    using System.Runtime.InteropServices;
    using ZalveLia.Acf.Core.Authoring;

    /// <summary>
    /// The tree node type of a safety relay under a 440C_CR30 project.
    /// </summary>
    [Guid("7C1E5B2A-4D3F-4A8E-9B6C-2F0D8E1A3C55")]
    public class BELMEMEXNodeType : AcfTreeNodeType
    {
        public override AcfTreeNode CreateAcfTreeNode()
        {
            return new BELMEMEXNode();
        }

        /// <summary>
        /// Adds the relay chosen in the catalog under the project node; assignId is the new node's
        /// id, null when the node type is not registered for the project.
        /// </summary>
        public bool AddBELMEMEXViaCatalog(IAcfTreeNode projectTreeNode, string catalogId, out string assignId)
        {
            assignId = null;
            IAcfTreeNodeFactory factory = projectTreeNode.GetFactory(typeof(BELMEMEXNodeType).GUID);
            IAcfTreeNode node = factory == null ? null : factory.AddChildNode(null, catalogId);
            if (node == null)
            {
                return false;
            }
            assignId = node.UniqueId;
            return true;
        }
    }
}
