/*
 * Holds one fragment to write: its id, in which 0x8000 marks the last fragment, and its CIP bytes.
 */
namespace BRIROTO.StdDrive.DSI.CipAccess
{
    public class CipAccessSendMessageData
    {
        public ushort FragmentId
        {
            get;
            set;
        }

        public byte[] CipMessageData
        {
            get;
            set;
        }
    }
}
