/*
 * Write-only channel for time service commands; nothing here reads a value back.
 */
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiTimeCommandWrite
      :
       IWritableValue<DpiTimeService>, IUpdateValue
    {
        IDpiTime Owner { get; }
    }
}
