/*
 * Changes a module's revision by removing the module from its slot in the device's universal port
 * configuration, then adding the target-revision module to the same slot. The target module comes
 * from the SuperTDB catalog. When the catalog returns its unknown-module placeholder, the target
 * is built from the IO module manager's description instead.
 */
using SELDALOR.Micro800.Globalization;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface 
{
    internal class UPDefaultChangeRevisionStrategy : IChangeRevisionStrategy
    {
        /// <summary>
        /// Removal comes first so the slot is empty for the add. The result is true whenever both
        /// calls return without throwing.
        /// </summary>
        public bool ChangeRevision(UPChangeRevisionRequest request)
        {
            RemoveSourceUPModule(request);
            AddTargetUPModule(request);
            return true;
        }

        private void AddTargetUPModule(UPChangeRevisionRequest request)
        {
            IUPModule targetUPModule = GetTargetUPModule(request);
            GetUniversalPortConfig().AddUPModule(request.Slot, targetUPModule, true, false);
        }

        private void RemoveSourceUPModule(UPChangeRevisionRequest request)
        {
            GetUniversalPortConfig().RemoveUPModule(request.Slot, true);
        }

        /// <summary>
        /// Virtual, so a subclass can supply the target module differently.
        /// </summary>
        protected virtual IUPModule GetTargetUPModule(UPChangeRevisionRequest request)
        {
            IUPModule retVal = SuperTDB.Instance.GetUPModule(request.VenderID, request.PhysicalID, request.TargetRevsion);

            // An ordinal compare against the localized unknown-module name detects the catalog's
            // placeholder, which triggers the fallback to the IO module manager.
            if (retVal.Name.Equals(PresentationAndUIRes.UPM2080Unknown, System.StringComparison.Ordinal))
                retVal = UPModuleConfig.FormatUPModule(IOModuleManager.Instance.GetIOModule(
                    request.VenderID,
                    request.PhysicalID,
                    request.TargetRevsion
                ));

            return retVal;
        }

        private UniversalPortConfig GetUniversalPortConfig()
        {
            return GetDeviceInfo().FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
        }

        /// <summary>
        /// Virtual, so a subclass can change which device the universal port configuration is
        /// looked up on.
        /// </summary>
        protected virtual IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfo.Instance;
        }
    }
}
