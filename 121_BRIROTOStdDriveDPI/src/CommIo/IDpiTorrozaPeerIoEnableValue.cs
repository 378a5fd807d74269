using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// Peer I/O enable, read and written as DpiTorrozaPeerIoEnable.
    /// </summary>
    public interface IDpiTorrozaPeerIoEnableValue : IReadableValue<DpiTorrozaPeerIoEnable>, IWritableValue<DpiTorrozaPeerIoEnable> 
    {
        IDpiTorrozaPeerIo Owner { get; }
        IDpiParameterInstanceEnum Parameter { get; }
    }
}
