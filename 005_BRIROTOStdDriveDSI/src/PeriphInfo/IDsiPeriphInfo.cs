/*
 * Reports a peripheral's DsiDriverCode, whose named values run from 1 to 8, and its category as a
 * string.
 */
using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.HostInfo;

namespace BRIROTO.StdDrive.DSI.PeriphInfo
{

    [Guid("3C32DE19-F617-4264-8364-7D1D6E0C9846")]
    public interface IDsiPeriphInfo : IDsiModuleData
    {

        DsiDriverCode DriverCode
        {
            get;
        }

        string Category
        {
            get;
        }

    } // end interface IDsiPeriphInfo

} // end namespace BRIROTO.StdDrive.DSI.PeriphInfo
