/*
 * Exposes the current control bar as a changing value, plus a default bar and calls that report a
 * button press or release together with a reference value.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  public interface IDsiControlBar : IReadableValue<IStdDrvControlBarInfo>, IChangingValue<IStdDrvControlBarInfo>
  {
    IDsiDriveNetworkIo Owner { get; }

    IStdDrvControlBarInfo DefaultControlBar { get; }

    ResponseMessage SetCommandButtonPressed(IStdDrvControlBarButtonInfo buttonPressed, DsiInternalValue reference);

    ResponseMessage SetCommandButtonReleased(IStdDrvControlBarButtonInfo buttonReleased, DsiInternalValue reference);
  }
}
