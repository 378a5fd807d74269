/*
 * Letter codes alias descriptive names, except D (3) and DC_12_24 (4), which are distinct values.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public enum ControllerPowerSupplyType
  {
    DontCare = 0,
    B = 1, DC_24 = 1,
    A = 2, AC = 2,
    D = 3,
    DC_12_24 = 4
  }
}
