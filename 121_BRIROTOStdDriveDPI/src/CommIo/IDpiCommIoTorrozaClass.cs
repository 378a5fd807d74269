using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// Repeats the four enable values of IDpiTorrozaCommIoEnable here and adds peer I/O.
    /// </summary>
    public interface IDpiCommIoTorrozaClass : IDpiCommIoClass
    {
        IDpiTorrozaNetworkEnableValue IoConfig { get; }
        IDpiTorrozaNetworkEnableValue IoActual { get; }
        IDpiTorrozaNetworkEnableValue ToDriveMs { get; }
        IDpiTorrozaNetworkEnableValue ToNetworkMs { get; }

        IDpiParameterInstance ToDriveReferenceAdjust { get; }

        IDpiTorrozaPeerIo PeerIo { get; }
    }
}
