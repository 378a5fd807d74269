using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Runtime.InteropServices; // Guid
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
  /// <summary>
  /// Provides the access to the process display in DPI.
  /// </summary>
  [Guid("6385917D-9B57-4cd9-A44B-F1D56C77562A")]
  public interface IDpiProcessDisplay : IDpiModuleData, IComparableModuleData
  {
    /// <summary>
    /// Gets if the process display is supported for this class.
    /// </summary>
    bool IsSupported { get; }

    /// <summary>
    /// The maximum range for the scale factor.
    /// </summary>
    short ScaleFactorMax { get; }

    /// <summary>
    /// The minimum range for the scale factor.
    /// </summary>
    short ScaleFactorMin { get; }

    /// <summary>
    /// The process command.
    /// </summary>
    IDpiProcessCommand ProcessCommand { get; }

    /// <summary>
    /// A list of process display instances by instance containing all the specific
    /// process display values connected to each instance.
    /// </summary>
    ReadOnlyDictionary<byte, IDpiProcessDisplayInstance> ProcessDisplays { get; }
  }
}
