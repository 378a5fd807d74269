namespace BRIROTO.StdDrive.DPI
{

    /// <summary>
    /// This enum is used to define the parameter format
    /// </summary>
    public enum DpiParStrFormat
    {
        /// <summary>
        /// Values start at 1; 0 is not a defined format.
        /// </summary>
        Decimal = 1,
        Hexadecimal = 2,
        Binary = 3,
        // Short names callers use.
        Dec = Decimal, Hex = Hexadecimal, Bin = Binary,
    }

}
