/*
 * A node address held in one byte, so 0 to 255, read and written through a parameter of an
 * IDsiCommModbus owner.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    public interface IDsiCommNodeAddr : IReadableValue<byte>, IWritableValue<byte>
    {
        IDsiCommModbus Owner
        {
            get;
        }
        IDsiParameterItem Parameter
        {
            get;
        }

        KindredData<byte> GetFullValue(byte value);

    }
}
