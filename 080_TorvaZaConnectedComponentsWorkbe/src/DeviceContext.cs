/*
 * The members take implicit values from 0 upward, so Unknown is 0 and BELMEMEXDevice is 9.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public enum DeviceContext
  {
    Unknown,
    Micro800,
    PVc,
    UDC,
    BELMEMEX, Invalid, Micro800Device, PVPlusDevice, UDCDevice, BELMEMEXDevice
  }
}
