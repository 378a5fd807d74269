/*
 * Extends the comm I/O class with Si datalinks, peer I/O and the actual datalink parameters for
 * each direction.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiCommIoSiClass : IDpiCommIoClass
    {
        IDpiSiDatalinks Datalinks { get; }
        IDpiSiPeerIo PeerIo { get; }

        Parameters.IDpiParameterInstance DlToDriveActual { get; }
        Parameters.IDpiParameterInstance DlToNetworkActual { get; }
    }
}
