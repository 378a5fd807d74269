using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel; // ReadOnlyCollection
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  /// <summary>
  /// The instance/item object that stores a single port.
  /// </summary>
  public interface IDpiPeripheralPortInstance
  {
    /// <summary>
    /// Reference to the owning DPI Peripheral port class attribute.  Use this to
    /// reference the class for actions that nodify the class.
    /// </summary>
    IDpiPeripheralPortClass Owner { get; }

    /// <summary>
    /// The port instance.  Where 0 is the host.  SHOULD NOT BE SENT THROUGH THE FEP.
    /// </summary>
    UInt16 PortInstance { get; }

    /// <summary>
    /// The port allocation value for the port.
    /// </summary>
    IDpiPortAllocationValue PortAllocation { get; }

    /// <summary>
    /// The access level value for the port.
    /// </summary>
    IDpiAccessLevelValue AccessLevel { get; }

    /// <summary>
    /// The reference and feedback information for the port.
    /// </summary>
    IDpiInstanceReferenceAndFeedbackValue ReferenceAndFeedbackInformation { get; }

    /// <summary>
    /// List of compatible drivers for the port.
    /// </summary>
    ReadOnlyCollection<DriverInfo> CompatibleDrivers { get; }
  }
}
