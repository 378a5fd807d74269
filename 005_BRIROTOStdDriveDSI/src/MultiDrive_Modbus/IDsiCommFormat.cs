/*
 * A bool setting of an IDsiDriveModbus owner, backed by one parameter, with GetFullValue wrapping
 * a bool as KindredData.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    public interface IDsiCommFormat : IReadableValue<bool>, IWritableValue<bool>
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
