using System.Collections.Generic;
using System.Drawing;

using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Data for a peripheral that can be added, with the adds it allows and the port it prefers.
    /// </summary>
    internal class DpiAddPeriphInfo : IDpiAddPeripheralInfo
    {
        public ValuePair<DpiId, DpiSiId> DeviceId { get; set; }
        public Image Image { get; set; }
        public string Name { get; set; }
        public string GroupName { get; set; }
        public IEnumerable<IDpiAddPeripheral> ValidAdds { get; set; }
        public int PreferredPort { get; set; }
    }
}
