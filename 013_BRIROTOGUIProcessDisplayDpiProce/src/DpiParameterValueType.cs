namespace BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay
{
    /// <summary>
    /// The value type held in the low three bits of a DPI parameter descriptor (the codes of
    /// DpiParameterExtensions.ParameterType: 0 8-bit bool, 1 16-bit bool, 2 byte, 3 Int16,
    /// 5 char, 6 real, 7 invalid).
    /// </summary>
    public enum DpiParameterValueType
    {
        Bool = 0,
        Enumerated = 1,
        Integer8 = 2,
        Integer16 = 3,
        Void = 4,
        Character = 5,
        Real = 6,
        Unknown = 7
    }
}
