/*
 * Master kinds numbered 0 to 2, with ClassicDsi as the default value 0.
 */
namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    public enum MultiDriveMaster
    {
        ClassicDsi = 0,
        HsDsiCard = 1,
        EmbeddedEthernet = 2
    }
}
