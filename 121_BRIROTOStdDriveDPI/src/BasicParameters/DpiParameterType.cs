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
        Uint8 = Byte, Uint16 = Int16, Uint32 = Int32, Word = Int16, DoubleWord = Int32
    }
    
}
