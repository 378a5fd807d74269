using System;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using IO = SELDALOR.IOFramework;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// Build task helper
    /// </summary>
    static class BuildTaskHelper
    {
        /// <summary>
        /// Navigate to the source of a build error.
        /// </summary>
        /// <param name="error">CCW build error.</param>
        internal static void NavigateError(CCWBuildError error)
        {
            // A null error is ignored. Command-based errors take priority over ErrorPath.
            if (null == error)
            {
                return ;
            }
            if (error is BuildErrorNavigationViaCommand)
            {
                BuildErrorNavigationViaCommand errorCommand = error as BuildErrorNavigationViaCommand;
                CommandNavigator.NavigateTo(errorCommand.CommandName, errorCommand.CommandID);
            }
            else if (!string.IsNullOrEmpty(error.ErrorPath))
            {
                // When the error has no command, ErrorPath selects the feature page. The change is
                // tagged with InitiatorBuildTask to record who started it.
                DeviceConfigurationPresenterInterface.SelectionPresenter.Instance.ChangeValue(DeviceConfigurationPresenterInterface.SelectionPresenter.Instance.FeatureSelectionProp, error.ErrorPath, DeviceConfigurationPresenterInterface.SelectionPresenter.InitiatorBuildTask);
            }
        }

        /// <summary>
        /// Gets the CIP object
        /// </summary>
        internal static CIPObject GetCIPObject(Guid guid)
        {
            return DeviceInfo.Instance.FindObject<CIPObject>(guid);
        }

        /// <summary>
        /// Gets the CIP object
        /// </summary>
        internal static ICIPConfigObject GetCIPObject(Guid guid, ushort instance)
        {
            // Unlike the overload above, this one looks the object up by instance number as well
            // as by guid.
            return DeviceInfo.Instance.FindObject(guid, instance);
        }

        /// <summary>
        /// Open Micro800 Tool Window
        /// </summary>
        internal static void OpenMicro800ToolWindow()
        {
            // If the shell utilities service is not available, nothing happens.
            ICCWShellUtilities ccwShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (ccwShellUtilities != null)
            {
                ccwShellUtilities.BringUpMicro800ToolWindow();
            }
        }

        internal static bool IsMotionSupported()
        {
            return SuperTDB.Instance.IsMotionSupported;
        }

        internal static bool IsFeedbackMotionSupported()
        {
            return SuperTDB.Instance.IsFeedbackMotionSupported;
        }

        /// <summary>
        /// whether the expansion I/O is support in 
        /// </summary>
        /// <returns></returns>
        internal static bool IsSupportExpModule()
        {
            return SuperTDB.Instance.IsMicro850;
        }

        /// <summary>
        /// whether the UPM is support in 
        /// </summary>
        /// <returns></returns>
        internal static bool IsSupportUPModule()
        {
            return (!SuperTDB.Instance.IsMicro810);
        }

        /// <summary>
        /// whether support Modbus Operations in current device
        /// </summary>
        /// <returns></returns>
        internal static bool IsSupportModbusMapping()
        {
            return (!SuperTDB.Instance.IsMicro810);
        }

        /// <summary>
        /// whether support tcpip in 
        /// </summary>
        /// <returns></returns>
        internal static bool IsSupportTCPIP()
        {
            return SuperTDB.Instance.IsMicro850 || SuperTDB.Instance.IsMicro820;
        }

        /// <summary>
        /// whether support trim port or TCPIP in 
        /// </summary>
        /// <returns></returns>
        internal static bool IsTrimportSupported()
        {
            return (!SuperTDB.Instance.IsMicro810);
        }

        /// <summary>
        /// whether support serial port in 
        /// </summary>
        /// <returns></returns>
        internal static bool IsSerialPortSupported()
        {
            return (!SuperTDB.Instance.IsMicro810);
        }

        /// <summary>
        /// Checks whether Datalog is supported
        /// </summary>
        /// <returns></returns>
        internal static bool IsSupportDatalog()
        {
            return SuperTDB.Instance.IsDatalogSupported;
        }

        /// <summary>
        /// Checks whether Recipe is supported
        /// </summary>
        /// <returns></returns>
        internal static bool IsSupportRecipe()
        {
            return SuperTDB.Instance.IsRecipeSupported;
        }

        /// <summary>
        /// Checks whether RemoteLCD is supported
        /// </summary>
        /// <returns>true if it is supported else false</returns>
        internal static bool IsSupportRemoteLCD()
        {
            return SuperTDB.Instance.IsRemoteLCDSupported;
        }

        /// <summary>
        /// whether support data protection in
        /// </summary>
        /// <returns></returns>
        internal static bool IsSupportDataProtection()
        {
            // Data protection needs a firmware major revision of at least R7_MAJORVERSION, and the
            // device must be a Micro850 or a Micro830. Both conditions must hold.
            return DeviceInfo.Instance.Controller.FWOSRevision.MajorRev >= PPICDConstants.R7_MAJORVERSION
                 && (SuperTDB.Instance.IsMicro850 || SuperTDB.Instance.IsMicro830);
        }

        /// <summary>
        /// Get IO module manager.
        /// </summary>
        /// <returns></returns>
        internal static IO.IIOModuleManager GetIOModuleManager()
        {
            // This is a direct cast, so a provider of a different type throws an exception instead
            // of returning null.
            IO.IModuleKeeper moduleKeeper = (IO.IModuleKeeper)CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_IOModuleKeeper);
            if (null == moduleKeeper)
            {
                return null;
            }
            return moduleKeeper.IOModuleMgr;
        }

        /// <summary>
        /// Get Bridge Manager
        /// </summary>
        /// <returns></returns>
        internal static ICCWBridgeManager GetBridgeManager()
        {
            return CCWSingleton.Instance.GetCCWBridgeManager();
        }

        /// <summary>
        /// Get the number of NEO module
        /// </summary>
        /// <returns></returns>
        internal static int GetNEONum()
        {
            return DeviceInfo.Instance.Controller.NumberOfNeos;
        }
        internal static int GetUPMNum()
        {
            return DeviceInfo.Instance.Controller.NumberOfUPMs;
        }

        /// <summary>
        /// Check whether compatible UPM module
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        internal static bool IsCompatibleUPM(ushort moduleId, ushort vendorId, ushort revision)
        {
            // Modules known to SuperTDB must also be valid for the current firmware. Unknown
            // modules fall back to the module pack check.
            if (SuperTDB.Instance.IsSupportedUPM(vendorId, moduleId, revision))
            {
                if (SuperTDB.Instance.IsValidUPModuleForFWOS(vendorId, moduleId, revision))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return IsSupportedUpmByMsp(moduleId, vendorId, revision);
            }
        }

        /// <summary>
        /// Check whether supported UPM module by current IO Module Pack(MSP).
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        internal static bool IsSupportedUpmByMsp(ushort moduleId, ushort vendorId, ushort revision)
        {
            // If there is no module manager, the module counts as unsupported.
            bool isSupported = false;
            IO.IIOModuleManager moduleManager = GetIOModuleManager();
            if (null != moduleManager)
            {
                // The two zero arguments are passed as fixed values, and only module, vendor and
                // revision vary.
                isSupported = moduleManager.IsModuleSupported(moduleId, vendorId, 0, 0, revision);
            }
            return isSupported;
        }
    }
}
