namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// DPI object classes a DSI drive is read through.
    /// </summary>
    public static class DpiClass
    {
        public const byte IdentityObject = 0x01;
        // Password and DsiApplicationProgram: class numbers that no other object of the code base uses (the DPI and
        // DSI translators and the CIP to DPI class map use none above 0x30), chosen here.
        public const byte Password = 0x31;
        public const byte DsiApplicationProgram = 0x32;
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
        // ProductStatus is the status text attribute under its other name; the others take the next
        // free attribute numbers, assigned here (the DsiAppProg* ones are read from the DsiApplicationProgram
        // class, ProductPassword and ProductResetVendorSpecific from the Password class).
        public const byte ProductStatus = ProductStatusText;
        public const byte DsiAppProgChecksum = 0x03;
        public const byte DsiAppProgRevision = 0x04;
        public const byte DsiAppProgName = 0x05;
        public const byte DsiAppProgNameText = 0x07;
        public const byte ProductPassword = 0x09;
        public const byte ProductResetVendorSpecific = 0x0A;
    }

    /// <summary>
    /// Attributes read with the electronic data sheet service; MotorData takes the first value, assigned here.
    /// </summary>
    public static class DpiAttribute
    {
        public const byte MotorData = 0x01;
    }

    /// <summary>
    /// The reset written to the Password class; VendorSpecificResetToDefault takes the first value, assigned here.
    /// </summary>
    public enum DpiResetType : byte
    {
        VendorSpecificResetToDefault = 0x01,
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
        // COMM_PORT_ONBOARD and COMM_PORT_EXTERNAL_A: the next free port numbers, assigned here.
        public const int COMM_PORT_ONBOARD = 2;
        public const int COMM_PORT_EXTERNAL_A = 3;
    }
}
