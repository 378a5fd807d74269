/*
 * A DriveCount read and written as a whole and backed by one parameter; GetFullValue wraps a given
 * count as KindredData.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    public interface IDsiCommDriveCount : IReadableValue<DriveCount>, IWritableValue<DriveCount>
    {
        IDsiModuleData Owner
        {
            get;
        }

        IDsiParameterItem Parameter
        {
            get;
        }

        KindredData<DriveCount> GetFullValue(DriveCount value);
    } 
} 
