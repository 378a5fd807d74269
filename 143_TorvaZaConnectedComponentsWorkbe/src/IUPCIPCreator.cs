/*
 * Contract that tests a condition on an IUPModule and adds or removes the matching CIP object at a
 * given slot.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public interface IUPCIPCreator
    {
        bool VerifyCondition(IUPModule iUP);
        void AddCIPObject(IUPModule iUP, int slot);
        void RemoveCIPObject(IUPModule iUP, int slot);
    }


   
}
