using BRIROTO.StdDrive.DPI.Router;
using Xunit;

namespace DriveModels.Tests
{
    // J121.6: a node address read from the drive's network object.
    public class DpiRouterTests
    {
        [Fact]
        public void AnEtherNetIpAddressReadsLastOctetFirst()
        {
            var address = DpiRouterNodeAddress.Create(new byte[] { 9, 4, 3, 2, 1 }, 1, DpiNetworkDescriptorOptions.EtherNetIPSupported, 4);
            Assert.IsType<DpiIPv4Address>(address);
            Assert.Equal("1.2.3.4", address.ToString());
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, address.GetBytesToWrite());
        }

        [Fact]
        public void WithoutEtherNetIpTheAddressIsOneByte()
        {
            // Without the EtherNet/IP option, one byte at index 0 is taken as it is.
            var address = DpiRouterNodeAddress.Create(new byte[] { 63 }, 0, DpiNetworkDescriptorOptions.None, 1);
            Assert.IsType<SingleByteAddress>(address);
            Assert.Equal(new byte[] { 63 }, address.GetBytesToWrite());
        }
    }
}
