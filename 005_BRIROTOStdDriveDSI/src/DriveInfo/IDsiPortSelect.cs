/*
 * A port selection read and written as a bool, backed by an enum parameter and tied to its
 * IDsiDriveInfo owner.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.DriveInfo
{
    public interface IDsiPortSelect : IReadableValue<bool>, IWritableValue<bool>
    {

        IDsiDriveInfo Owner
        {
            get;
        }

        IDsiParameterEnumItem Parameter
        {
            get;
        }

    } // end interface IDsiPortSelect

} // end namespace BRIROTO.StdDrive.DSI.DriveInfo
