using System;

namespace BRIROTO.StdDrive.DPI
{
//These are defines that are used to check the attributes DLX leugacy structure 
//for the DLX parameter format.
//This can be the raw attributes or the attributes in the extended descriptor.

public class DTLSParameterAttributeDefines
{
    //**
    //** These attribute definitions are used for the mulitstate parameter manager
    //** and to translate the DPl to the internal format.
    //** Because these match the CPS database, be careful when removing or modifing these
    //** defines.
    //**
    public const UInt32 _PARAMETER_ATTRIB_NotSigned     = 0x00000001;
    /// <summary>
    /// One bit per attribute, matched against the hex flag field of a parameter record. Bit
    /// 0x00200000 is unused here.
    /// </summary>
    public const UInt32 _PARAMETER_ATTRIB_Hidden        = 0x00000002;
    public const UInt32 _PARAMETER_ATTRIB_Linkable      = 0x00000004;
    public const UInt32 _PARAMETER_ATTRIB_EEFlag        = 0x00000008;
    public const UInt32 _PARAMETER_ATTRIB_Enumerated    = 0x00000010;
    public const UInt32 _PARAMETER_ATTRIB_Write         = 0x00000020;
    public const UInt32 _PARAMETER_ATTRIB_RunEdit       = 0x00000040;
    public const UInt32 _PARAMETER_ATTRIB_ValueIsParameter = 0x00000080;
    public const UInt32 _PARAMETER_ATTRIB_Reserved1     = 0x00000100;
    public const UInt32 _PARAMETER_ATTRIB_PARAMETERExists    = 0x00000200;
    public const UInt32 _PARAMETER_ATTRIB_UnicodeText   = 0x00000400;
    public const UInt32 _PARAMETER_ATTRIB_FormulaLinks  = 0x00000800;
    public const UInt32 _PARAMETER_ATTRIB_WritableEnum  = 0x00001000;
    public const UInt32 _PARAMETER_ATTRIB_Edit          = 0x00002000;
    public const UInt32 _PARAMETER_ATTRIB_BitEnumerated = 0x00004000;
    public const UInt32 _PARAMETER_ATTRIB_Read          = 0x00008000;
    public const UInt32 _PARAMETER_ATTRIB_KeyParameter  = 0x00010000;
    public const UInt32 _PARAMETER_ATTRIB_Sink          = 0x00020000;
    public const UInt32 _PARAMETER_ATTRIB_Source        = 0x00040000;
    public const UInt32 _PARAMETER_ATTRIB_EnhancedBitEnum = 0x00080000;
    public const UInt32 _PARAMETER_ATTRIB_EnhancedEnum = 0x00100000;
    /// <summary>
    /// This bit is what sets the extended descriptor flag bit in the parameter descriptor.
    /// </summary>
    public const UInt32 _PARAMETER_ATTRIB_ExtendedDescriptor    = 0x00400000;
    public const UInt32 _PARAMETER_ATTRIB_AlwaysUploadDownload  = 0x00800000;
    /// <summary>
    /// No parameter code here tests this bit.
    /// </summary>
    public const UInt32 _PARAMETER_ATTRIB_ValueRefreshed        = 0x01000000;
    public const UInt32 _PARAMETER_ATTRIB_DownloadFlag          = 0x02000000;

}

}
