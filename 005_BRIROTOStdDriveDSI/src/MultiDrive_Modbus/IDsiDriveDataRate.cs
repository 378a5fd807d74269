/*
 * The data rate is held as a bool, so only two choices exist; it belongs to an IDsiDriveModbus
 * owner.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    public interface IDsiDriveDataRate : IReadableValue<bool>, IWritableValue<bool>
    {
        IDsiDriveModbus Owner
        {
            get;
        }

        IDsiParameterItem Parameter
        {
            get;
        }

        KindredData<bool> GetFullValue(bool value);

    } 

} 
