using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  /// <summary>
  /// Provide access to the parameter list smart database...
  /// This value has no write callback.
  /// </summary>
  public interface IDpiStatusParameterListValue : IReadableValue<ParameterList>, IChangingValue<ParameterList>
  {
    /// <summary>
    /// Away to access the owner instance (if this value needs it,
    /// it could be returned back as null if it does not).
    /// </summary>
    IDpiPeripheralPortClass Owner { get; }
  }
}
