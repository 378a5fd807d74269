/*
 * An LLA block built from the LLA definition with unique ID 4, together with the active device's
 * catalog ID and firmware revision. OnConnectLineDelete deletes the block once a line touching it
 * has been removed and no input or output lines remain.
 */
using System;
using TORLELIX.ModelInterface;
using TORLELIX.ServicesProvider;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class LLAPassThroughVM : LLAFunctionBlockVM
    {
        private const byte PassThroughUniqueID = 4;

        public LLAPassThroughVM(int instanceID, VMBase parent)
            : base(new ToolboxItemData(VMBase.BELMEMEXActiveDeviceMetaData.CatalogId, 
                                       VMBase.BELMEMEXActiveDeviceMetaData.BelmemexFWRevision, 
                                       VMBase.FunctionDefs.GetLLADefinition(PassThroughUniqueID)), 
                    instanceID, parent)
        {
        }

        public int Index { get; set; }

        /// <summary>
        /// Looked up from the service provider on every read; the as cast yields null if the
        /// registered service is not an ISLEDataManager.
        /// </summary>
        private static ISLEDataManager SLEDataMgr
        {
            get
            {
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager;
            }
        }

        /// <summary>
        /// Only a ConnectLineVM whose input or output pin belongs to this block can trigger
        /// deletion, and only when both line collections are empty.
        /// </summary>
        public void OnConnectLineDelete(VMBase sender)
        {
            ConnectLineVM connectLineVM = sender as ConnectLineVM;
            if (connectLineVM != null)
            {
                if (connectLineVM.VMOutput.VMParent.VMID == VMID || connectLineVM.VMInput.VMParent.VMID == VMID)
                {
                    if (OutputLines.Count == 0 && InputLines.Count == 0)
                    {
                        this.Delete();
                    }
                }
            }
        }
    }
}
