using System;

namespace BRIROTO.StdDrive.DSI
{
  /// <summary>
  /// Bits 0x0010, 0x0020 and 0x4000 are not named; ExtendedSupportBits means the extended word can
  /// be read.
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
    ExtendedSupportBits = 0x8000
  }

  /// <summary>
  /// Read only when ExtendedSupportBits is set in DsiSupportBits.
  /// </summary>
  [Flags]
  public enum DsiExtendedSupportBits : ushort
  {
    ApplicationAndCustomGroups = 0x0001,
    DeviceLogix = 0x0002,
    IsHsDsiDevice = 0x0004,
    AdcSupportedNetworkInterface = 0x0008,
    AdcConfigSignature = 0x0010,
    ConfigurationCRC = 0x0020
  }
}
