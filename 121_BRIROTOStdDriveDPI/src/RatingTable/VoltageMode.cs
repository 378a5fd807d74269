/*
 * Selects between a low-voltage mode and a high-voltage mode, stored in one byte.
 */
namespace BRIROTO.StdDrive.DPI.RatingTable
{
    public enum VoltageMode : byte
    {
        LowVoltage  = 0,
        HighVoltage = 1,
    }
}
