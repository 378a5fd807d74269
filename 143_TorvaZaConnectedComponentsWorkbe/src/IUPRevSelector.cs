/*
 * Contract that chooses an IUPModule, from vendor and physical IDs when adding, or from an
 * existing module when discovering.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public interface IUPRevSelector
    {
        IUPModule GetSuitableUPModuleForAdd(UInt16 venderId, UInt16 physicalId);
        IUPModule GetSituableUPModuleForDiscover(IUPModule upModule);
    }
}
