/*
 * Switches BootP off (0) or on (1) as a typed value.
 */
namespace BRIROTO.StdDrive.DPI.Router
{
    public enum BootPSelection
    {
        Disabled = 0x00,
        Enabled  = 0x01,
    }
}
