/*
 * Handles memory-module plug-in events. For a module whose physical ID marks it as a memory
 * module, removal clears the memory-module data from both the system status object and the memory
 * module object held in device info. Adding such a module does nothing.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    internal class UPMemoryModuleCIPCreator : IUPCIPCreator
    {
        public bool VerifyCondition(IUPModule upModule)
        {
            // The physical ID is narrowed to ushort before the check.
            return PPICDConstants.IsUPMMOrMMRTC((ushort)upModule.PhysicalID);
        }

        public void AddCIPObject(IUPModule upModule, int slot)
        {
            
        }

        public void RemoveCIPObject(IUPModule upModule, int slot)
        {
            if (VerifyCondition(upModule))
            {
                // The status data is cleared before the module data. Each step looks up its object
                // in device info and is skipped when that object is absent.
                ClearSystemStatus();
                ClearMemoryModule();
            }
        }

        private void ClearMemoryModule()
        {
            var memoryModule = GetDeviceInfo().FindObject<MemoryModule>(SuperTDBConstants.GUID_MemoryModule);
            if (memoryModule != null)
            {
                memoryModule.ClearMMData();
            }
        }

        private void ClearSystemStatus()
        {
            var systemStatus = GetDeviceInfo().FindObject<SystemStatus>(SuperTDBConstants.GUID_StatusFile);
            if (systemStatus != null)
            {
                systemStatus.ClearDataForMM();
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply a different IDeviceInfo in place of the shared
        /// singleton.
        /// </summary>
        protected virtual IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfo.Instance;
        }
    }
}
