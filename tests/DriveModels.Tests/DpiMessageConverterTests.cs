/*
 * Round-trips a DPI set request through the CIP form used on a port connection and converts a CIP
 * get request to DPI. Both checks confirm the service, class, instance and attribute come through
 * each way.
 */
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI;
using Xunit;

namespace DriveModels.Tests
{
    // DPI requests of a drive's configuration stored as CIP requests and read back.
    public class DpiMessageConverterTests
    {
        [Fact]
        public void TheOverloadObjectsFirstAttributeComesBackAsItWent()
        {
            // DPI class 23 (CIP 157), instance 1, attribute 1 of port 0
            var set = new DpiMessage { Path = new byte[] { 0x81, 0 }, ServiceType = DpiService.SetAttributeSingle, ClassNumber = 23, InstanceNumber = 1, AttributeNumber = 1, ServiceData = new byte[] { 5, 0 } };
            DpiMessage back;
            // The set request goes to CIP and straight back for port 0; the result must match in
            // its fields, path and service data.
            Assert.True(MessageConverter.ConvertCipToDpi_ConnectedToPort(MessageConverter.ConvertDpiToCip_ConnectedToPort(set), 0, out back));
            Assert.Equal(new object[] { DpiService.SetAttributeSingle, (byte)23, (ushort)1, (byte)1 }, new object[] { back.ServiceType, back.ClassNumber, back.InstanceNumber, back.AttributeNumber });
            Assert.Equal(set.Path, back.Path);
            Assert.Equal(set.ServiceData, back.ServiceData);

            // 0x0E is the CIP Get Attribute Single service; class 157, instance 1, attribute 1
            // must come back as DPI class 23.
            var get = new CipMessage { IOI = CipMessage.CreateIoi(157, 1, 1, true), ServiceNumber = 0x0E };
            Assert.True(MessageConverter.ConvertCipToDpi_ConnectedToPort(get, 0, out back));
            Assert.Equal(new object[] { DpiService.GetAttributeSingle, (byte)23, (ushort)1, (byte)1 }, new object[] { back.ServiceType, back.ClassNumber, back.InstanceNumber, back.AttributeNumber });
        }
    }
}
