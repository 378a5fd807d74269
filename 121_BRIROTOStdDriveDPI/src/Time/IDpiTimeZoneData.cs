/*
 * Time-zone data that can be read and watched but not written through this interface; Owner is an
 * IDpiTime.
 */
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiTimeZoneData
        :
          IReadableValue<DpiTimeZoneData>,
          IChangingValue<DpiTimeZoneData>,
          IChangingValue, IUpdateValue
    {
        IDpiTime Owner { get; }
    }
}
