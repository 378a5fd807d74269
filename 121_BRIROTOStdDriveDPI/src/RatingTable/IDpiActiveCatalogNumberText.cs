using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.RatingTable
{
  /// <summary>
  /// The interface to the Catalog Number Text value in the DPI RatingTable class.
  /// </summary>
  public interface IDpiActiveCatalogNumberText : IReadableValue<String>, IChangingValue<String>
  {
    /// <summary>
    /// Access to the owning attribute...
    /// </summary>
    IDpiRatingTable Owner { get; }
  }
}
