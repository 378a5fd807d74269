/*
 * Lists four reconnect results, numbered 0 to 3.
 */
namespace BRIROTO.StdDrive.DSI
{
  public enum DsiReconnectType
  {
    ExactMatch = 0,
    PeripheralChanged = 1,
    Incompatible = 2,
    ReconnectAborted = 3
  }
}
