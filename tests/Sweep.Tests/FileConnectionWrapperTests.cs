using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using Xunit;

namespace Sweep.Tests
{
    public class FileConnectionWrapperTests
    {
        private class Command : CIPServiceCommandBase
        {
            public Command(byte serviceCode) : base("DownloadTransfer", serviceCode, 0x37, 1, 0, null, null) { }
        }

        private class Download : CIPFileConnectionWrapper
        {
            public Download(byte[] file, byte packetSize) : base(null)
            {
                CreateDataBuffer(file, (uint)file.Length);
                SetMaxPacketSize(packetSize);
            }

            public byte[] Packet(byte transferNumber)
            {
                TransferNumber = transferNumber;
                return PreprocessPacket(new Command(0x50));
            }
        }

        [Fact]
        public void DownloadSplitsTheFileIntoNumberedPacketsAndEndsWithTheChecksum()
        {
            byte[] file = { 0x10, 0x20, 0x30, 0x40, 0x50 };
            Download download = new Download(file, 2);
            // The checksum is 0x10000 minus the byte sum: 0x10000 - 0xF0 = 0xFF10, sent low byte
            // first (0x10, 0xFF).
            ushort checksum = 0x10000 - (0x10 + 0x20 + 0x30 + 0x40 + 0x50);

            // Each packet holds the transfer number, a position byte, then the data. The position
            // byte is 0x00 for the first packet, 0x01 for a middle one and 0x02 for the last.
            Assert.Equal(new byte[] { 0, 0x00, 0x10, 0x20 }, download.Packet(0));
            Assert.Equal(new byte[] { 1, 0x01, 0x30, 0x40 }, download.Packet(1));
            Assert.Equal(new byte[] { 2, 0x02, 0x50, (byte)checksum, (byte)(checksum >> 8) }, download.Packet(2));
            // A file that fits in one packet gets position 0x04 and carries the checksum straight
            // away.
            Assert.Equal(new byte[] { 0, 0x04, 0x10, 0x20, 0x30, 0x40, 0x50, (byte)checksum, (byte)(checksum >> 8) },
                new Download(file, 8).Packet(0));
        }

        // The transfer number is one byte: a file of 256 packets ends with packet 255 as the last, a longer one is refused.
        [Fact]
        public void DownloadOf256PacketsEndsWithTheLastAndALongerFileIsRefused()
        {
            byte[] file = new byte[1024];
            for (int i = 0; i < file.Length; i++)
            {
                file[i] = 1;
            }

            // 1024 bytes in packets of 4 make 256 packets, numbered 0 to 255. The checksum is
            // 0x10000 - 1024 = 0xFC00.
            Assert.Equal(new byte[] { 255, 0x02, 1, 1, 1, 1, 0x00, 0xFC }, new Download(file, 4).Packet(255));
            // 1025 bytes would need 257 packets.
            Assert.Throws<ArgumentException>(() => new Download(new byte[1025], 4).Packet(0));
        }
    }
}
