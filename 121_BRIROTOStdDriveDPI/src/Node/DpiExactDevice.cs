/*
 * A specific device, identified by a real id and a virtual id and carrying a display name and
 * image; CreateMe asks the node for a new, uninitialized port built from those ids.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI.NetworkIo;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class DpiExactDevice
    {
        private DpiNode m_node;
        private DpiNodeXml m_dpiNodeXml;
        //==============================================
        //Constructors
        public DpiExactDevice(DpiNode node, DpiId realId, DpiSiId virtualId, DpiNodeXml nodeXml)
        {
            m_node = node;
            this.DpiId = realId;
            this.DpiSiId = virtualId;
            m_dpiNodeXml = nodeXml;
        }
        //==============================================

        public System.Drawing.Image Image
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public DpiId DpiId { get; private set; }
        public DpiSiId DpiSiId { get; private set; }

        public ResponseMessage<DpiPort> CreateMe()
        {
            // The node is both the target of the call and its first argument.
            return m_node.GetUninitializedNewPort(m_node, DpiId, DpiSiId);

        }
    }
}
