using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.DriveInfo
{
    interface IDsiPortSelect_Internal : IDsiPortSelect
    {
        /// <summary>
        /// Lets the owning module push a raw parameter value read at the given time.
        /// </summary>
        void UpdateValue(int paramValue, DateTime timestamp);
    } // end interface IDsiPortSelect_Internal

} // end namespace BRIROTO.StdDrive.DSI.DriveInfo
