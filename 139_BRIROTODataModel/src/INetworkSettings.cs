using System.Collections.Generic;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Provide interface to determine assigned node addresses within the network adapter
    /// </summary>
    public interface INetworkSettings
    {
        /// <summary>
        /// Gets the assigned node addresses within the network
        /// </summary>
        /// <returns>node address list</returns>
        List<NodeAddress> GetNodeAddresses();
    }
}
