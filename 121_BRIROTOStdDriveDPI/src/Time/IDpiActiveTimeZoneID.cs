/*
 * Active time-zone ID as a UInt16 that can be read, written and watched for change, owned by an
 * IDpiTime.
 */
using System;
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiActiveTimeZoneID
      :
       IReadableValue<UInt16>,
       IChangingValue<UInt16>,
       IWritableValue<UInt16>,
       IConfigValue,
       IChangingValue,
       IUpdateValue
    {
        IDpiTime Owner { get; }
    }
}
