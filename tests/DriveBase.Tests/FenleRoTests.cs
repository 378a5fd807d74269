using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.FenleRo;
using BRIROTO.Comm.Message;
using Xunit;

namespace DriveBase.Tests
{
    /// <summary>
    /// The FenleRo connection over the driver stand-in, whose simulated device is at AB_ETH-1\127.0.0.1.
    /// </summary>
    public class FenleRoTests
    {
        /// <summary>
        /// Driver name, a backslash, then the address of the simulated device.
        /// </summary>
        private const string DevicePath = @"AB_ETH-1\127.0.0.1";

        private static OnlineResponseMessage Send(CommConnection connection, byte service, byte[] ioi)
        {
            return connection.SendSynchronous(new CipMessage { ServiceNumber = service, IOI = ioi });
        }

        [Fact]
        public void GetAttributesAllOfIdentityIsDecoded()
        {
            using (var connection = new FenleRoCommConnection())
            {
                Assert.True(connection.Open(DevicePath).IsSuccess);
                Assert.True(connection.IsConnected);

                // Service 0x01 on class 1, instance 1 asks for all attributes of the Identity
                // object.
                var reply = Send(connection, 0x01, CipMessage.CreateIoi(1, 1, true));
                Assert.True(reply.ResultInfo.IsSuccess);
                byte[] data = reply.ResponseData;
                // Identity layout: the product code is at offset 4, and the name is a length byte
                // at 14 followed by that many characters.
                Assert.Equal(1234, BitConverter.ToUInt16(data, 0));
                Assert.Equal(42, BitConverter.ToUInt16(data, 4));
                Assert.Equal("Simulated Drive", Encoding.ASCII.GetString(data, 15, data[14]));
                connection.Close();
            }
        }

        [Fact]
        public void DeviceErrorsBecomeCipResults()
        {
            using (var connection = new FenleRoCommConnection())
            {
                Assert.True(connection.Open(DevicePath).IsSuccess);
                // Attribute 99 is not on the Identity object, and class 0x0F is a class the
                // simulated device does not have.
                var reply = Send(connection, 0x0E, CipMessage.CreateIoi(1, 1, 99, true));
                Assert.Equal(CIPGeneralStatus.AttributeNotSupported, ((CipResultInfo)reply.ResultInfo).GeneralStatus);
                reply = Send(connection, 0x0E, CipMessage.CreateIoi(0x0F, 1, 1, true));
                Assert.Equal(CIPGeneralStatus.PathDestinationUnknown, ((CipResultInfo)reply.ResultInfo).GeneralStatus);
                Assert.Contains("Path destination unknown.", reply.ResultInfo.ErrorMessage.Message);
                connection.Close();
            }
        }

        [Fact]
        public void WrongPathGivesTheDriverError()
        {
            using (var connection = new FenleRoCommConnection())
            {
                // An address nothing answers at fails the open and leaves the connection closed.
                var result = connection.Open(@"AB_ETH-1\10.9.9.9");
                Assert.False(result.IsSuccess);
                Assert.False(connection.IsConnected);
                Assert.Equal("FenleRo Runtime Error", result.ErrorMessage.Header);
                Assert.Equal("No device answers at that path", result.ErrorMessage.Message);
            }
        }

        [Fact]
        public void MessageOnAClosedConnectionFails()
        {
            using (var connection = new FenleRoCommConnection())
            {
                // Open is never called, so the message is refused.
                var reply = Send(connection, 0x0E, CipMessage.CreateIoi(1, 1, 1, true));
                Assert.False(reply.ResultInfo.IsSuccess);
                Assert.Equal("Device not connected.", reply.ResultInfo.ErrorMessage.Message);
            }
        }
    
        [Fact]
        public void BrowseDialogAcceptsOnlyASimulatedDevice()
        {
            // A path at the simulated device is kept and enables Accept; any other path is cleared
            // and Accept is disabled.
            using (var form = new NavigateForm(null) { ConnectionPath = DevicePath })
            {
                form.Show();
                // Lets the form's load handling run before its state is checked.
                Application.DoEvents();
                Assert.Equal(DevicePath, form.ConnectionPath);
                Assert.True(form.AcceptButton is Button && ((Button)form.AcceptButton).Enabled);
                form.Close();
            }
            // This path has no backslash after the driver name.
            using (var form = new NavigateForm(null) { ConnectionPath = @"AB_ETH-1.9.9.9" })
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal(string.Empty, form.ConnectionPath);
                Assert.False(((Button)form.AcceptButton).Enabled);
                form.Close();
            }
        }
    
        [Fact]
        public void BrowserListFindsTheDriverInTheCommunicationFolder()
        {
            // The folder CommBrowser scans, named as the code names it; under Mono CommonProgramFiles
            // is empty, so it lies below the working directory.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Fenlevio\\MELVIZA\\Bin\\Communication");
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(folder);
            string driver = typeof(FenleRoCommBrowser).Assembly.Location;
            if (Path.DirectorySeparatorChar == '/')
            {
                // Under MONO_IOMAP a managed copy would turn the backslashes of the folder name into
                // separators, while the scan reads the folder as named; cp writes where it is told.
                using (var copy = System.Diagnostics.Process.Start("cp", "\"" + driver + "\" \"" + folder + "\""))
                    copy.WaitForExit();
            }
            else
            {
                // Overwrite so that reruns do not fail on the copy left by an earlier run.
                File.Copy(driver, Path.Combine(folder, Path.GetFileName(driver)), true);
            }

            // The test host may load the copy as a second assembly, so the type is matched by name.
            CommBrowser browser = CommBrowser.GetBrowserList().Single(b => b.GetType().FullName == typeof(FenleRoCommBrowser).FullName);
            using (CommConnection connection = browser.CreateComm())
            {
                // The connection made by the browser reaches the same simulated device.
                Assert.True(connection.Open(DevicePath).IsSuccess);
                var reply = Send(connection, 0x0E, CipMessage.CreateIoi(1, 1, 1, true));
                Assert.Equal(1234, BitConverter.ToUInt16(reply.ResponseData, 0));
                connection.Close();
            }
        }
    }
}
