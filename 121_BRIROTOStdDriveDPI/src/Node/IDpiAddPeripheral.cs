using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Describes one module type that can be added to the node. ValidAdds lists every port
    /// placement for it, and PreferredPort is the port to suggest first.
    /// </summary>
    public interface IDpiAddPeripheralInfo
    {
        /// <summary>
        /// Gets the device ID
        /// </summary>
        ElnoVan.ValuePair<DpiId, DpiSiId> DeviceId { get; }

        /// <summary>
        /// Used by the UI for the MELVIZA_DeviceImage GetImage Interface.
        /// </summary>
        System.Drawing.Image Image { get; }

        /// <summary>
        /// Gets the Name.
        /// </summary>
        /// <value>The Name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the Name of the Device's group.
        /// </summary>
        /// <value>The Name of the Device's group.</value>
        string GroupName { get; }

        /// <summary>
        /// Gets the valid adds.
        /// </summary>
        /// <value>The valid adds.</value>
        IEnumerable<IDpiAddPeripheral> ValidAdds { get; }

        /// <summary>
        /// Gets the preferred port for the module.
        /// </summary>
        /// <value>The preferred port.</value>
        int PreferredPort { get; }
    }

    /// <summary>
    /// One possible placement for adding a module. NewPortNumber is the port the module would
    /// occupy.
    /// </summary>
    public interface IDpiAddPeripheral : IDpiPortDisplace
    {
        /// <summary>
        /// Gets the new port number.
        /// </summary>
        /// <value>The new port number.</value>
        int NewPortNumber { get; }
    }
}
