using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.RatingTable
{
  /// <summary>
  /// The interface to the Descriptive Text value in the DPI RatingTable class.
  /// </summary>
  public interface IDpiActiveDescriptiveText : IReadableValue<String>, IChangingValue<String>
  {
    /// <summary>
    /// Access to the owning attribute...
    /// </summary>
    IDpiRatingTable Owner { get; }
  }
}
