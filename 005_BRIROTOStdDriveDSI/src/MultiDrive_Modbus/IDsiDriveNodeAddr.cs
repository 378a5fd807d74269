/*
 * A drive node address held in a byte, 0 to 255. Its owner is an IDsiDriveModbus, unlike
 * IDsiCommNodeAddr, whose owner is an IDsiCommModbus.
 */
using BRIROTO.BasicObjects;


namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    public interface IDsiDriveNodeAddr : IReadableValue<byte>, IWritableValue<byte>
    {

        IDsiDriveModbus Owner
        {
            get;
        }

        IDsiParameterItem Parameter
        {
            get;
        }

        KindredData<byte> GetFullValue(byte value);

    } // end interface IDsiDriveNodeAddr

} // end namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
