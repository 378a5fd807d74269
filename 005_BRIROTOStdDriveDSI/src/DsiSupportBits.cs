using System;

namespace BRIROTO.StdDrive.DSI
{
  /// <summary>
  /// Bits 0x0010, 0x0020 and 0x4000 are not named; ExtendedSupportBits means the extended word can
  /// be read. The names from NoSupportOptions on were assigned here: HasDiagnosticsTable is Diagnostics,
  /// HwPasswordProtect, HwStatusLed and SwSwingDoor take the unnamed bits, and the others (no bit of the 16-bit word is left) are
  /// NoSupportOptions, never set. Their DpiProductSupportOptions twins are None (that 64-bit mask has no free bit).
  /// </summary>
  [Flags]
  public enum DsiSupportBits : ushort
  {
    Flash = 0x0001,
    Diagnostics = 0x0002,
    Password = 0x0004,
    Reset = 0x0008,
    Flash_64 = 0x0040,
    Routing = 0x0080,
    BootMode = 0x0100,
    Unicode = 0x0200,
    MstrFlashBySlave = 0x0400,
    Checksum = 0x0800,
    HimLogicStatus = 0x1000,
    reserved = 0x2000,
    ExtendedSupportBits = 0x8000,
    NoSupportOptions = 0,
    HasDiagnosticsTable = Diagnostics,
    HwPasswordProtect = 0x0010,
    HwStatusLed = 0x0020,
    SwSwingDoor = 0x4000,
    SetSettableUnitMK3 = NoSupportOptions, SimulatedInput = NoSupportOptions, HwPasswordEnableable = NoSupportOptions,
    SetSettableCSU = NoSupportOptions, UseFileSupport = NoSupportOptions, NonSwappedFile = NoSupportOptions,
    SwappedFile = NoSupportOptions, ConnectionAvailable = NoSupportOptions, ConnectionPerson = NoSupportOptions,
    RADIANT_DSI_SSB_ENABLE_MOBILE_SUPPORT = NoSupportOptions, DsiNoFaultCommands = NoSupportOptions,
    CstmGpsAdj = NoSupportOptions, CustomParameter = NoSupportOptions, NotSupported = NoSupportOptions,
    PinDisableSupported = BootMode, // the caller gives 256
    IsBootLoader = BootMode, FileGroups = NoSupportOptions,
    // Names 099, 077 and 088 read: boot mode under other names; no bit is free for the others.
    BootProgramMode = BootMode, BootFirmware = BootMode, BOOT_MODE = BootMode, Supports_300V_Drive = NoSupportOptions,
    RapidArcMB = NoSupportOptions, Func_NoTransmitAddress = NoSupportOptions,
    DS_INDEPENDANT_STEPPER = NoSupportOptions, NonDrive = NoSupportOptions, // names 024 reads; no bit is free
  }

  /// <summary>
  /// Read only when ExtendedSupportBits is set in DsiSupportBits. AlarmFlag and the names after it take the
  /// next free bits, assigned here; their DpiProductExtendedSupportOptions twins take free bits of that mask.
  /// </summary>
  [Flags]
  public enum DsiExtendedSupportBits : ushort
  {
    ApplicationAndCustomGroups = 0x0001,
    DeviceLogix = 0x0002,
    IsHsDsiDevice = 0x0004,
    AdcSupportedNetworkInterface = 0x0008,
    AdcConfigSignature = 0x0010,
    ConfigurationCRC = 0x0020,
    AlarmFlag = 0x0040,
    NormallyCloseDevice = 0x0080,
    LockInputPairsWithEntrySet = 0x0100,
    DoorTimerVariable = 0x0200,
    NVAccessRestriction = 0x0400,
    AutoUpdateFileGroups = 0x0800,
  }
}
