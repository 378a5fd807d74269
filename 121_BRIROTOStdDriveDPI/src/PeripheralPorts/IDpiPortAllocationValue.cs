using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  /// <summary>
  /// The interface to the port allocation value... This normally parents the
  /// actual ports within the DPI implementation, but it can be mirrored here as well for
  /// more direct access.
  /// </summary>
  public interface IDpiPortAllocationValue :
    IReadableValue<PortAllocationRead>, IChangingValue<PortAllocationRead>
  {
    /// <summary>
    /// Away to access the owner instance (if this value needs it,
    /// it could be returned back as null if it does not).
    /// </summary>
    IDpiPeripheralPortInstance Owner { get; }
  }
}
