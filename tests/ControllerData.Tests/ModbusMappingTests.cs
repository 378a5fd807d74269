using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Xunit;

namespace ControllerData.Tests
{
    // The Modbus map's address check (143), as the mapping grid calls it while an address is typed.
    public class ModbusMappingTests
    {
        [Fact]
        public void A_one_character_address_is_reported_as_invalid_format()
        {
            var mapping = new ModbusServerMapping();
            InvalidMBAddr errType;

            Assert.False(mapping.IsValidMBAddr("4", out errType));
            Assert.Equal(InvalidMBAddr.InvalidFormat, errType);
        }
    }
}
