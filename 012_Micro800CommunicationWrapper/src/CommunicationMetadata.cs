using System.Collections.Generic;

namespace Micro800CommunicationWrapper
{
    public class CommunicationMetadata
    {
        /// <summary>
        /// Maps the raw baud-rate byte read from the module to a rate value; only codes 0, 1 and 2
        /// have entries, so any other key throws on lookup.
        /// </summary>
        public static Dictionary<byte, int> BaudRateMappingTable = new Dictionary<byte, int> { { 0, 125 }, { 1, 250 }, { 2, 500 } };

        public enum CommunicationMessageType : int
        {
            UnconnectedMessage = 0,
            ConnectedMessage = 1,
            // Added for 136 (names its callers read): an explicit message as the DeviceNet wrapper sends it, unconnected.
            Explicit = UnconnectedMessage,
        }

        public enum ScannerMode : int
        {
            Idle = 0,
            Run = 1
        }
    }
}
