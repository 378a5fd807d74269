/*
 * Holds one parsed reply fragment from a CIP access read: its 2-byte fragment id and the bytes
 * after it, which are null when the reply has none.
 */
namespace BRIROTO.StdDrive.DSI.CipAccess
{
    public class CipAccessResponseMessageData
    {
        public ushort FragmentId
        {
            get;
            private set;
        }

        public byte[] MessageData
        {
            get;
            private set;
        }

        public CipAccessResponseMessageData(ushort fragmentId, byte[] messageData)
        {
            FragmentId = fragmentId;
            MessageData = messageData;
        }
    }
}
