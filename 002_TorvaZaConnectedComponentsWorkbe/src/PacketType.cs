namespace TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms
{
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;

    /// <summary>
    /// Where a packet falls in a multi-packet file transfer, as the CIP transfer packet type byte.
    /// </summary>
    public enum PacketType : byte
    {
        TransferPacketTypeFirst = CIPStandard.TRANSFER_TYPE_FIRST_PACKET,
        TransferPacketTypeMiddle = CIPStandard.TRANSFER_TYPE_MIDDLE_PACKET,
        TransferPacketTypeLast = CIPStandard.TRANSFER_TYPE_LAST_PACKET,
        TransferPacketTypeAbort = CIPStandard.TRANSFER_TYPE_ABORT,
        TransferPacketTypeFirstLast = CIPStandard.TRANSFER_TYPE_FIRST_AND_LASTPACKET
    }
}
