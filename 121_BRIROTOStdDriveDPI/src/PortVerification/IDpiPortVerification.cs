using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Runtime.InteropServices; // Guid
using System.Collections.Generic;
using System.Collections.ObjectModel; // ReadOnlyCollection
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.PortVerification
{
  /// <summary>
  /// Provides the access to the port verification in DPI.
  /// </summary>
  [Guid("C9FFD24F-4433-428D-B5D7-374892424ADA")]
  public interface IDpiPortVerification : IDpiModuleData, IDefinitionModuleData
  {
    /// <summary>
    /// Gets if the port verification is supported for this class.
    /// </summary>
    bool IsSupported { get; }

    /// <summary>
    /// The feedback devices that are conflicted with the control devices in
    /// the port verification table.
    /// </summary>
    IDpiDeviceConflictBits DeviceConflictBits { get; }

    /// <summary>
    /// The accept command is write-only and takes the ports as PortBitFlags. It carries no mask
    /// security bit.
    /// </summary>
    IDpiPortAcceptCommand PortAcceptCommand { get; }

    /// <summary>
    /// List of instances found  on the requested port start with instance 1.
    /// </summary>
    ReadOnlyCollection<IDpiDeviceInformation> Instances { get; }
  }
}
