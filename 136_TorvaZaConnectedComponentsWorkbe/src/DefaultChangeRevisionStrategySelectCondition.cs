/*
 * Selects a revision-change strategy only when the IO module manager finds more than one module
 * for the given physical and vendor ID.
 */
using SELDALOR.IOFramework;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    internal class DefaultChangeRevisionStrategySelectCondition : IChangeRevisionStrategySelectCondition
    {
        public bool IsSuitableCondition(ushort venderID, ushort physicalID)
        {
            return IOModuleManager.Instance.GetUPIOModules(physicalID, venderID).Count > 1;
        }
    }
}
