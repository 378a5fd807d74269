using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Runtime.InteropServices; // Guid
using System.Collections.ObjectModel; // ReadOnlyCollection
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PortVerification
{
  /// <summary>
  /// A row item of the port verification's device instance list which
  /// stores instance information and provides instance commands.
  /// </summary>
  public interface IDpiDeviceInformation : IReadableValue<DpiPortVerifDeviceInfo>, IChangingValue<DpiPortVerifDeviceInfo>
  {
    /// <summary>
    /// Lets this row reach the verification object that owns the instance list.
    /// </summary>
    IDpiPortVerification Owner { get; }

    /// <summary>
    /// This is the device instance this row describes. Per the Instances list, numbering starts at
    /// 1.
    /// </summary>
    UInt16 Instance { get; }
  }
}
