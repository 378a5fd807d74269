using System;
using System.Collections.Generic;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Event data describing ports whose contents changed.
    /// </summary>
    public class PortsChanged : EventArgs
    {
        /// <summary>
        /// Gets the changed ports.
        /// </summary>
        public List<PortChange> ChangedPorts { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PortsChanged"/> class with no changes.
        /// </summary>
        public PortsChanged()
        {
            // Always non-null, so handlers can enumerate ChangedPorts without a null check.
            ChangedPorts = new List<PortChange>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PortsChanged"/> class.
        /// </summary>
        /// <param name="changedPorts">The changed ports.</param>
        public PortsChanged(IEnumerable<PortChange> changedPorts)
            : this()
        {
            // The given sequence is copied into this event's own list; a null sequence throws.
            ChangedPorts.AddRange(changedPorts);
        }
    }

    /// <summary>
    /// Describes how a single port changed.
    /// </summary>
    public class PortChange
    {
        /// <summary>
        /// Gets the original port.
        /// </summary>
        public Int32 OriginalPort { get; private set; }

        /// <summary>
        /// Gets the new port.
        /// </summary>
        public Int32 NewPort { get; private set; }

        /// <summary>
        /// Gets the original Dsi Id.
        /// </summary>
        public DsiId OriginalId { get; private set; }

        /// <summary>
        /// Gets the new Dsi Id.
        /// </summary>
        public DsiId NewId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PortChange"/> class.
        /// </summary>
        /// <param name="originalPort">The original port.</param>
        /// <param name="originalId">The original Dsi Id.</param>
        /// <param name="newPort">The new port.</param>
        /// <param name="newId">The new Dsi Id.</param>
        public PortChange(Int32 originalPort, DsiId originalId, Int32 newPort, DsiId newId)
        {
            // Stores both the old and new port and Dsi Id, so a device that only moved to a new
            // port can be told apart from one that was replaced.
            OriginalPort = originalPort;
            OriginalId = originalId;
            NewPort = newPort;
            NewId = newId;
        }
    }
}
