/*
 * Describes the host side of comm I/O: the speed reference parameter, a sorted port-to-reference
 * map, Torroza datalink support and sizes, the drive logic and status bit parameters, read-only
 * lists of Torroza datalink values for each direction, and the host type.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using System.Collections.ObjectModel;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    [System.Runtime.InteropServices.Guid("804D0F68-D57D-4E45-B95B-F0571B6D79F2")]
    public interface IDpiHostIoClass : IDpiModuleData
    {
        IDpiParameterInstance SpeedReference { get; }
        ReadOnlySortedList<byte, int> PortToReference { get; }

        bool IsTorrozaDatalinksSupported { get; }

        DpiTorrozaIoSize TorrozaReferenceFeedbackSize { get; }
        DpiTorrozaIoSize TorrozaDatalinkSize { get; }

        IDpiParameterInstanceBit DriveLogicResult { get; }
        IDpiParameterInstanceBit DriveStatus { get; }

        ReadOnlyCollection<IDpiTorrozaDatalinkValue> ToDriveTorrozaDatalinks { get; }
        ReadOnlyCollection<IDpiTorrozaDatalinkValue> ToNetworkTorrozaDatalinks { get; }

        DpiHostType HostType { get; }
    }
}
