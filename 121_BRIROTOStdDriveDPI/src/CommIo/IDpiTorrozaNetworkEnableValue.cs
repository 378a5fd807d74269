using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// One enable flag set, read and written as the same DpiTorrozaIoEnable type.
    /// </summary>
    public interface IDpiTorrozaNetworkEnableValue : IReadableValue<DpiTorrozaIoEnable>, IWritableValue<DpiTorrozaIoEnable>
    {
        IDpiCommIoTorrozaClass Owner { get; }
        IDpiParameterInstanceEnum Parameter { get; }
    }
}
