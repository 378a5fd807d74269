/*
 * An Si peer I/O enable, read and written as DpiSiPeerIoEnable and backed by an enum parameter.
 */
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiSiPeerIoEnableValue : IReadableValue<DpiSiPeerIoEnable>, IWritableValue<DpiSiPeerIoEnable>
    {
        IDpiSiPeerIo Owner { get; }
        IDpiParameterInstanceEnum Parameter { get; }
    }
}
