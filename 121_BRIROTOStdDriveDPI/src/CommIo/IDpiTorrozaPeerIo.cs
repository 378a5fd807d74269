/*
 * Specializes peer I/O for Torroza with a reference adjust parameter, an enable and A and B values
 * for each direction, and a to-drive command mask bit parameter.
 */
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiTorrozaPeerIo : IDpiPeerIo   
    {
        /// <summary>
        /// Hides the base Owner with the Torroza class type, so an implementer supplies both.
        /// </summary>
        IDpiCommIoTorrozaClass Owner { get; }

        IDpiParameterInstance ToDriveReferenceAdjust { get; }
        IDpiTorrozaPeerIoEnableValue ToDriveEnable { get; }
        IDpiTorrozaPeerIoValue ToDriveA { get; }
        IDpiTorrozaPeerIoValue ToDriveB { get; }
        IDpiParameterInstanceBit ToDriveCommandMask { get; }

        IDpiTorrozaPeerIoEnableValue ToNetworkEnable { get; }
        IDpiTorrozaPeerIoValue ToNetworkA { get; }
        IDpiTorrozaPeerIoValue ToNetworkB { get; }
    }
}
