using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.IxteTiaMigration;
using System.Diagnostics.CodeAnalysis;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.Edit;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.Edit.EditObjects;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.Edit.Preferences.Network;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.Edit.Preferences;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.Edit.Util;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.Edit.Comm;
using BRIROTO.DataModel.Graphics;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.LogicGroups.Components;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.LogicGroups.Components.Inputs;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.LogicGroups.Components.Logic;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.LogicGroups.Components.Outputs;
using BRIROTO.StdDrive.DPI.IxteTiaMigration.LogicGroups.Components.SpecialFunctionBlocks;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// This class holds information about a port in an IO Enabled drive.
    /// </summary>
    public class DpiPort
    {

        /// <summary>
        /// The IDpiNode containing these ports
        /// </summary>
        public Node.IDpiNode Node { get; internal set; }

        /// <summary>
        /// The number on which physical port the module is located.
        /// </summary>
        [Obsolete("Use Number instead")]
        public byte Port { get { return Number; } }

        /// <summary>
        /// The number on which physical port the module is located.
        /// </summary>
        public byte Number { get; internal set; }

        /// <summary>
        /// The DPI ID of this port.  If this is a dual port, it will be the ID of the Real one.
        /// </summary>
        public DpiId DpiId { get; internal set; }

        /// <summary>
        /// The real DPI module in this port.  This may be null.  If it is not null, it will
        /// have a non-null DpiId.
        /// </summary>
        public DataModel.Module Real { get; internal set; }

        /// <summary>
        /// The virtual DPI module in this port.  This may be null.  If it is not null, it will
        /// have a DpiId which is of the type DpiSiId.
        /// </summary>
        public DataModel.Module Virtual { get; internal set; }

        /// <summary>
        /// The module that should be used as the node in the STools for this port.  If there
        /// is a real drive, it will be that.  Otherwise its virtual.
        /// </summary>
        public DataModel.Module DefaultModule
        {
            get
            {
                // Real takes priority; if both are null this returns null.
                return this.Real != null ? this.Real : this.Virtual;
            }
        }

        /// <summary>
        /// Returns the Basic DPI Id from this port.  If its a real port,
        /// makes sure to get rid of any host specific information
        /// </summary>
        public DpiId BasicId
        {
            get
            {
                // Throws if both Real and Virtual are null, and a virtual ModuleID that is not a
                // DpiSiId fails the cast.
                if (Real != null)
                {
                    return (DpiId) this.Real.ModuleID;
                }
                else
                {
                    // The virtual ID carries host data; GetMainId gives the ID without it.
                    return ( ( DpiSiId ) this.Virtual.ModuleID ).GetMainId ();
                }
            }
        }

        /// <summary>
        /// Pulls the host ID out of the virtual module if there is one
        /// </summary>
        public DpiId HostId
        {
            get
            {
                if (this.Virtual != null)
                {
                    return ((DpiSiId)this.Virtual.ModuleID).HostId;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Is this a dual port
        /// </summary>
        public bool IsDual
        {
            get
            {
                // Dual means both modules are present; a port with neither is both pure virtual
                // and pure real.
                return this.Real != null && this.Virtual != null;
            }
        }

        /// <summary>
        /// Is this a pure virtual port
        /// </summary>
        public bool IsPureVirtual
        {
            get
            {
                // True also when Virtual is null, so an empty port counts as pure virtual.
                return this.Real == null;
            }
        }

        /// <summary>
        /// Is this a pure real port (IE pre the DPI32 build)
        /// </summary>
        public bool IsPureReal
        {
            get
            {
                return this.Virtual == null;
            }
        }

        /// <summary>
        /// Creates a new DPI port from the real and virtual modules.
        /// </summary>
        /// <param name="real">the real module in the port or null</param>
        /// <param name="virt">the virtual module in the port or null</param>
        /// <returns>a dpiport</returns>
        public static DpiPort CreateUserPort( DataModel.Module real, DataModel.Module virt )
        {
            // Only Real and Virtual are set; Number, DpiId and Node keep their defaults.
            return new DpiPort{
                Real = real,
                Virtual = virt
            };
        }
    }

    /// <summary>
    /// Events args class for when module ports change in the node
    /// </summary>
    public class DpiPortsChanged : EventArgs
    {
        /// <summary>
        /// The list of module changes that occurred
        /// </summary>
        public List<DpiPortChange> ChangedPorts { get; private set; }

        /// <summary>
        /// create a new default arg class
        /// </summary>
        public DpiPortsChanged()
        {
            ChangedPorts = new List<DpiPortChange>();
        }

        /// <summary>
        /// Creates a new event with an action performed
        /// </summary>
        /// <param name="changedPorts">the changes to the ports</param>
        public DpiPortsChanged(IEnumerable<DpiPortChange> changedPorts) : this()
        {
            // A null changedPorts throws here.
            ChangedPorts.AddRange( changedPorts );
        }
    }

    /// <summary>
    /// This class defines a port change in the node.
    /// </summary>
    public class DpiPortChange
    {
        /// <summary>
        /// The original port number of the module when recorded.  -1 indicates 
        /// this is a new module.
        /// </summary>
        public int OriginalPort { get; private set; }

        /// <summary>
        /// The new port number of the module.  -1 indicates this is a removed module
        /// </summary>
        public int NewPort { get; private set; }

        /// <summary>
        /// Create a new PortChange with the given information
        /// </summary>
        /// <param name="originalPort">the old port </param>
        /// <param name="newPort">the new port that it is on</param>
        public DpiPortChange( int originalPort, int newPort )
        {
            OriginalPort = originalPort;
            NewPort = newPort;
        }
    }
}
