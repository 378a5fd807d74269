using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Moves a module from OldPortNumber to NewPortNumber.
    /// </summary>
    public interface IDpiMovePeripheral : IDpiPortDisplace
    {
        /// <summary>
        /// Gets the new port number.
        /// </summary>
        /// <value>The new port number.</value>
        int NewPortNumber { get; }

        /// <summary>
        /// Gets the old port number.
        /// </summary>
        /// <value>The old port number.</value>
        int OldPortNumber { get; }
    }
}
