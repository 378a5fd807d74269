using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
  /// <summary>
  /// Provides access to the value item for scaling the factor.
  /// </summary>
  public interface IScalingFactorValue : IChangingValue<Int16>, ITrendable
  {
    /// <summary>
    /// Owner value
    /// </summary>
    IDpiProcessDisplayInstance Owner { get; }
  }
}
