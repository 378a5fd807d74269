using System;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Abstract class for the nodes that represent modules in a network such as bluetooth
    /// or zigbee.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public abstract class NetworkNode<NodeType, NetworkType> : CacheableObject
        where NodeType : NetworkNode<NodeType, NetworkType>
        where NetworkType : Network<NodeType, NetworkType>
    {
        private Node m_node;
        public NetworkNode(Node node)
        {
            m_node = node;
        }

        /// <summary>
        /// Gets the node in which the network module is located
        /// </summary>
        /// <value>The node.</value>
        public virtual Node Node
        {
            get { return m_node; }
        }

        private Module m_connectedModule;

        /// <summary>
        /// Gets or sets the connected module.
        /// The module needs to be a part of the same Node as this network node
        /// </summary>
        /// <value>The connected module.</value>
        public virtual Module ConnectedModule
        {
            get { return m_connectedModule; }
            set
            {
                // Null is allowed and clears the connection; any other module must belong to the
                // same node as this network node, compared by reference.
                if (!object.ReferenceEquals(value, null) && !object.ReferenceEquals(value.Node, m_node))
                {
                    // The invalid module is rejected before the field changes, so the previous
                    // connection stays in place.
                    throw new ArgumentException("Cannot have a connected device that is not a part of the RootNode");
                }
                m_connectedModule = value;
            }
        }
    }
}
