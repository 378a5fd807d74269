namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// DPI object classes a DSI drive is read through.
    /// </summary>
    public static class DpiClass
    {
        public const byte IdentityObject = 0x01;
    }

    /// <summary>
    /// Attributes of the identity (product) object, class 0x01, instance 0.
    /// </summary>
    public static class DpiAttributeIds
    {
        public const byte ProductFamilyText = 0x01;
        public const byte ProductLanguage = 0x02;
        public const byte ProductStatusText = 0x06;
        public const byte ProductConfigurationText = 0x08;
        public const byte NvParameterChecksum = 0x0B;
        public const byte SupportOptions = 0x0E;
        public const byte ProductLanguageList = 0x0F;
        public const byte ProductRevision = 0x11;
        public const byte ProductExtendedSupportOptions = 0x1D;
        public const byte NvParameterCRC = 0x23;
        public const byte ADCConfigurationSignature = 0x26;
    }

    /// <summary>
    /// The diagnostic item object class.
    /// </summary>
    public static class DpiClassInstance
    {
        public const byte DiagParameters = 0x21;
    }

    /// <summary>
    /// File and group object classes: the plain names, and the international (Unicode) names.
    /// </summary>
    public static class ObjectClasses
    {
        public const byte FileGroupObjectClassNumber = 0x11;
        public const byte InternationalFileGroupObjectClassNumber = 0x2A;
    }

    /// <summary>
    /// Port numbers of the drive's communication connection.
    /// </summary>
    public static class StdDrvConstants
    {
        public const int COMM_PORT_NONE = 0;
        public const int COMM_PORT_EXTERNAL_4 = 1;
    }
}
