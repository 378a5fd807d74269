/*
 * Specializes peer I/O for Si with enable values for each direction, datalink config and actual
 * parameters, and logic and reference source config.
 */
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiSiPeerIo : IDpiPeerIo
    {
        /// <summary>
        /// Hides the base Owner with a narrower type, so an implementer supplies both and the
        /// caller's static type picks which one it gets.
        /// </summary>
        IDpiCommIoSiClass Owner { get; }

        IDpiSiPeerIoEnableValue ToDriveEnable { get; }
        IDpiSiPeerIoEnableValue ToNetworkEnable { get; }

        IDpiParameterInstance ToDriveDatalinkConfig { get; }
        IDpiParameterInstance ToDriveDatalinkActual { get; }

        IDpiParameterInstance ToNetworkDatalinkConfig { get; }
        IDpiParameterInstance ToNetworkDatalinkActual { get; }

        IDpiParameterInstance LogicSourceConfig { get; }
        IDpiParameterInstance ReferenceSourceConfig { get; }
    }
}
