/*
 * Identifies one file group by name, number and count, along with its DpiFileGroupDescriptor;
 * every member is read-only.
 */
using BRIROTO.StdDrive.DPI.FileGroups;


namespace BRIROTO.StdDrive.DSI
{
    public interface IFileGroupInfo
    {

        string Name
        {
            get;
        }

        ushort Number
        {
            get;
        }

        ushort Count
        {
            get;
        }

        DpiFileGroupDescriptor Descriptor
        {
            get;
        }

    } // end interface IFileGroupInfo

} // end namespace BRIROTO.StdDrive.DSI
