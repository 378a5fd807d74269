/*
 * Describes a peripheral removal by its OldPortNumber.
 */
namespace BRIROTO.StdDrive.DSI
{
  public interface IDsiDeletePeripheral : IDsiPortDisplaceInfo
  {
    int OldPortNumber { get; }
  }
}
