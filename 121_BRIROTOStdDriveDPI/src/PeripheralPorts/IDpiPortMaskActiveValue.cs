using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  /// <summary>
  /// Provide access to the raw port mask value.
  /// </summary>
  public interface IDpiPortMaskActiveValue : IReadableValue<PortMask>, IChangingValue<PortMask>, IWritableValue<PortMask>
  {
    /// <summary>
    /// Away to access the owner instance (if this value needs it,
    /// it could be returned back as null if it does not).
    /// </summary>
    IDpiPeripheralPortClass Owner { get; }

    /// <summary>
    /// Gets flag indicating if this value is supported (most likely based on the overall
    /// module's supporting this or not).
    /// </summary>
    bool IsSupported { get; }
  }
}
