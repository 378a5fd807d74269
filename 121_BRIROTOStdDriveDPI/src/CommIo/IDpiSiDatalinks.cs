/*
 * Groups the Si datalink settings under their comm I/O class: the speed reference, a sorted
 * port-to-reference map, and a datalink list and an I/O size value for each of the to-drive and
 * to-network directions.
 */
using ElnoVan;
using System.Collections.ObjectModel;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiSiDatalinks
    {
        IDpiCommIoSiClass Owner { get; }

        IDpiParameterInstance SpeedReference { get; }
        ReadOnlySortedList<byte, int> PortToReference { get; }

        ReadOnlyCollection<IDpiParameterInstanceExtParRef> ToDriveDatalinks { get; }
        ReadOnlyCollection<IDpiParameterInstanceExtParRef> ToNetworkDatalinks { get; }

        IDpiSiControllerIoSizeValue ToDriveSize { get; }
        IDpiSiControllerIoSizeValue ToNetworkSize { get; }
    }
}
