/*
 * Builds a Micro850 configuration from a catalog number, product code and revision, then checks
 * the objects the data model creates and that writing the configuration to a file and reading it
 * back restores the saved values. The remaining tests work on single data-model objects without a
 * device: the serial port's packet layout and round trip, the expansion I/O packet's recorded
 * size, and the debounce group count of the embedded I/O element built from 111. Each device test
 * uses its own temporary folder, and every test reinitializes the shared DeviceInfo.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

namespace ControllerData.Tests
{
    // The Micro800 data model (143): a Micro850 configuration built from the device database, saved and read back.
    public class DeviceInfoTests
    {
        /// <summary>
        /// Registers the bridge manager and sets the map file path before Initialize is called.
        /// </summary>
        private static DeviceInfo InitializeMicro850(string folder)
        {
            // The shell registers the bridge manager before the data model starts; no shell runs here.
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
            // The project's build folder, where the Modbus map is kept beside the configuration.
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
            // The revision "8.1" gives a major revision of 8, and the product code is 136. The
            // first test checks both values on the identity object.
            var productId = CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1"));
            var info = (DeviceInfo)DeviceInfo.Instance;
            info.Initialize(productId, "Controller", Path.Combine(folder, "Controller.cfg"));
            return info;
        }

        [Fact]
        public void Micro850_configuration_holds_its_objects_and_reads_back_equal()
        {
            // A new GUID in the folder name keeps runs from sharing a configuration or map file.
            string folder = Path.Combine(Path.GetTempPath(), "ControllerData.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var info = InitializeMicro850(folder);

            Assert.True(info.Controller.IsMicro850());
            var identity = info.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
            Assert.Equal((ushort)136, identity.ProductCode);
            Assert.Equal(8, identity.MajorRevision);
            var serial = info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort);
            var tcpip = info.FindObject<TCPIPObject>(SuperTDBConstants.GUID_TCPIP);
            var io = info.FindObject<IOConfig>(SuperTDBConstants.GUID_IOConfig);
            Assert.NotNull(serial);
            Assert.NotNull(tcpip);
            Assert.NotNull(io);
            Assert.NotNull(io.EmbeddedIO);

            serial.BaudRate = 9600;
            // The snapshot is taken before the write, so the read-back is compared with what was
            // saved and not with the 38400 that is set afterwards.
            var saved = info.WorkingConfiguration.Select(o => o.DeepCopy()).ToList();
            string file = Path.Combine(folder, "Micro850.cfg");
            info.Write(file);
            serial.BaudRate = 38400;

            // The read has to put back 9600 in place of the 38400 held in memory, which shows that
            // Read replaces the working configuration from the file.
            info.Read(file);

            Assert.Equal(saved.Count, info.WorkingConfiguration.Count);
            foreach (var original in saved)
            {
                // Contains with Equals is used because the read is not required to keep the
                // objects in their original order.
                Assert.Contains(info.WorkingConfiguration, o => o.Equals(original));
            }
            Assert.Equal(9600u, info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).BaudRate);
        }

        [Fact]
        public void SerialPortObject_ToPacket_gives_the_layout_FromPacket_reads()
        {
            var port = new SerialPortObject
            {
                HardwareImplementation = 1,
                BaudRate = 19200,
                Parity = SerialPortObject.eParity.Even,
                ComDriver = SerialPortObject.eComDriver.MODBUS_RTU,
                RTSOffDelay = 0x0102,
                DCDDelay = 0x0304,
                RemoteModeChangeFlag = true,
                UserModeChar = 0x55,
            };

            byte[] data = port.ToPacket(null);

            // The 23-byte packet stores RTSOffDelay 0x0102 as 0x02, 0x01 at bytes 10 and 11 and
            // DCDDelay 0x0304 as 0x04, 0x03 at bytes 21 and 22, so both are low byte first. The
            // baud rate at bytes 1 to 4 is compared with BitConverter's bytes.
            Assert.Equal(23, data.Length);
            Assert.Equal(1, data[0]);
            Assert.Equal(BitConverter.GetBytes(19200u), data.Skip(1).Take(4).ToArray());
            Assert.Equal((byte)SerialPortObject.eParity.Even, data[5]);
            Assert.Equal(70, data[8]);
            Assert.Equal(new byte[] { 0x02, 0x01 }, data.Skip(10).Take(2).ToArray());
            Assert.Equal(1, data[17]);
            Assert.Equal(0x55, data[20]);
            Assert.Equal(new byte[] { 0x04, 0x03 }, data.Skip(21).Take(2).ToArray());
            var copy = new SerialPortObject();
            copy.FromPacket(null, data);
            Assert.Equal(port, copy);
        }

        [Fact]
        public void ExpansionIOConfig_ToPacket_records_the_whole_packet_size()
        {
            var config = new ExpansionIOConfig();
            for (uint slot = 1; slot <= 4; slot++)
            {
                config.AddExpansionModule(new Dictionary<string, object>
                {
                    { IOObjectExpansion.ConfigKeyModuleID, ExpansionIOConfig.GetNEOModuleID(slot) },
                    { IOObjectExpansion.ConfigKeyNumberOfOutputChannels, 0 },
                    { IOObjectExpansion.ConfigKeyNumberOfInputChannels, 8 },
                    { IOObjectExpansion.ConfigKeySizeOfIOData, 32 },
                    { IOObjectExpansion.ConfigKeyVendorID, 1 },
                    { IOObjectExpansion.ConfigKeyProductType, 10 },
                    { IOObjectExpansion.ConfigKeyProductCode, 206 },
                    { IOObjectExpansion.ConfigKeySeriesRev, 257 },
                    { IOObjectExpansion.ConfigKeyData, new byte[64] },
                });
            }

            byte[] packet = config.ToPacket(null);

            // Each of the four modules carries 64 data bytes, so the data alone is 4 × 64 = 256
            // bytes. That is more than one byte can count, so FileSize has to hold the whole
            // length.
            Assert.True(packet.Length > 255);
            Assert.Equal((uint)packet.Length, config.FileSize);
        }

        [Fact]
        public void Micro810_debounce_group_count_above_four_keeps_count_and_list_alike()
        {
            var element = (EmbeddedIODataElement810)new IOObjectEmbedded(111).DataElement;

            // Setting 5 leaves the list at 4 entries, and GetInputGroupsCount(1) must report that
            // same 4.
            element.NumberOfInputDebounceConfigurationGroups = 5;

            Assert.Equal(4, element.InputDebounces.Count);
            Assert.Equal(element.InputDebounces.Count, element.GetInputGroupsCount(1));
        }
    }
}
