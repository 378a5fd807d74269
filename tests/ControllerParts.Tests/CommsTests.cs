using System;
using System.Drawing;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using Micro800CommunicationWrapper;
using SELDALOR.CommsUtility;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800DeviceBrowserDependency;
using Xunit;

namespace ControllerParts.Tests
{
    /// <summary>
    /// UCMM messaging (026), the DNET wrapper (012) and the browser dependencies (027) over the
    /// FenleRo stand-in, whose simulated device holds only the Identity object.
    /// </summary>
    public class CommsTests
    {
        public CommsTests()
        {
            FenleRoFolder.Place();
        }

        [Fact]
        public void UcmmConnectionOpensAndReadsAttributes()
        {
            var utility = new CCWCommsUtility();
            CommConnection connection = utility.OpenUcmmconnection(FenleRoFolder.DevicePath);
            Assert.NotNull(connection);
            Assert.True(connection.IsConnected);

            // Identity vendor ID of the simulated device.
            OnlineResponseMessage vendor = CommsUcmmIXLObjectMessaging.GetUcmmSingleAttribute(connection, 1, 1, 1);
            Assert.True(vendor.ResultInfo.IsSuccess);
            Assert.Equal(1234, BitConverter.ToUInt16(vendor.ResponseData, 0));

            // A device without the IXL configuration object (class 848) answers with an error.
            Assert.False(CommsUcmmIXLObjectMessaging.GetUcmmSingleAttribute(connection, 848, 1, 3).ResultInfo.IsSuccess);
            utility.CloseUcmmconnection();
        }

        [Fact]
        public void UnreachablePathGivesNoConnection()
        {
            Assert.Null(new CCWCommsUtility().OpenUcmmconnection(@"AB_ETH-1\127.0.0.99"));
        }

        [Fact]
        public void ControllerThatCannotBeReachedThrows()
        {
            // The reachable path goes on to read the IXL revision with the communication timeout of
            // the Visual Studio user settings (AppRegUtils), which needs the shell host. An unreachable
            // path gives no connection (null), which the code reads without a check.
            var dependency = new CCWBrowserItemDependency();
            string message;
            Image image;
            Assert.Throws<NullReferenceException>(() => dependency.DeviceSelectionMessage("Micro850", "PLC", @"AB_ETH-1\127.0.0.99", out message, out image));
        }

        [Fact]
        public void DnetDependencyAcceptsOnlyTheModulePath()
        {
            var dependency = new DNETModuleBrowserItemDependency
            {
                ControllerSelectionPath = @"AB_ETH-1\127.0.0.1",
                DNETModuleSelectionPath = @"AB_ETH-1\127.0.0.1\Backplane\1"
            };
            string message;
            Image image;
            Assert.True(dependency.DeviceSelectionMessage("2080-DNET20", "DNET", @"AB_ETH-1\127.0.0.1\Backplane\1", out message, out image));
            Assert.Equal(string.Format(ControllerStatusRes.DNetDependencyAvailableMsg, "2080-DNET20"), message);

            Assert.False(dependency.DeviceSelectionMessage("Micro850", "PLC", @"AB_ETH-1\127.0.0.1", out message, out image));
            Assert.Equal(ControllerStatusRes.DNetDependencyChooseDNetModuleMsg, message);

            Assert.False(dependency.DeviceSelectionMessage("Other", "X", @"AB_ETH-1\127.0.0.2", out message, out image));
            Assert.Equal(string.Format(ControllerStatusRes.DNetDependencyWrongDeviceMsg, "Other", "X"), message);
            Assert.NotNull(image);
        }

        [Fact]
        public void DnetWrapperOpensUnconnectedOnlyAndNeedsAPath()
        {
            var wrapper = new DNETCommunicationWrapper();
            wrapper.SetMessageType(CommunicationMetadata.CommunicationMessageType.UnconnectedMessage);
            Assert.False(wrapper.OpenConnection(" "));
            Assert.False(wrapper.GetAttributesValue());
            Assert.True(wrapper.OpenConnection(FenleRoFolder.DevicePath));
            wrapper.CloseConnection();

            wrapper.SetMessageType(CommunicationMetadata.CommunicationMessageType.ConnectedMessage);
            Assert.Throws<Exception>(() => wrapper.OpenConnection(FenleRoFolder.DevicePath));
        }
    }
}
