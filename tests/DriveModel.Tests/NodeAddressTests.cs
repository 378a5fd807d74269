using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using Xunit;

namespace DriveModel.Tests
{
    public class NodeAddressTests
    {
        [Fact]
        public void NextFreeIpAddressSkipsTheUsedOnes()
        {
            var used = new List<NodeAddress>
            {
                new NodeAddress(NodeAddress.EthernetIPNodeTypeGuid, new IPv4Address(10, 0, 0, 5)),
                new NodeAddress(NodeAddress.EthernetIPNodeTypeGuid, new IPv4Address(10, 0, 0, 6)),
                // another network type does not take the address
                new NodeAddress(NodeAddress.DeviceNetNodeTypeGuid, new IPv4Address(10, 0, 0, 7)),
            };
            // Starting at .5, the addresses .5 and .6 are taken on the Ethernet IP type, while .7
            // is listed only under DeviceNet and so counts as free. The first free address is
            // therefore .7.
            var next = NodeAddress.GetNextAvailableIPAddress(new IPv4Address(10, 0, 0, 5), used);
            Assert.Equal(new IPv4Address(10, 0, 0, 7), next);
        }

        [Fact]
        public void NextFreeNodeNumberWrapsWithinItsRange()
        {
            var used = new List<NodeAddress>
            {
                new NodeAddress(NodeAddress.DeviceNetNodeTypeGuid, (byte)62),
                new NodeAddress(NodeAddress.DeviceNetNodeTypeGuid, (byte)63),
            };
            // 62 and 63 are both taken, and 63 is the top of the 0 to 63 range, so the search
            // wraps to 0.
            Assert.Equal((byte)0, NodeAddress.GetNextAvailableSingleByteAddress(NodeAddress.DeviceNetNodeTypeGuid, 62, 0, 63, used));
        }

        [Fact]
        public void AFullSubnetGivesBackTheStartAddressWhenOtherSubnetsAreUsedToo()
        {
            // every address of 10.0.0.x is taken, and one of 10.0.1.x
            var used = new List<NodeAddress>();
            for (int i = 0; i <= 255; i++)
                used.Add(new NodeAddress(NodeAddress.EthernetIPNodeTypeGuid, new IPv4Address(10, 0, 0, (byte)i)));
            // One taken address in 10.0.1.x must not pull the search out of the start address's
            // subnet.
            used.Add(new NodeAddress(NodeAddress.EthernetIPNodeTypeGuid, new IPv4Address(10, 0, 1, 1)));
            var next = NodeAddress.GetNextAvailableIPAddress(new IPv4Address(10, 0, 0, 5), used);
            // No host of 10.0.0.x is free, so the start address itself comes back rather than an
            // address from another subnet.
            Assert.Equal(new IPv4Address(10, 0, 0, 5), next);
        }
    }
}
