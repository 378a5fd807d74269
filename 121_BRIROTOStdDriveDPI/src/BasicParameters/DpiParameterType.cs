namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
    /// Numeric data type codes. Invalid (0) marks an unknown or unset type.
    /// </summary>
    public enum DpiParameterType
    {
        Invalid = 0,
        Bool_8 = 1,
        Bool_16 = 2,
        Bool_32 = 3,
        Byte = 4,
        Int16 = 5,
        Int32 = 6,
        Char = 7,
        Single = 8,
        // Names the DSI model uses.
        Boolean8 = Bool_8, Boolean16 = Bool_16,
        // Names the bit editors of the DPI list use for the unsigned types.
        Uint8 = Byte, Uint16 = Int16, Uint32 = Int32, Word = Int16, DoubleWord = Int32,
        // Names the drive file connections use: the sized types under their other names, the rest the next free values, assigned here.
        Integer16 = Int16, Integer32 = Int32, Float32 = Single,
        Enumerated = 9, Enumerated32 = 10, String = 11, Real = 12, Scaled32 = 13, Long = 14, ExtendedBitstring = 15, BitString = 16,
        // Names the DPI parameter editor uses: the bit fields (8, 16, 32 bits) and sized types under their other names,
        // the signed byte, boolean and command types, which no type code gives, the next free values, assigned here.
        DpiEnum = Bool_8, DpiBitmask = Bool_16, DpiLongEnum = Bool_32, Hex_8 = Bool_8, Hex_16 = Bool_16, Hex_32 = Bool_32,
        BitField8 = Bool_8, BitField16 = Bool_16, BitField32 = Bool_32, DpiByte = Byte, DpiWord = Int16, DpiDWord = Int32,
        DpiFloat = Single, Unsigned8 = Byte, Unsigned16 = Int16, Unsigned32 = Int32, FloatingPoint = Single, Char8 = Char,
        DpiSByte = 17, DpiBoolean = 18, Command = 19
    }
    
}
