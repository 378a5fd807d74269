/*
 * Unknown is 0, so Drive_0 is 1 and Drive_0_4 is 5.
 */
namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    public enum DriveCount
    {
        Unknown = 0,
        Drive_0,
        Drive_0_1,
        Drive_0_2,
        Drive_0_3,
        Drive_0_4
    } 
} 
