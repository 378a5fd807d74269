/*
 * Active time-zone list index, which can only be read and watched, with no write or config
 * contract; it is owned by an IDpiTime.
 */
using System;
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiActiveTimeZoneListIndex
      :
        IReadableValue<UInt16>,
        IChangingValue<UInt16>,
        IReadableValue,
        IChangingValue,
        IUpdateValue
    {
        IDpiTime Owner { get; }
    }
}
