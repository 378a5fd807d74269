namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    using System;
    using System.IO;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
    using System.Linq;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;

    /// <summary>
    /// The controller's socket counters, read online for the Ethernet diagnostics page: seven byte counts of
    /// sockets and connections, then eight 32-bit packet counts, in the order of the properties.
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    public class SocketCounterFile : CIPObject
    {
        /// <summary>No file gives the object's CIP class code; like CIPClass it takes 0.</summary>
        public SocketCounterFile()
            : base(0x00, 0x00)
        {
        }

        /// <summary>
        /// Byte counts stop at 255; values read are taken as they come.
        /// </summary>
        public byte TotalAvailableSocket { get; set; }
        public byte CreatedSocketInstances { get; set; }
        public byte TCPClientConnections { get; set; }
        public byte TCPServersConnections { get; set; }
        public byte TCPNonconfigured { get; set; }
        public byte TCPConnections { get; set; }
        public byte UDPDatagrams { get; set; }
        public uint ReadUDPPacketSuccess { get; set; }
        public uint ReadTCPPacketDropped { get; set; }
        public uint ReadTCPPacketsSuccess { get; set; }
        public uint WriteTCPPacketsSuccess { get; set; }
        public uint WriteTCPPacketDropped { get; set; }
        public uint ReadUDPPacketDropped { get; set; }
        public uint WriteUDPPacketSuccess { get; set; }
        public uint WriteUDPPacketsDropped { get; set; }

        /// <summary>
        /// The packet is 7 one-byte counts and then 8 four-byte counts, 39 bytes in all.
        /// </summary>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            OptimusReader reader = new OptimusReader(new MemoryStream(data));
            // The reads follow the packet's order; reordering them would shift every later count.
            TotalAvailableSocket = reader.ReadByte();
            CreatedSocketInstances = reader.ReadByte();
            TCPClientConnections = reader.ReadByte();
            TCPServersConnections = reader.ReadByte();
            TCPNonconfigured = reader.ReadByte();
            TCPConnections = reader.ReadByte();
            UDPDatagrams = reader.ReadByte();
            // The first 32-bit count starts at byte 7, with no alignment padding before it.
            ReadUDPPacketSuccess = reader.ReadUInt32();
            ReadTCPPacketDropped = reader.ReadUInt32();
            ReadTCPPacketsSuccess = reader.ReadUInt32();
            WriteTCPPacketsSuccess = reader.ReadUInt32();
            WriteTCPPacketDropped = reader.ReadUInt32();
            ReadUDPPacketDropped = reader.ReadUInt32();
            WriteUDPPacketSuccess = reader.ReadUInt32();
            WriteUDPPacketsDropped = reader.ReadUInt32();
        }
    }
}
