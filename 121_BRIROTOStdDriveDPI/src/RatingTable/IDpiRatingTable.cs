using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Linq;
using System.Runtime.InteropServices; // Guid
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.RatingTable
{
  /// <summary>
  /// The DPI RatingTable class interface to provide access drive rating information.
  /// </summary>
  [Guid("E7DDE3AC-5A80-4da9-8A9F-5F991F0B81B9")]
  public interface IDpiRatingTable : IDpiModuleData
  {
    /// <summary>
    /// Tells if the Rating Table class is supported.
    /// </summary>
    Boolean Supported { get; }

    /// <summary>
    /// The rating code value of the drive.
    /// </summary>
    IDpiRatingCode RatingCode { get; }

    /// <summary>
    /// The Active Rating Options values of the drive. Write to this to modify the rating.
    /// </summary>
    IDpiActiveRatingOptions ActiveRatingOptions { get; }

    /// <summary>
    /// The Active Rating Text value of the drive.
    /// </summary>
    IDpiActiveRatingText ActiveRatingText { get; }

    /// <summary>
    /// The Active Catalog Number Text value of the drive.
    /// </summary>
    IDpiActiveCatalogNumberText ActiveCatalogNumberText { get; }

    /// <summary>
    /// The Active Descriptive Text value of the drive.
    /// </summary>
    IDpiActiveDescriptiveText ActiveDescriptiveText { get; }

    /// <summary>
    /// Offline capability to change the device's rating. This file should be the one that corresponds to
    /// <see cref="RatingCode"/>.
    /// </summary>
    /// <param name="ratingCode">The rating code from the file.  Should put in the file the rating code
    /// and put in the drive.</param>
    /// <param name="ratingOptions">File should have this value and put it in the drive (sensitive to the
    /// drive being in DIP switch mode or other modes...).
    /// </param>
    /// <returns>true if success, false if failed.  This primarily applies to offline mode.
    /// Writes in online mode are immediate.</returns>
    ResultInfo ChangeOfflineRating(uint ratingCode, byte ratingOptions);

    /// <summary>
    /// Provides the conversion from the drive rating table xml file and the values
    /// in the current drive.
    /// </summary>
    DpiRatingTableXml RatingTableXml { get; }
  }
}
