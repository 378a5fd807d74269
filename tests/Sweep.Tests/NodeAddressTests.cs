using System.Collections.Generic;
using BRIROTO.DataModel;
using Xunit;

namespace Sweep.Tests
{
    public class NodeAddressTests
    {
        [Fact]
        public void NextFreeNodeAddressSkipsUsedOnesOfItsNetworkAndWrapsAtTheTop()
        {
            List<NodeAddress> used = new List<NodeAddress>
            {
                new NodeAddress(NodeAddress.DeviceNetNodeTypeGuid, (byte)62),
                new NodeAddress(NodeAddress.DeviceNetNodeTypeGuid, (byte)63),
                new NodeAddress(NodeAddress.DeviceNetNodeTypeGuid, (byte)1),
                new NodeAddress(NodeAddress.ControlNetNodeTypeGuid, (byte)2),
            };

            Assert.Equal(2, NodeAddress.GetNextAvailableSingleByteAddress(NodeAddress.DeviceNetNodeTypeGuid, 62, 1, 63, used));
            Assert.Equal(10, NodeAddress.GetNextAvailableSingleByteAddress(NodeAddress.DeviceNetNodeTypeGuid, 10, 1, 63, used));
        }
    }
}
