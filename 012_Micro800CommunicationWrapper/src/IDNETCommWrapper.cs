/*
 * Extends the common wrapper with DeviceNet scanner readings (mode, baud rate, node address,
 * autoscan, a per-node active table and status text) plus a status lookup for any single node.
 */
namespace Micro800CommunicationWrapper
{
    /// <remarks>Disposing closes the connection to the module.</remarks>
    public interface IDNETCommWrapper : ICommunicationWrapper, System.IDisposable
    {
        CommunicationMetadata.CommunicationMessageType MessageType { get; set; }

        bool DNETModuleMode { get; }

        int DNETModuleBandRate { get; }

        int DNETModuleNodeAddress { get; }

        bool DNETModuleAutoScanMode { get; }

        bool[] DNETModuleActiveTable { get; }

        string DNETModuleStatus { get; }

        string GetDNETModuleNodeStatus(int nodeAddress);
    }
}
