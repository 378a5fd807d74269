using System;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
    /// Second descriptor word holding extra attributes.
    /// </summary>
    [Flags]
    public enum DpiParameterExtendedDescriptor : uint
    {
        None = 0,
        /// <summary>
        /// Bit 0 selects indirect mode. Bits 1-15 then mark the indirect kind.
        /// </summary>
        IndirectMode = 0x00000001,      // Bit0 indicates whether this parameter is an indirect address
        Indirect00_AnalogInput = 0x00000002,      // Bit1, NOT USED
        Indirect01_DigitalInput = 0x00000004,      // Bit2, NOT USED
        Indirect02_Feedback = 0x00000008,      // Bit3, NOT USED
        Indirect03_AnalogOutput = 0x00000010,      // Bit4, NOT USED
        Indirect04_DigitalOutput = 0x00000020,      // Bit5, NOT USED
        Indirect05 = 0x00000040,
        Indirect06 = 0x00000080,
        Indirect07 = 0x00000100,
        Indirect08 = 0x00000200,
        Indirect09 = 0x00000400,
        Indirect10 = 0x00000800,
        Indirect11 = 0x00001000,
        Indirect12 = 0x00002000,
        Indirect13 = 0x00004000,
        Indirect14_ParamSpecific = 0x00008000,      //Bit15.
        /// <summary>
        /// Bits 16-19 hold the maximum decimals for floating-point values, 0 to 15: (e &gt;&gt; 16)
        /// &amp; 0xF. For example 0x00030000 gives 3.
        /// </summary>
        FpMaxDecimalsBit0 = 0x00010000,      //WORD[2], Defines max decimals for FP parameters.
        FpMaxDecimalsBit1 = 0x00020000,
        FpMaxDecimalsBit2 = 0x00040000,
        FpMaxDecimalsBit3 = 0x00080000,
        ExtendedParameterRef = 0x00100000,      //WORD[3:1] is valid if this bit set.
        UsesRatingTableObject = 0x00200000,      // Limits obtained from Rating Table object.
        WritableReferencedParam = 0x00400000,      // Only applicable to mask only enums.
        DisallowZero = 0x00800000,      // WORD[2]
        /// <summary>
        /// Bits 24-30 are single flags. Bit 31 has no name.
        /// </summary>
        DatalinkOut = 0x01000000,      // LINK[1:0] is valid if then set
        DatalinkIn = 0x02000000,      // LINK[1:0] is valid if then set
        NotWritableWhileIOActive = 0x04000000,      // LINK[1:0] is valid if then set
        CommandParameter = 0x08000000,      // LINK[1:0] is valid if then set
        CurrentValueIsDefault = 0x10000000,      // LINK[1:0] is valid if then set
        UseZeroText = 0x20000000,      // LINK[1:0] is valid if then set
        NotDatalinkIn = 0x40000000,      // LINK[1:0] is valid if then set
        // Name the DSI model uses for the same bit.
        SimpleNonVolatile = NotDatalinkIn,
        DisablePlusZeroWithEqualValue = 0x80000000,      // The indirect editor offers no disabled entry.
        // Name the drive file connections read, assigned here: bit 31, the one bit its caller's int mask leaves out.
        CanBeUsedForAlarming = 0x80000000,
        // Names the DPI parameter editor reads for the bits above.
        IsParameterIndirected = IndirectMode, NotWritableIOActive = NotWritableWhileIOActive,
        NotUsesRatingTableObject = UsesRatingTableObject, NotDatalinkOut = DatalinkOut,
        DigitalIndirectSelector = Indirect01_DigitalInput, NotParameterReferences = ExtendedParameterRef,
        WritableReferencedParameter = WritableReferencedParam, NotMaskParameter = DisablePlusZeroWithEqualValue,
        IndirectCannotBeDisabled = DisablePlusZeroWithEqualValue,
    }

}
