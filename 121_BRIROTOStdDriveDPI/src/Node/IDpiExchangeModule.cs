using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Replaces the module on a port with one of a different type. PortRatings lists the ratings
    /// the new module has for each port.
    /// </summary>
    public interface IDpiExchangeModule : IDpiPortDisplace
    {
        /// <summary>
        /// Gets the DPI id.
        /// </summary>
        /// <value>The DPI id.</value>
        DpiId DeviceId { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the port ratings.
        /// </summary>
        /// <value>The port ratings.</value>
        List<IDpiRatingInfo> PortRatings { get; }
    }
}
