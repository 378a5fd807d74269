using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
  /// <summary>
  /// Provides access to the value item for the parameter instance number.
  /// </summary>
  public interface IParameterInstanceNumber : IChangingValue<UInt16>, ITrendable
  {
    /// <summary>
    /// The owning object.
    /// </summary>
    IDpiProcessDisplayInstance Owner { get; }
  }
}
