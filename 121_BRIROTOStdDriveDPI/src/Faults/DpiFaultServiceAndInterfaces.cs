using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Diagnostics;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Faults
{
  /// <summary>
  /// Fault services that can be requested from the device.
  /// </summary>
  public enum DpiFaultService : int
  {
    /// <summary>
    /// No service selected.
    /// </summary>
    None = 0,
    /// <summary>
    /// Clear Faults button
    /// </summary>
    ClearFaults,
    /// <summary>
    /// Clear Fault Queue (Clear the Event Log for 20-COMM-E)
    /// </summary>
    ClearFaultQueue,
    /// <summary>
    /// Reset Device (i.e.: Fast Boot... the data structures emulating a 'processor reset' are cleared to all zero's)
    /// </summary>
    ResetDevice
  }

  /// <summary>
  /// The Fault Command object
  /// </summary>
  public interface IDpiFaultCommand : IWritableValue<DpiFaultService>
  {
    /// <summary>
    /// Owner.
    /// </summary>
    IDpiFaults Owner { get; }
  }

  /// <summary>
  /// The Fault Data List object.
  /// </summary>
  public interface IDpiFaultDataList : IReadableValue<Dictionary<ushort, ushort>>
  {
    /// <summary>
    /// Owner.
    /// </summary>
    IDpiFaults Owner { get; }
  }

  /// <summary>
  /// The Fault Parameter Reference object.
  /// </summary>
  public interface IDpiFaultParameterReference : IReadableValue<ushort>
  {
    /// <summary>
    /// Owner.
    /// </summary>
    IDpiFaults Owner { get; }
  }

  /// <summary>
  /// Provides access to smart object instances within the Faults class.
  /// </summary>
  public interface IDpiFault
  {
    /// <summary>
    /// Provide to a reference to the parent object
    /// </summary>
    IDpiFaults Owner { get; }
    /// <summary>
    /// Full data read Fault smart object
    /// </summary>
    IDpiFaultReadFull FullAllInfo { get; }
    /// <summary>
    /// Fault instance number
    /// </summary>
    ushort Instance { get; }
  }

  /// <summary>
  /// Provides bulk data retrieval of Fault Data
  /// </summary>
  public interface IDpiFaultReadFull : IReadableValue<DpiFaultReadFullAllInfo>
  {
    /// <summary>
    /// Provides access to the parent object.
    /// </summary>
    IDpiFault Owner { get; }
  }

  /// <summary>
  /// Read the full set of information about the fault object;  this is sort of the same as
  /// the AlarmDataInfo in a data model container.
  /// </summary>
  public interface IDpiFaultReadFullAllInfo
  {
    /// <summary>
    /// Fault instance number
    /// </summary>
    ushort FaultInstance { get; }
    /// <summary>
    /// The fault code (an enum value).
    /// </summary>
    ushort FaultCode { get; }
    /// <summary>
    /// The source information for the fault.
    /// </summary>
    IDpiFaultSource FaultSource { get; }
    /// <summary>
    /// String Description of Fault.
    /// </summary>
    string FaultText { get; }
    /// <summary>
    /// High byte of the time stamp.  There are 48 bits total, so the value requires all 64 bits.
    /// </summary>
    DpiTimerData FaultTimeStamp { get; }
    /// <summary>
    /// Collection of Extended Fault Data Parameter objects.
    /// </summary>
    ReadOnlySortedList<ushort, DpiParameterData> FaultData { get; }
  }

  /// <summary>
  /// Fault Source Information
  /// </summary>
  public interface IDpiFaultSource
  {
    /// <summary>
    /// The port number associated with the originating source of this fault.
    /// </summary>
    byte PortNumber { get; }
    /// <summary>
    /// The device/object instance number associated with the originating source of this fault.
    /// </summary>
    byte DeviceObjectInstance { get; }
  }
}
