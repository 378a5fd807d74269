/*
 * Contract for adding and deleting the CIP entry for an IUPModule at a given slot.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public interface IUPCIPManager
    {
        void AddCIPUP(IUPModule upModule, int slot);

        void DeleteCIPUP(IUPModule iUP, int slot);
    }
}
