using Microsoft.Practices.EnterpriseLibrary.Validation;
using TorvaZa.ConnectedComponentsWorkbench.CCWInitAndValidate;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Xunit;

namespace ControllerData.Tests
{
    // 150's TCPIPObjectValidator accepts every IP address (0.0.0.0 included, by its 0..uint.MaxValue bounds);
    // the address it bounds is the gateway's (and name servers'), which must stay below 224.0.0.0.
    public class TCPIPObjectValidationTests
    {
        [Fact]
        public void Validate_reports_a_multicast_gateway_and_passes_a_valid_object()
        {
            var tcpip = new TCPIPObject();
            tcpip.InterfaceConfiguration.IPAddress = 0;
            Assert.Empty(CCWValidation.Validate(tcpip));

            tcpip.InterfaceConfiguration.GatewayAddress = 0xE0000000u;
            var result = Assert.Single(CCWValidation.Validate(tcpip));
            Assert.Equal("Invalid value of GatewayAddress: 3758096384, not in 0 to 3758096383", result.Message);
        }
    }
}
