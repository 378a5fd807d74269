using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
  /// <summary>
  /// Provides access to write the the process command.
  /// </summary>
  public interface IDpiProcessCommand : IWritableValue<byte>
  {
    /// <summary>
    /// Owning object
    /// </summary>
    IDpiProcessDisplay Owner { get; }
  }
}
