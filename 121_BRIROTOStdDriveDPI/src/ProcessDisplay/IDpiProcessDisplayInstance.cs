using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Linq;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
  /// <summary>
  /// Provides access to each process display instance item containing all the readable and writable processes display values.
  /// </summary>
  public interface IDpiProcessDisplayInstance
  {
    /// <summary>
    /// Owner class of the instances.
    /// </summary>
    IDpiProcessDisplay Owner { get; }

    /// <summary>
    /// The full all info attribute.
    /// </summary>
    IDpiProcessDisplayReadFull FullAllInfo { get; }

    /// <summary>
    /// Represents the parameter instance number caculated from the parameter number and parameter group read from the
    /// Process Display FullAllInfo attribute.  This value is read-only.
    /// </summary>
    /// <remarks>This value is used by the application to manage the embedded parameter values.  This only has a read-access
    /// as this value is a concrete instance number tied to a parameter attribute of a drive.</remarks>
    IParameterInstanceNumber ParameterInstanceNumber { get; }

    /// <summary>
    /// Represents the scale factor read from the drive and used for the linear display value at the upper limit
    /// of the process variable.
    /// </summary>
    /// <remarks>This value is used by the application to manage the scaling factor for the instances values.</remarks>
    IScalingFactorValue ScalingFactorValue { get; }

    /// <summary>
    /// Represents the custom text string which is specified by the appliation to override the linear display units specified on the drive.
    /// </summary>
    /// <returns>This value is used by the application to manage the custom text string for the instance within range of
    /// zero to max parameter text length.</returns>
    ICustomTextString CustomTextString { get; }

    /// <summary>
    /// Represents the process display instance number.
    /// </summary>
    /// <returns>This value is used by the application to manage the corresponding process display object.</returns>
    byte Instance { get; }

    /// <summary>
    /// Applies a data to the instance by default from the class.  This will apply to either the active or
    /// drive readfull attribute (uses same DataPiece object).
    /// </summary>
    /// <param name="resetToDefaultByDefault">When the value has no attribute for part of the read all data, it
    /// can be reset to defaults or kept with the current attribute value.</param>
    /// <param name="data">The parsed data to apply.</param>
    /// <returns>The status of the apply, next can be used with the NextToken if it is not finished yet.</returns>
    ResultInfo ApplyValue(Boolean resetToDefaultByDefault, Config.DpiConfigParsedData data);

    /// <summary>
    /// Returns the defaults from the read all info.
    /// </summary>
    DpiProcessDisplayFullAllInfo DefaultData { get; }
  }
}
