using System;
using System.Drawing;

using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Image and naming data for one peripheral identity.
    /// </summary>
    internal class DeviceImageInfo
    {
        public ValuePair<DpiId, DpiSiId> ID;
        public string GroupName;
        public string Description;
        public Image Image;
        public UInt16 DriverCode;
        public int PreferredDefaultPort;
    }
}
