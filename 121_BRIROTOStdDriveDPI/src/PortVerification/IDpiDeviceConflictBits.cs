using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Runtime.InteropServices; // Guid
using System.Collections.ObjectModel; // ReadOnlyCollection
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PortVerification
{
  /// <summary>
  /// Value for providing access the device conflict bits.
  /// </summary>
  public interface IDpiDeviceConflictBits : IReadableValue<ConflictBits>, IChangingValue<ConflictBits>
  {
    /// <summary>
    /// Lets the conflict bits value reach the verification object that holds the port's other
    /// values.
    /// </summary>
    IDpiPortVerification Owner { get; }
  }
}
