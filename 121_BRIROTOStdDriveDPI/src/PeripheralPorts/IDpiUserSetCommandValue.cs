using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  /// <summary>
  /// Provide access to the user set command value.
  /// Set the peripheral port user set command to control the load of a dipw
  /// and permit the lead of the dip control source
  /// load.
  /// </summary>
  public interface IDpiUserSetCommandValue : IWritableValue<UserSetCommandData>
  {
    /// <summary>
    /// Away to access the owner instance (if this value needs it,
    /// it could be returned back as null if it does not).
    /// </summary>
    IDpiPeripheralPortClass Owner { get; }
  }
}
