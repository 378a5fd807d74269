/*
 * Readable value tied to the parameter item that owns it.
 */
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    public interface IDpiOnlineReadFull : IReadableValue
    {
         IDpiBasicParameterItem Owner { get; }
    }
}
