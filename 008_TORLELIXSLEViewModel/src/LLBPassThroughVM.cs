/*
 * Builds an LLB pass-through block from the LLB definition for PassThroughFunctionType plus the
 * active device's catalog ID and firmware revision, and deletes the block once a connect-line
 * deletion leaves it with no input or output lines.
 */
using TORLELIX.SLE.Interfaces;
using TORLELIX.ServicesProvider;

namespace TORLELIX.SLE.ViewModel
{
    public class LLBPassThroughVM : LLBFunctionBlockVM
    {
        private const byte PassThroughFunctionType = 4;

        private static ISLEDataManager SLEDataMgr
        {
            get
            {
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager;
            }
        }

        /// <summary>
        /// Active device metadata must be loaded, since its properties are read while building the
        /// toolbox data.
        /// </summary>
        public LLBPassThroughVM(int instanceID, VMBase parent) : 
            base(new ToolboxItemData(VMBase.BELMEMEXActiveDeviceMetaData.CatalogId,VMBase.BELMEMEXActiveDeviceMetaData.BelmemexFWRevision,
                                     VMBase.FunctionDefs.GetLLBDefinition(PassThroughFunctionType)),
                                     instanceID, parent)
        {
        }

        /// <summary>
        /// Ignores senders that are not ConnectLineVM and lines touching other blocks; both line
        /// lists must already be empty when this runs for Delete to be called.
        /// </summary>
        public void OnConnectLineDelete(VMBase sender)
        {
            ConnectLineVM vm = sender as ConnectLineVM;
            if (vm != null)
            {
                if (vm.VMOutput.VMParent.VMID == VMID || vm.VMInput.VMParent.VMID == VMID)
                {
                    if (OutputLines.Count == 0 && InputLines.Count == 0)
                    {
                        Delete();
                    }
                }
            }
        }
    }
}
