using System;


namespace BRIROTO.StdDrive.DSI
{



    /// <summary>
    /// Implemented by data that can reset itself to defaults while offline.
    /// </summary>
    public interface IOfflineDefaultable
    {

        /// <summary>
        /// The timestamp is in UTC and marks the values set by the reset.
        /// </summary>
        bool OfflineReset(DateTime utcTimeStamp);

    } // end interface IOfflineDefaultable


} // end namespace BRIROTO.StdDrive.DSI
