/*
 * Lists driver codes as uint values from 1 to 8, so no member has the value 0.
 */
namespace BRIROTO.StdDrive.DSI.HostInfo
{
    public enum DsiDriverCode : uint
    {
        MasterOnly = 1,
        MasterSlave = 2,
        Drive_4Class = 3,
        Peripheral_520 = 4,
        Peripheral_525 = 5,
        Drive_525 = 6,
        Drive_520 = 7,
        Twelve03_USB = 8
    }
}
