namespace BRIROTO.Comm.Message
{
    /// <summary>
    /// CIP general status codes (CIP specification, Volume 1, Appendix B). Constants, so a
    /// switch over the status byte can use them.
    /// </summary>
    public static class CIPGeneralStatus
    {
        /// <summary>
        /// Being const, these values are copied into each calling assembly when it is compiled. A
        /// changed value reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const byte Success = 0x00;
        public const byte ConnectionFailure = 0x01;
        public const byte ResourceUnavailable = 0x02;
        public const byte InvalidParameterValue = 0x03;
        public const byte PathSegmentError = 0x04;
        public const byte PathDestinationUnknown = 0x05;
        public const byte PartialTransfer = 0x06;
        public const byte ConnectionLost = 0x07;
        public const byte ServiceNotSupported = 0x08;
        public const byte InvalidAttributeValue = 0x09;
        public const byte AttributeListError = 0x0A;
        public const byte AlreadyInRequestedModeOrState = 0x0B;
        public const byte ObjectStateConflict = 0x0C;
        public const byte ObjectAlreadyExists = 0x0D;
        public const byte AttributeNotSettable = 0x0E;
        public const byte PrivilegeViolation = 0x0F;
        public const byte DeviceStateConflict = 0x10;
        public const byte ReplyDataTooLarge = 0x11;
        public const byte FragmentationOfAPrimitiveValue = 0x12;
        public const byte NotEnoughData = 0x13;
        public const byte AttributeNotSupported = 0x14;
        public const byte TooMuchData = 0x15;
        public const byte ObjectDoesNotExist = 0x16;
        public const byte ServiceFragmentationSequenceNotInProgress = 0x17;
        public const byte NoStoredAttributeData = 0x18;
        public const byte StoreOperationFailure = 0x19;
        public const byte RoutingFailure_RequestPacketTooLarge = 0x1A;
        public const byte RoutingFailure_ResponsePacketTooLarge = 0x1B;
        public const byte MissingAttributeListEntryData = 0x1C;
        public const byte InvalidAttributeValueList = 0x1D;
        public const byte EmbeddedServiceError = 0x1E;
        public const byte VendorSpecificError = 0x1F;
        public const byte InvalidParameter = 0x20;
        public const byte WriteOnceValueOrMediumAlreadyWritten = 0x21;
        public const byte InvalidReplyReceived = 0x22;
        public const byte BufferOverflow = 0x23;
        public const byte MessageFormatError = 0x24;
        public const byte KeyFailureInPath = 0x25;
        public const byte PathSizeInvalid = 0x26;
        public const byte UnexpectedAttributeInList = 0x27;
        public const byte InvalidMemberID = 0x28;
        public const byte MemberNotSettable = 0x29;
        public const byte Group2OnlyServerGeneralFailure = 0x2A;
        public const byte UnknownModbusError = 0x2B;
        /// <summary>
        /// The codes run without a gap from 0x00 to here. A status byte above 0x2C matches no name
        /// in this class, so a switch over it needs a default branch.
        /// </summary>
        public const byte AttributeNotGettable = 0x2C;
    }
}
