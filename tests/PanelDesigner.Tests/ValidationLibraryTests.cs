using JALROTIX.PVcValidationLibrary;
using JALROTIX.PVcValidationLibrary.Enumerations;
using Xunit;

namespace PanelDesigner.Tests
{
    public class ValidationLibraryTests
    {
        [Fact]
        public void Df1AddressesAreCheckedAgainstTheRuleTable()
        {
            // The last argument carries controller settings; DF1 checks pass with null.
            Assert.Equal(ValidationLibrary.ADDRESS_VALID, ValidationLibrary.ValidateAddress("N7:0", EnumProtocol.DF1, EnumController.SLC_5_05, EnumPVcDataType.INT16, null));
            Assert.Equal(ValidationLibrary.ERROR_BAD_ADDRESS, ValidationLibrary.ValidateAddress("X9:0", EnumProtocol.DF1, EnumController.SLC_5_05, EnumPVcDataType.INT16, null));
            // right address, wrong data type: a float file for an integer tag
            Assert.Equal(ValidationLibrary.ERROR_BAD_ADDRESS, ValidationLibrary.ValidateAddress("F8:0", EnumProtocol.DF1, EnumController.SLC_5_05, EnumPVcDataType.INT16, null));
        }

        [Fact]
        public void ModbusAddressesNeedTheControllerSettings()
        {
            Assert.Equal(ValidationLibrary.ADDRESS_VALID, ValidationLibrary.ValidateAddress("40001", EnumProtocol.MODBUS, EnumController.MODICON, EnumPVcDataType.INT16, "0,0"));
            // The same Modbus address fails when there are no controller settings; "0,0" is enough
            // to pass.
            Assert.Equal(ValidationLibrary.ERROR_BAD_ADDRESS, ValidationLibrary.ValidateAddress("40001", EnumProtocol.MODBUS, EnumController.MODICON, EnumPVcDataType.INT16, null));
            // switching protocol reloads the rules; the driver name is the same protocol
            Assert.Equal(ValidationLibrary.ADDRESS_VALID, ValidationLibrary.ValidateAddress("N7:1", EnumProtocol.SLCDF1, EnumController.MICROLOGIX, EnumPVcDataType.INT16, null));
        }

        [Fact]
        public void EthernetSlcRulesRejectAMissingControllerAddress()
        {
            // An empty controller address is rejected even though the address itself is valid.
            Assert.Equal(ValidationLibrary.ERROR_BAD_ADDRESS, ValidationLibrary.ValidateAddress("N7:0", EnumProtocol.CONTROLLOGIX_ETHERNET, EnumController.ENI_SLC_500_FIXED_IO, EnumPVcDataType.INT16, ""));
            // With a controller address given, the same tag address passes.
            Assert.Equal(ValidationLibrary.ADDRESS_VALID, ValidationLibrary.ValidateAddress("N7:0", EnumProtocol.CONTROLLOGIX_ETHERNET, EnumController.ENI_SLC_500_FIXED_IO, EnumPVcDataType.INT16, "10.0.0.1"));
        }
    }
}
