/*
 * Names each bit of a 16-bit status word so that a read word can be tested as flags; for example
 * 0x0109 is Ready, RotatingForward and AtReference.
 */
using System;

namespace BRIROTO.StdDrive.DSI
{
  [Flags]
  public enum DsiNetworkStatuses : ushort
  {
    None = 0x0000,
    Ready = 0x0001,
    Active = 0x0002,
    /// <summary>
    /// Shares bit 0x0002 with Active, so a test on either name checks the same bit.
    /// </summary>
    Running = Active, // the name 084 reads
    CommandForward = 0x0004,
    RotatingForward = 0x0008,
    DriveDirectionStatusBit = RotatingForward, // the name 077 reads
    Accelerating = 0x0010,
    Decelerating = 0x0020,
    Alarm = 0x0040,
    Faulted = 0x0080,
    AtReference = 0x0100,
    FreqControlledByComm = 0x0200,
    CmdControlledByComm = 0x0400,
    ParametersLocked = 0x0800,
    ProductSpecific01 = 0x1000,
    ProductSpecific02 = 0x2000,
    ProductSpecific03 = 0x4000,
    ProductSpecific04 = 0x8000
  }
}
