/*
 * A connection that also exposes its parsed config data.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Config
{
    public interface IDpiConfigConnection : IConnection
    {
        DpiConfigParsedData Data { get; }
    }
}
