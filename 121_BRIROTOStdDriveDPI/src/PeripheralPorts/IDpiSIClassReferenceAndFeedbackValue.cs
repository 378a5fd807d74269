using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  /// <summary>
  /// The SIClass Reference and Feedback value that have no write callbacks.
  /// </summary>
  public interface IDpiSIClassReferenceAndFeedbackValue : IReadableValue<SIReferenceAndFeedbackInformation>, IChangingValue<SIReferenceAndFeedbackInformation>
  {
    /// <summary>
    /// Away to access the owner instance (if this value needs it,
    /// it could be returned back as null if it does not).
    /// </summary>
    IDpiPeripheralPortClass Owner { get; }
  }
}
