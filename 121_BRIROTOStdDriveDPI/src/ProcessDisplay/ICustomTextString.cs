using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
  /// <summary>
  /// Provides access to the value item for a custom or overridden text string item.
  /// </summary>
  public interface ICustomTextString : IChangingValue<string>, ITrendable
  {
    /// <summary>
    /// Od the value's instance.
    /// </summary>
    IDpiProcessDisplayInstance Owner { get; }
  }
}
