namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using System.Linq;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;

    /// <summary>
    /// Controller settings read by the start-up page (restart after a hard fault) and the Ethernet page (Modbus TCP
    /// and EtherNet/IP turned off), held as one flags word.
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    public class MiscellaneousConfiguration2 : CIPObject
    {
        /// <summary>No file gives the object's CIP class code; like CIPClass it takes 0.</summary>
        public MiscellaneousConfiguration2()
            : base(0x00, 0x00)
        {
        }

        private const int HardFaultAutoRestartBit = 0;
        private const int DisableModbusBit = 1;
        private const int DisableEnipBit = 2;

        public bool HardFaultAutoRestart { get; set; }

        /// <summary>Modbus TCP is turned off.</summary>
        public bool IsEnabledDisModbus { get; set; }

        /// <summary>EtherNet/IP is turned off.</summary>
        public bool IsEnableDisEnip { get; set; }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_MiscellaneousConfig2;
        }

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            Guid verb = uploadDownloadType == eUploadDownload.Download ? SuperTDBConstants.GUID_Download : SuperTDBConstants.GUID_Upload;
            return new UploadDownloadInfo(uploadDownloadType, new List<Guid> { verb }, 10);
        }

        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            ushort flags = 0;
            flags = BitMath.SetBit(flags, HardFaultAutoRestartBit, HardFaultAutoRestart);
            flags = BitMath.SetBit(flags, DisableModbusBit, IsEnabledDisModbus);
            flags = BitMath.SetBit(flags, DisableEnipBit, IsEnableDisEnip);
            OptimusWriter writer = new OptimusWriter();
            writer.Add(flags);
            return writer.Data.ToArray();
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            ushort flags = new OptimusReader(new MemoryStream(data)).ReadUInt16();
            HardFaultAutoRestart = BitMath.BitIsSet(flags, HardFaultAutoRestartBit);
            IsEnabledDisModbus = BitMath.BitIsSet(flags, DisableModbusBit);
            IsEnableDisEnip = BitMath.BitIsSet(flags, DisableEnipBit);
        }
    }
}
