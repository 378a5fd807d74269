using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
  /// <summary>
  /// Diagnostic Descriptor bits.
  /// </summary>
  [FlagsAttribute]
  public enum DpiDiagnosticDescriptor : uint
  {
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed = 0x00000010,
    /// <summary>Other name callers use for NotUsed.</summary>
    NotAvailable = NotUsed,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed1 = 0x00000020,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed2 = 0x00000040,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed3 = 0x00000400,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed4 = 0x00000800,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed5 = 0x00080000,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed6 = 0x00200000,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed7 = 0x00400000,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed8 = 0x00800000,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed9 = 0x01000000,
    /// <summary>
    /// Item is a writable enumeration flag..
    /// </summary>
    WritableEnums = 0x02000000,
    /// <summary>
    /// Item may be linked FROM another location (i.e.: can't link to an output parameter like actual speed or command speed).
    /// </summary>
    NotALinkSource = 0x04000000,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed11 = 0x08000000,
    /// <summary>
    /// Descriptor is not writeable when parameter is enabled flag.
    /// </summary>
    NotWritableWhenEnabled = 0x00000200,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed12 = 0x10000000,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed13 = 0x20000000,
    /// <summary>
    /// Descriptor is not used flag.
    /// </summary>
    NotUsed14 = 0x80000000,
    /// <summary>
    /// Descriptor extended descriptor word.
    /// </summary>
    ExtendedDescriptor = 0x40000000,
    /// <summary>
    /// Descriptor data type bit 1 - indicates that the parameter is of type "zero terminated string".
    /// </summary>
    DataTypeBit1 = 0x00000001,
    /// <summary>
    /// Descriptor data type bit 2 - indicates that the parameter is of type Float or Real.
    /// </summary>
    DataTypeBit2 = 0x00000002,
    /// <summary>
    /// Descriptor data type bit 3 - indicates that the signed/unsigned bit (bit3) has to be ignored and
    /// bit1 & bit2 are sufficient to identify the data type.
    /// VENDOR SPECIFIC IMPLEMENTATION:  Used for the high res angle type in Powerflex 20-COMM-E to denote that it contains
    /// an industry standard or vendor specific rotational angle specification.
    /// </summary>
    DataTypeBit3 = 0x00000004,
    /// <summary>
    /// Descriptor sign type - indicates the sign type if applicable.
    /// </summary>
    SignType = 0x00000008,
    /// <summary>
    /// Descriptor enumeration flag - indicates that the parameter contains enumerated data type information.
    /// </summary>
    Enum = 0x00000080,
    /// <summary>
    /// Descriptor writeable flag - indicates if this parameter is allowed to be written to.
    /// </summary>
    Writable = 0x00000100,
    /// <summary>
    /// Descriptor decimal place bit 0.
    /// </summary>
    DecimalPlaceBit0 = 0x00001000,
    /// <summary>
    /// Descriptor decimal place bit 1.
    /// </summary>
    DecimalPlaceBit1 = 0x00002000,
    /// <summary>
    /// Descriptor decimal place bit 2.
    /// </summary>
    DecimalPlaceBit2 = 0x00004000,
    /// <summary>
    /// Descriptor decimal place bit 3.
    /// </summary>
    DecimalPlaceBit3 = 0x00008000,
    /// <summary>
    /// Descriptor extended data type descriptor defining standard copy-cat style pad instructions and
    /// float type packing, such as the ModbusPad and the ModbusFloat.   Other fields are set/cleared
    /// upon instantiation of a copy-cat, and these fields may or may not be present as indices
    /// and/or attributes.
    /// </summary>
    ExtendedDataTypeBit4 = 0x00010000,
    /// <summary>
    /// Descriptor extended data type descriptor defining standard copy-cat style pad instructions and
    /// float type packing, such as the ModbusPad and the ModbusFloat.   Other fields are set/cleared
    /// upon instantiation of a copy-cat, and these fields may or may not be present as indices
    /// and/or attributes.
    /// </summary>
    ExtendedDataTypeBit5 = 0x00020000,
    /// <summary>
    /// Descriptor extended data type descriptor defining standard copy-cat style pad instructions and
    /// float type packing, such as the ModbusPad and the ModbusFloat.   Other fields are set/cleared
    /// upon instantiation of a copy-cat, and these fields may or may not be present as indices
    /// and/or attributes.
    /// </summary>
    ExtendedDataTypeBit6 = 0x00040000,
  }

  /// <summary>
  /// The Extended Diagnostic Descriptors.
  /// </summary>
  [FlagsAttribute]
  public enum DpiDiagnosticExtendedDescriptor : uint
  {
    None = 0,
    /// <summary>
    /// Bit signifying the maximum digits of precision supported by this physical point.
    /// </summary>
    FpMaxDecimalsBit0 = 0x00010000,
    /// <summary>
    /// Bit signifying the maximum digits of precision supported by this physical point.
    /// </summary>
    FpMaxDecimalsBit1 = 0x00020000,
    /// <summary>
    /// Bit signifying the maximum digits of precision supported by this physical point.
    /// </summary>
    FpMaxDecimalsBit2 = 0x00040000,
    /// <summary>
    /// Bit signifying the maximum digits of precision supported by this physical point.
    /// </summary>
    FpMaxDecimalsBit3 = 0x00080000,
  }

  /// <summary>
  /// A simple struct that gives name/text for a specific language's parameter/diagnostic point.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
  public struct InternationalDiagnosticText
  {
    /// <summary>
    /// This is a short description for a parameter item for a specific language.
    /// </summary>
    public string Name;
    /// <summary>
    /// This is the unit (if any) for a parameter item for a specific language.
    /// </summary>
    public string Units;
  }
}
