/*
 * Named byte codes that callers use to choose the operation a request asks of an object. They
 * cover attribute reads and writes, starting and stopping, creating and deleting, saving and
 * restoring, and member handling.
 */
namespace BRIROTO.Cip.Basic
{
    public static class CipCommonServices
    {
        public const byte GetAllAttributes = 0x01;
        public const byte SetAllAttributes = 0x02;
        public const byte GetAttributeList = 0x03;
        public const byte SetAttributeList = 0x04;
        public const byte Reset = 0x05;
        public const byte Start = 0x06;
        public const byte Stop = 0x07;
        public const byte Create = 0x08;
        public const byte Delete = 0x09;
        public const byte MultipleServicePacket = 0x0a;
        /// <summary>
        /// The codes are not contiguous. The values 0x0b, 0x0c, 0x0f, 0x12 and 0x13 have no name
        /// here, so a byte in those gaps matches none of these constants.
        /// </summary>
        public const byte ApplyAttributes = 0x0d;
        public const byte GetAttributeSingle = 0x0e;
        public const byte SetAttributeSingle = 0x10;
        public const byte FindNextObjectInstance = 0x11;
        public const byte ErrorResponseDnet = 0x14;
        public const byte Restore = 0x15;
        public const byte Save = 0x16;
        public const byte NoOperation = 0x17;
        public const byte GetMember = 0x18;
        public const byte SetMember = 0x19;
        public const byte InsertMember = 0x1a;
        public const byte RemoveMember = 0x1b;
        public const byte GroupSync = 0x1c;
    }
}
