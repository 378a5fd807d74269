using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.PortVerification
{
  /// <summary>
  /// An interface to write the port accept command.  The command is write-only.
  /// </summary>
  public interface IDpiPortAcceptCommand : IWritableValue<PortBitFlags>
  {
    /// <summary>
    /// Away to access the owner instance (if this value needs it,
    /// it could be returned back as null if it does not).
    /// </summary>
    IDpiPortVerification Owner { get; }
  }
}
