using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Runtime.InteropServices; // Guid
using BRIROTO.Comm;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.RatingTable
{
  /// <summary>
  /// The interface to the Rating Code value in the DPI RatingTable class.
  /// </summary>
  public interface IDpiRatingCode : IReadableValue<UInt32>, IChangingValue<UInt32>
  {
    /// <summary>
    /// Access to the owning attribute...
    /// </summary>
    IDpiRatingTable Owner { get; }
  }
}
