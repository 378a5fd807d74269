using System;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
    /// Bit field as read from the device. Several fields span more than one bit and must be masked
    /// and shifted, not tested as single flags.
    /// </summary>
    [Flags]
    public enum DpiParameterDescriptor : uint
    {
        None = 0,
        /// <summary>
        /// Bits 0-2 hold the base data type, 0 to 7. Bits 16-18 extend it.
        /// </summary>
        DataTypeBit1            = 0x0001,   // Written first, Each bit within any (valid) pair
        DataTypeBit2            = 0x0002,
        DataTypeBit3            = 0x0004,
        SignType                = 0x0008,   // 1 = signed  0 = unsigned data-type

        Hidden                  = 0x0010,   // 1 = do not show on HIM
        NotALinkSink            = 0x0020,   // 1 = parameter cannot accept datalink input
        NotRecallable           = 0x0040,   // 1 = not a saved parameter, diagnostic only parameter.
        Enum                    = 0x0080,   // 1 = Param uses enums, 0 = Param doesn't use enums

        Writable                = 0x0100,   // 1 = Parameter can be changed by user
        NotWritableWhenEnabled  = 0x0200,   // 1 = Not writable while enabled
        Instance                = 0x0400,   // 1 = Param is a dynamic control/status instance (don't use upper bits)
        UsesBitEnumMask         = 0x0800,   // 1 = Enum text also has bit weights for bitmask

        /// <summary>
        /// Bits 12-15 hold the decimal places, 0 to 15: (d &gt;&gt; 12) &amp; 0xF. For example
        /// 0x2000 gives 2.
        /// </summary>
        DecimalPlaceBit0        = 0x1000,   // Decimal position indicator(14)
        DecimalPlaceBit1        = 0x2000,
        DecimalPlaceBit2        = 0x4000,
        DecimalPlaceBit3        = 0x8000,

        /// <summary>
        /// The extended type bits 16-18 continue the type field.
        /// </summary>
        ExtendedDataTypeBit4    = 0x010000, // Extended data type (12)
        ExtendedDataTypeBit5    = 0x020000,
        ExtendedDataTypeBit6    = 0x040000,// Byte[3:1] in DPI.
        ParameterExists         = 0x080000, // If true, the parameter exists.
        RealModifierAETypeActive = 0x100000, // Real modifiers apply to the value
        FormulaLink             = 0x200000, // WORD[3:2]
        /// <summary>
        /// Access level spans bits 22-24, a value from 0 to 7.
        /// </summary>
        AccessLevelBit1         = 0x400000,

        AccessLevelBit2         = 0x800000, // Access level indicates minimum access level required to read or write this parameter
        AccessLevelBit3         = 0x1000000, // If it doesn't exist, it's standard access level.

        WritableEnums           = 0x2000000,// Enums have WritableEnum descriptors, which has a mask of which items are writable

        NotALinkSource          = 0x4000000,// Allowed to be an enum writable bit value
        EnhancedBitEnum         = 0x8000000,// RSNetWorx uses WritableBitEnums field for R/W bits (read only, read/write)
        EnhancedEnum       = 0x10000000,// Only valid if this param does have enums.

        UsesDpiLimitsObject     = 0x20000000,// Uses DPI Limits object if true.
        ExtendedDescriptor      = 0x40000000,// WORD[3:1] is valid if set
        AlwaysUploadAndDownload = 0x80000000,// For the 753, this is only used for upload/download  

        // Other names callers use for the data-type bits (the type code is bits 0-2 and 16-17).
        DataTypeBit0 = DataTypeBit1,
        DataTypeBit4 = ExtendedDataTypeBit4,
        DataTypeBit5 = ExtendedDataTypeBit5,
        // Names the DSI model uses for the same bits.
        BitEnumerated = Enum, ValueEnumerated = Enum, SignedInt16 = SignType, AttributeIsSigned = SignType,
        MinimumDefined = Writable, MaximumDefined = NotWritableWhenEnabled, DefaultDefined = Hidden,
        Read = NotRecallable, AttributeIsReadOnly = NotRecallable,
        // The type code 3 (Int16) of a DSI reference or feedback, which carries no type bits.
        NvParamIsMELVIZA = DataTypeBit1 | DataTypeBit2,
        // The DPI link editor's name: no link may take its value from this parameter.
        NotMemorySynchronized = NotALinkSource,
        // Names the drive file connections read; every bit of the word is taken, so they are None (never set), assigned here.
        EventParameter = None, ComplementaryRanges = None, DualAscendingRanges = None, WriteValue = None,
        ConvenienceConfiguration = None, SignExtendString = None, SizeLimited = None, ZeroAllowed = None, PasswordLevel = None,
        FileGroupElement = None, ReadOnlyI = None, BinaryStatus = None, VariableClass = None, NumberOfElements = None,
        NumberOfValues = None, HEXDisplay = None, ValueOfBitStringNotMax = None,
        // Names the DPI parameter editor reads for the bits above; the ones no bit carries are None (never set).
        NotSource = NotALinkSource, NotSink = NotALinkSink, NotNVSRecallable = NotRecallable, EnumText = Enum,
        Extended = ExtendedDescriptor, UnSigned = SignType, VolatileParameter = Writable,
        NotWritableRunMode = NotWritableWhenEnabled, CanOnlyChangeWhenStop = NotWritableWhenEnabled,
        OfflineEdit = None, NotFormulaSource = None, ReadOnly = None, IsConfigurationParameter = None,
    }
}
