/*
 * Defines the 16-bit command word and the writable value that carries it to a drive. The low six
 * bits have command names and the upper ten are named only by position. IDsiCommand keeps
 * LastWritten beside its current value.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  [Flags]
  public enum DsiNetworkCommands : ushort
  {
    None                                       = 0x0000,
    /// <summary>
    /// Commands combine as bits; for example Start | ForwardCommand is 0x0012.
    /// </summary>
    Stop                                       = 0x0001,
    Start                                      = 0x0002,
    Jog                                        = 0x0004,
    ClearFaults                                = 0x0008,
    ForwardCommand                             = 0x0010,
    ReverseCommand                             = 0x0020,
    /// <summary>
    /// Bits 6 through F have no command meaning here, so each is named by its hex position.
    /// </summary>
    Bit6                                       = 0x0040,
    Bit7                                       = 0x0080,
    Bit8                                       = 0x0100,
    Bit9                                       = 0x0200,
    BitA                                       = 0x0400,
    BitB                                       = 0x0800,
    BitC                                       = 0x1000,
    BitD                                       = 0x2000,
    BitE                                       = 0x4000,
    BitF                                       = 0x8000,
  }

  public interface IDsiCommand :
    IWritableValue<DsiNetworkCommands>,
    IUpdateValue
  {
    IDsiDriveNetworkIo Owner { get; }

    KindredData<DsiNetworkCommands> LastWritten { get; }
  }
}
