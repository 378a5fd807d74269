using System;

using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  /// <summary>
  /// Kinds of parameter value; numbering starts at 1, so 0 is not a valid type. The names from
  /// ScaledListBuild on take the next free values, assigned here.
  /// </summary>
  public enum DsiParameterType : uint
  {
    UnsignedShort = 1,
    SignedShort = 2,
    ValueEnum = 3,
    BitEnum = 4, 
    Boolean = 5,
    ScaledListBuild = 6,
    ScaledListRun = 7,
    UserScaledListBuild = 8,
    Scaled32Build = 9,
    UserScaled32Build = 10,
    Signed = SignedShort, Float = 11, Integer = 12 // names 084 reads; Float and Integer take the next free values
  }

  /// <summary>
  /// Flags, so further options can be combined with PreserveConnectedComm.
  /// </summary>
  [Flags]
  public enum DsiNodeOptions
  {
    PreserveConnectedComm = 0x0001,     // (Connected comm port, connecting through Master, 
                                        // Connecting at different baud, Connecting to HIM module
    SaveReplaced = 0x0002               // the next free bit, read by 099
  }

  public interface IDsiSetPoint : IDsiParameters
  {
    /// <summary>
    /// Returns a bool on whether the request was taken; the result arrives through the callback.
    /// </summary>
    bool TrySetSelectedPreset(byte presetIndex, object userToken, MessagePriority priority, Response<uint> SetSelectedPresetCallback);
  }

  /// <summary>
  /// A diagnostic item reached through IDsiDiagnostics, with both internal and scaled values.
  /// </summary>
  public interface IDsiDiagnosticItem : IDsiParameterItem
  {
    IDsiDiagnostics Owner { get; }
    IDsiDiagnosticValue<DsiInternalValue> InternalValue { get; }
    IDsiDiagnosticValue<DsiScaledValue> ScaledValue { get; }
  }

  public interface IDsiDiagnosticValue<TValue> : IDsiParameterValue<TValue>
  {
    IDsiDiagnosticItem ParameterItem { get; }
  }
}
