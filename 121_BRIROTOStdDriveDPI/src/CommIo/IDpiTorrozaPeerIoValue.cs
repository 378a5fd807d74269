using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;


namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// Reads as PeerTorrozaIoValueInfo but is written as DpiTorrozaIoPeerConfig, so a write takes a
    /// different type than a read returns.
    /// </summary>
    public interface IDpiTorrozaPeerIoValue : IReadableValue<PeerTorrozaIoValueInfo>, IWritableValue<DpiTorrozaIoPeerConfig>
    {
        IDpiTorrozaPeerIo Owner { get; }
        IDpiParameterInstanceEnum Parameter { get; }
        List<PeerTorrozaIoValueInfo> GetLegalValues();
    }
}
