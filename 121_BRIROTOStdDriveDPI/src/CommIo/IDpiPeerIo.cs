/*
 * Defines peer I/O: a supported flag, the to-drive peer address parameters, a timeout and a
 * read-only status, and the to-network time and skip parameters.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using System.Collections.ObjectModel;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// Status can only be read, as a DpiPeerStatus, and comes with the enum parameter behind it.
    /// </summary>
    public interface IDpiPeerIoStatusValue : IReadableValue<DpiPeerStatus>
    {
        IDpiPeerIo Owner { get; }
        IDpiParameterInstanceEnum Parameter { get; }
    }

    public interface IDpiPeerIo
    {
        IDpiCommIoClass Owner { get; }

        bool IsSupported { get; }

        ReadOnlyCollection<IDpiParameterInstance> ToDrivePeerAddress { get; }
        IDpiParameterInstance ToDriveTimeout { get; }
        IDpiPeerIoStatusValue ToDriveStatus { get; }
        IDpiParameterInstance ToNetworkTime { get; }
        IDpiParameterInstance ToNetworkSkip { get; }
    }
}
