using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Config;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
  /// <summary>
  /// This value contains all the data for the process display instance.
  /// </summary>
  public interface IDpiProcessDisplayReadFull : IReadableValue<DpiProcessDisplayFullAllInfo>, IChangingValue<DpiProcessDisplayFullAllInfo>, IWritableValue<DpiProcessDisplayFullAllInfo>, IConfigValue
  {
    /// <summary>
    /// Owner of attribute's value data....
    /// </summary>
    IDpiProcessDisplayInstance Owner { get; }

    /// <summary>
    /// Used by config containers to get part of the config values.  Past version requires all values, even
    /// for writes.  This provides the data needed to Verify and write.
    /// </summary>
    /// <param name="requiredData">The data to get.</param>
    /// <returns>The config data piece to use.</returns>
    DpiConfigDataPiece GetConfigPart(DpiConfigParsedData requiredData);
  }
}
