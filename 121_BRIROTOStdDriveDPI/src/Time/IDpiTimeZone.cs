/*
 * A time zone as a UInt16 ID and a display name, both read-only.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiTimeZone
    {
        UInt16 ID
        {
            get;
        }

        String DisplayName
        {
            get;
        }
    }
}
