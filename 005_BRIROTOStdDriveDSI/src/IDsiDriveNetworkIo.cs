using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  #region IDsiDriveNetworkIo

  /// <summary>
  /// Network I/O view of a drive: status, feedback, command and reference.
  /// </summary>
  [Guid("03eecef4-846f-4dc8-9700-ef4bead28476")]
  public interface IDsiDriveNetworkIo : IDsiModuleData
  {
    /// <summary>
    ///   Exposes dynamic information about the drives status bits.
    /// </summary>
    IDsiStatus StatusBits { get; }
    
    /// <summary>
    ///   Exposes dynamic information about the drive's current feedback value.
    /// </summary>
    IDsiFeedback Feedback { get; }
    /// <summary>
    /// Control bar layout whose buttons send commands through IDsiControlBar.
    /// </summary>
    IDsiControlBar ControlBar { get; }

    /// <summary>
    /// Check this before using the other members.
    /// </summary>
    bool Supported { get; }

    /// <summary>
    ///   Exposes dynamic information about the drives command bits.
    /// </summary>
    IDsiCommand CommandBits { get; }
    /// <summary>
    ///   Exposes dynamic information about the drives current reference value.
    /// </summary>
    IDsiReference Reference { get; }

    /// <summary>
    /// Definition data describing reference and feedback, read through
    /// IDsiDriveNetworkIoTranslator.GetDefinitionData.
    /// </summary>
    IDsiRefFdbkDefinition RefFdbkDefinition { get; }
  }

  #endregion
}
