/*
 * Numbers the fault codes a drive can report and the services for clearing faults or resetting the
 * device.
 */
namespace BRIROTO.StdDrive.DSI
{
  public enum DsiFaultCode : ushort
  {
    // ReSharper disable InconsistentNaming
    NoFault = 0,
    /// <summary>
    /// Codes have gaps; a value such as 1 or 11 has no name, so Enum.IsDefined returns false for it
    /// and ToString gives the bare number.
    /// </summary>
    AuxiliaryInput = 2,
    PowerLoss = 3,
    UnderVoltage = 4,
    OverVoltage = 5,
    MotorStalled = 6,
    MotorOverload = 7,
    HeatsinkOvrTmp = 8,
    HWOverCurrent = 9,
    GroundFault = 10,
    AnalogInLoss = 29,
    AutoRstrtTries = 33,
    PhaseUtoGnd = 38,
    PhaseVtoGnd = 39,
    PhaseWtoGnd = 40,
    PhaseUVShort = 41,
    PhaseUWShort = 42,
    PhaseVWShort = 43,
    SWOverCurrent = 63,
    DriveOverload = 64,
    PowerUnit = 70,
    AdapterNetLoss = 71,
    AutoTuneFailure = 80,
    CommLoss = 81,
    FunctionLoss = 94,
    ParameterCheckSum = 100,
    IOBoardFail = 122,
    // ReSharper restore InconsistentNaming
  }

  public enum DsiFaultService
  {
    None = 0,
    ClearFaults = 1,
    ClearFaultQueue = 2,
    ResetDevice = 3,
    ResetDsio5Asic = ResetDevice, // the DSI device reset that 066 sends
    /// <summary>
    /// Equal to None (0), so a default DsiFaultService matches both names.
    /// </summary>
    Undefined = None
  }
}
