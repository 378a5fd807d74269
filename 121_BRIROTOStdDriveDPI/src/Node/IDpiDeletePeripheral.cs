using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Removing a module. OldPortNumber is the port being freed.
    /// </summary>
    public interface IDpiDeletePeripheral : IDpiPortDisplace
    {
        /// <summary>
        /// Gets the port number of the peripheral to delete.
        /// </summary>
        /// <value>The port number.</value>
        int OldPortNumber { get; }
    }
}
