/*
 * Describes an addable peripheral by id, image and names; ValidAdds lists its possible adds, each
 * with its NewPortNumber.
 */
using System.Collections.Generic;
using System.Drawing;

namespace BRIROTO.StdDrive.DSI
{
  public interface IDsiAddPeripheral : IDsiPortDisplaceInfo
  {
    int NewPortNumber { get; }
  }

  public interface IDsiAddPeripheralInfo
  {
    DsiId DeviceId { get; }

    Image Image { get; }

    string Name { get; }

    string GroupName { get; }

    IEnumerable<IDsiAddPeripheral> ValidAdds { get; }
  }
}
