/*
 * Timer value as DpiTimerValueData that can be read, written and watched for change, owned by one
 * IDpiTimer.
 */
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiTimerValue
      :
       IReadableValue<DpiTimerValueData>, 
       IChangingValue<DpiTimerValueData>, 
       IWritableValue<DpiTimerValueData>,
       IConfigValue,
       IChangingValue,
       IUpdateValue
    {
        IDpiTimer Owner { get; }
    }
}
