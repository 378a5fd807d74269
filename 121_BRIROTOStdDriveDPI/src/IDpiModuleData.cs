/*
 * Module data that adds device info, node and port, and reports real and virtual as two separate
 * flags.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Node;

namespace BRIROTO.StdDrive.DPI
{
    public interface IDpiModuleData : IModuleData
    {
        IDpiDeviceInfoClass DeviceInfo { get; }
        IDpiNode Node { get; }
        DpiPort Port { get; }
        bool IsRealDevice { get;}
        bool IsVirtualDevice { get; }
    }
}
