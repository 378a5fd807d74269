using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// When connected to a PowerFlex 700 setting parameter values requires
    /// a few extra steps when writing parameters to Full-set PowerFlex 700 or PowerFlex750
    /// (firmware version > 5.xx)
    /// </summary>
    public enum ActiveStorageParameters
    {
        /// <summary>
        /// The members that follow take the values 1 and 2 implicitly.
        /// </summary>
        Active = 0,
        Storage,
        ParametersOrLinks,
    }
    /// <summary>
    /// Protocol used on the connection to the drive, either DPI or SCANport.
    /// </summary>
    public enum ConnectionProtocol
    {
        DPIConnection,
        SCANportConnection,
        // DPI is DPIConnection; PCCC takes the next free value, assigned here.
        DPI = DPIConnection,
        PCCC = 2,
    }
    /// <summary>
    /// Options to use when performing a download.
    /// </summary>
    [System.Flags]
    public enum DpiDownloadOptions : uint
    {
        None = 0u,
        /// <summary>
        /// performs a non-spontaneous download.  Which requires DoDownload(IDevice/IHostDevice) to be 
        /// called multiple times in order to finish downloading all data to the device.
        /// </summary>
        Piecemeal = 1u << 0,
        /// <summary>Check the device for errors after the data is loaded.</summary>
        ErrorCheckLoad = 1u << 1,
    }
    /// <summary>
    /// Options to use when performing an upload.
    /// </summary>
    [System.Flags]
    public enum DpiUploadOptions : uint
    {
        None = 0u,
        /// <summary>
        /// performs a non-spontaneous upload.  Which requires DoUpload(...) to be 
        /// called multiple times in order to finish uploading all data from the device.
        /// </summary>
        Piecemeal = 1u << 0,

        /// <summary>
        /// At the end of a Download operation, additional operations occur (Load Parameters to NVS) 
        /// before the download is completed.  In some cases a user may want to upload immediately 
        /// following the download.  The normal behavior of Upload data is to get the data from the 
        /// base cache.  However, since those additional operations by the download had not completed, 
        /// the test device being uploaded was accessed instead of the base cache.  
        /// This option will save the data that was uploaded from the device to the base cache before 
        /// reading it from the base cache. 
        /// </summary>
        PushToBaseCache = 1u << 1,
        /// <summary>
        /// Extends an upload to data outside the configuration set.
        /// </summary>
        IncludeNonConfig = 1u << 2,
        /// <summary>Check the device for errors after the data is read.</summary>
        ErrorCheckLoad = 1u << 3,
    }
    /// <summary>
    /// Options to use when performing a upload.
    /// </summary>
    [System.Flags]
    public enum DpiUploadDataOptions : uint
    {
        None = 0u,
        /// <summary>
        /// Bit flags that can be combined; selecting both options requests all data.
        /// </summary>
        ConfigData = 1u << 0,
        NonConfigData = 1u << 1,
    }

    /// <summary>
    /// A set of flags for common status features.
    /// </summary>
    [System.Flags]
    public enum DpiCommonStatus : ushort
    {
        /// <summary>
        /// Maps bit by bit onto a 16-bit status word, so every bit from 0 through 15 is used.
        /// </summary>
        Ready = 1,              // bit 0
        Active = 2,             // bit 1
        CommandForward = 4,     // bit 2
        RotatingForward = 8,    // bit 3
        Local0 = 0x10,          // bit 4   
        Local1 = 0x20,          // bit 5   
        Local2 = 0x40,          // bit 6   
        Fault = 0x80,           // bit 7   
        Alarm = 0x100,          // bit 8   
        Flash = 0x200,          // bit 9   
        Port1Control = 0x400,   // bit 10  
        Port2Control = 0x800,   // bit 11  
        Port3Control = 0x1000,  // bit 12  
        Port4Control = 0x2000,  // bit 13  
        Port5Control = 0x4000,  // bit 14  
        Port6Control = 0x8000,  // bit 15  
    }

    /// <summary>
    /// These are common data types used by the DPI File Classes.
    /// </summary>
    public enum DtlsDataType
    {
        /// <summary>
        /// Numbers are not contiguous, so values must not be treated as array indexes.
        /// </summary>
        UNKNOWN = -1,
        BOOL_8 = 0,
        BOOL_16 = 1,
        BYTE = 2,
        WORD = 3,
        DWORD = 4,
        TCHAR = 5,
        REAL = 6,
        REVISION = 7,
        BOOL_32 = 15,
        STRING = 23,
        // Names the drive file connections use: the other names of the sized types, and the next free values, assigned here.
        Unknown = UNKNOWN, Dword = DWORD, oneByte = BYTE, twoBytes = WORD, longWord32Bit = DWORD,
        DTYPE_BINARY = 8, DTYPE_UINT1 = 9, DTYPE_TIME = 10, DecimalList = 11, IEEE7542Byte = 12, IEEE7542BytesInverse = 13,
        SignedInf2 = 14, SignedInf4 = 16, TextPackedInt8 = 17, UnSignedInt0 = 18,
    }

    /// <summary>
    /// This enum is used to define the product support option bits used by the device.
    /// </summary>
    [System.Flags]
    public enum DpiProductSupportOptions : ulong
    {
        None = 0,
        /// <summary>
        /// 64-bit mask; bit 27 is unassigned.
        /// </summary>
        ProcessDisplayObj = 1,     // bit 0
        StartupObj = 2,       // bit 1
        MediumVltStartupObj = 4,  // bit 2
        DeviceInBootMode = 8,  // bit 3

        TrendObj = 0x10,         // bit 4  
        GroupObj = 0x20,         // bit 5  
        PasswordObj = 0x40,         // bit 6  
        AlarmObj = 0x80,         // bit 7  
        EnhancedBitEnumObj = 0x100,        // bit 8  
        FlashObj = 0x200,        // bit 9 
        ApplicationSetObj = 0x400,        // bit 10 
        RouterObj_Routing = 0x800,        // bit 11 
        TimeObj = 0x1000,       // bit 12 
        SpeedProfileObj = 0x2000,       // bit 13 
        SelectionObj = 0x4000,       // bit 14 
        HelpTextObj = 0x8000,       // bit 15 
        ManufactureDataAccessObj = 0x10000,     // bit 16 
        ConfigurationObj = 0x20000,     // bit 17 
        DiagnosticObj = 0x40000,     // bit 18 
        EnhancedEnumObj = 0x80000,     // bit 19 
        LimitsObj = 0x100000,    // bit 20 
        LedStatusObj = 0x200000,    // bit 21 
        FunctionKeyObj = 0x400000,    // bit 22 
        ExtendedProductOptions = 0x800000,    // bit 23 
        FamilyCodeListAttribute = 0x1000000,   // bit 24 
        LanguageCode_ReadOnly = 0x2000000,   // bit 25 
        TechSupportLine_1_2 = 0x4000000,   // bit 26 
        FlashObjComponent = 0x8000000,   // bit 27 
        DeviceIsPeripheral = 0x10000000,  // bit 28 
        Parm_Access_PasswordAttr = 0x20000000,  // bit 29 
        Parm_Max_PasswordValue = 0x40000000,  // bit 30 
        CmnLgcSts_2_3_Redifine = 0x80000000,  // bit 31 
        CustomizedDevice = 0x100000000,  // bit 32 
        SmartListFunction = 0x200000000,  // bit 33 
        /// <summary>
        /// Setting error to true makes any use of this member a compile error, not just a warning.
        /// </summary>
        [System.Obsolete("This bit has been marked as Deprecated in the DPI Object Class Specification.  Do not use it.", true)]
        WritableSmartListFunc = 0x400000000,  // bit 34 
        WritableUserSetText = 0x800000000,  // bit 35 
        UserSets = 0x1000000000, // bit 36 
        ParmRequireNvsSave = 0x2000000000, // bit 37 
        ParmNvsRecall = 0x4000000000, // bit 38 
        ParmNvsCommandSelection = 0x8000000000, // bit 39 
        ParmSupportsLinks = 0x10000000000, // bit 40 
        MedVltStart_Conditionals = 0x20000000000, // bit 41 
        MedVltStrt_CondInstance = 0x40000000000, // bit 42 
        FlashObjSupportsStsText = 0x80000000000, // bit 43 
        TimeObjSupportsRTC = 0x100000000000, // bit 44 
        Fault_OnlyInstance1 = 0x200000000000, // bit 45 
        Alarm_OnlyInstance1 = 0x400000000000, // bit 46 
        StatusListFunction = 0x800000000000, // bit 47 
        [System.Obsolete("This bit has been marked as Deprecated in the DPI Object Class Specification.  Do not use it.", true)]
        WritableStatusList = 0x1000000000000, // bit 48 
        LongHelpText = 0x2000000000000, // bit 49 
        WritableLongHelpText = 0x4000000000000, // bit 50 
        Reset = 0x8000000000000, // bit 51 
        FaultData = 0x10000000000000, // bit 52 
        AlarmData = 0x20000000000000, // bit 53 
        CustomerFirmwareUuid = 0x40000000000000, // bit 54 
        ProcessDisplayBarGraph = 0x80000000000000, // bit 55 
        Trend_WriteFileSize = 0x100000000000000, // bit 56 
        DeviceSerialNumber = 0x200000000000000, // bit 57 
        PeriphClassReference = 0x400000000000000, // bit 58 
        UserSet_NoActiveNeeded = 0x800000000000000, // bit 59 
        ParameterAliases = 0x1000000000000000, // bit 60 
        UserSet_PeripheralInst = 0x2000000000000000, // bit 61 
        ParmProcessError = 0x4000000000000000, // bit 62 
        PeriphSelParmList = 0x8000000000000000, // bit 63 
        // Other names callers use for the time object bits.
        TimeBasedAttributesSupported = TimeObj,
        UnitConversionObject = TimeObjSupportsRTC,
        // Other names callers use: a drive with its own startup (product) wizard; a device in boot mode.
        SupportsProductWizard_030 = StartupObj,
        NotApplicableToConnection = DeviceInBootMode,
        FlashProgrammer = DeviceInBootMode,
        BootMode = DeviceInBootMode,
        // A device in boot mode has no DPI objects to compare.
        NotDpiSupport = DeviceInBootMode,
        // Names the DPI main page reads that no bit of the full 64-bit mask carries: 0, never set.
        ProductSupport_Available = None,
        Module_IsPortLess = None,
        SupportsIEEE754 = None,
        // Names the DPI properties read: the boot mode bit, and the NVS command selection bit.
        SafeBootSupported = DeviceInBootMode,
        NvsSupported = ParmNvsCommandSelection,
        // DSI and drive-file names, assigned here (no bit is free: bit 27, the one the mask left unassigned, is
        // FlashObjComponent): the twins of DsiSupportBits are None (never set), three are DPI bits under other names,
        // the database-only names take the DSI bit their translator sets, and the two with neither are None.
        HwPasswordProtect = None, HwStatusLed = None, SwSwingDoor = None, SetSettableUnitMK3 = None,
        SimulatedInput = None, ExtendedSupportOptions = ExtendedProductOptions,
        SupportsLcdControl = 0x100, SupportsMotorMaterial = 0x2, SupportsLanguageSelect = 0x1, SupportsRegOption = 0x8,
        PDOverride = 0x80,
        DiagnosticItems = DiagnosticObj, ProcessDisplaySupported = ProcessDisplayObj, UseFileSupport = None,
        UnswappedSerialization = None, SwappedSerialization = None, ConnectionAvailable = None,
        ConnectionPerson = None, ModuleProfileSupported = None, WirelessConfigNotForPort = None,
    }
    /// <summary>
    /// This enum is used to define the extended product support option bits used by the device.
    /// </summary>
    [System.Flags]
    public enum DpiProductExtendedSupportOptions :ulong
    {
        None = 0,
        /// <summary>
        /// Bits 13 and 31 and most high bits are unassigned; a device value may still contain them.
        /// </summary>
        SecurityAware = 1,      // bit 0  
        FactoryTalk =  2,       // bit 1  
        IO_ReferenceObj =  4,   // bit 2  
        ParmRamValueInstance =  8, // bit 3  
        InternationalStrings = 16, // bit 4  
        VirtualAccess_Router = 32, // bit 5  
        RealObjects=         64,   // bit 6  
        VirtualObjects=      128,  // bit 7  
        DeviceLogix=         256,  // bit 8  
        RatingTableObj=      512,  // bit 9  
        RatingTable = RatingTableObj,
        ObjectKeyInfo =     1024,  // bit 10  
        SafetyObj =         2048,  // bit 11  
        CipSafety =         4096, // bit 12              
        DoesRevisionMatter = 0x2000, // bit 13
        UnhiddenParameterList = 0x4000,//bit 14 
        PortVerificationObj = 0x8000, // bit 15
        AdcParameters = 0x10000, // bit 16
        AdvancedStartupObj = 0x20000, // bit 17
        CompatibleDriversList = 0x40000, // bit 18
        AdvancedTrendingObj = 0x80000, // bit 19
        NvsCrc = 0x100000, // bit 20
        DatalinkListAttr = 0x200000, // bit 21
        AdcConfigSignature = 0x400000, // bit 22
        DpiAssemblyObj = 0x800000, // bit 23
        AccessibleParmList = 0x1000000, // bit 24
        NvsCommandValue_4 = 0x2000000, // bit 25
        NvsCommandValue_5 = 0x4000000, // bit 26
        LargeFlashTransfer = 0x8000000, // bit 27
        IsLargeFlashTarget = 0x10000000, // bit 28
        TimeSynchronization = 0x20000000, // bit 29
        UnicastIO = 0x40000000, // bit 30
        IsHsDsiDevice = 0x100000000, // bit 32
        AdvancedStartupMini = 0x0002000000000000, // bit 49
        SupportsADC = 0x0040000000000000, // bit 54
        // DSI and drive-file names, assigned here: DeviceLogixSupport is DeviceLogix, SetSettableCSU is None (never
        // set), the others take free bits (the twins of DsiExtendedSupportBits bits 44-47, no name uses them).
        SetSettableCSU = None, AlarmFlag = 0x100000000000, NormalCloseDevice = 0x200000000000,
        LockInputPairsWithEntrySet = 0x400000000000, DoorTimerVariable = 0x800000000000,
        DeviceLogixSupport = DeviceLogix, AdditionalFileInfoInDA = 0x80000000, CategoryOutputOverridesReal = 0x200000000,
        DataLoggingSupported = 0x400000000, DisableOptionChangeSupported = 0x800000000, MemoryForVirtualParams = 0x1000000000,
        StudioRatingTableSupport = 0x2000000000, VirtualParamsSupported = 0x4000000000,
        // Names the DPI properties read: DpiRatingSupported is RatingTableObj, the others the next free bits, assigned here.
        DpiRatingSupported = RatingTableObj, GUI_SUPPORTS_FORCE_PORT_TEST_FOR_PRIMARY_CONFIG_TEST = 0x8000000000,
        IPConfigSupport = 0x10000000000, ControlNetConfigSupport = 0x20000000000, CanCompleteSceneReset = 0x40000000000,
        CanSceneReset = 0x80000000000,
    }
    /// <summary>
    /// This enum is used to define the differences found between ports.
    /// </summary>
    [System.Flags]
    public enum DpiPortDifference : uint
    {
        /// <summary>
        /// Revision-type differences take the low bits and structural differences take bits 27..31,
        /// so each range can be masked separately.
        /// </summary>
        None = 0u,
        Revision = 1u << 0,
        Rating = 1u << 1,
        Series = 1u << 2,
        HostRevision = 1u << 3,
        BootMode = 1u << 27,
        HostType = 1u << 28,
        Missing = 1u << 29,
        Type = 1u << 30,
        UnknownDpi = 1u << 31,
        /// <summary>Module ids of the virtual halves differ, so an extra displacement may be needed (compatible).</summary>
        VirtualModuleIdsDontMatch = 1u << 4,
        /// <summary>No boot mode program for the node; no entry for the port; blocked by the online connection.</summary>
        BootModeProgramMissing = 1u << 24,
        PortNotSupported = 1u << 25,
        Comm = 1u << 26,
        /// <summary>Other names callers use.</summary>
        ProjectPortWithoutDevice = Missing, OnlineBootMode = BootMode, HardwareTypeMismatch = Type, DeviceTypeMismatch = UnknownDpi,
        HostTypeMismatch = HostType, FamilyTextMismatch = Rating, VersionMismatch = Revision, HostVersionMismatch = HostRevision,
    }
    
}
