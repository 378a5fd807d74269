using ModelDeviceInfoState = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.DeviceInfoState;
using ModelRmdMode = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.RmdMode;
using ControllerMgr = SELDALOR.Micro800Controller.ConnectedController;

namespace SELDALOR.RunModeDownload
{
    internal class RmdStatusQuerier : IRmdStatusQuerier
    {
        /// <summary>
        /// Bound to the singletons at construction, so every querier shares the same mode and
        /// flags.
        /// </summary>
        private IRmdModeManager _rmdModeMgr = RmdModeManager.Instance;
        private IRmdOperationMonitor _rmdOperationMonitor = RmdOperationMonitor.Instance;

        /// <summary>
        /// Captured once when the querier is created. A device change after that is not picked up
        /// by this instance.
        /// </summary>
        private TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.IDeviceInfo _deviceInfo = RmdUtilities.GetDeviceInfo();

        public RmdStatusQuerier()
        {
        }

        //
        // Summary:
        //     Gets the current run mode of the active controller.
        //
        // Returns:
        //     Will return RmdMode of the active device
        public ModelRmdMode GetCurrentMode()
        {
            return _rmdModeMgr.GetMode();
        }

        //
        // Summary:
        //     Determine whether the developer edition is active.
        //
        // Returns:
        //     true if the developer edition is active.
        public bool IsDeveloperEdition()
        {
            return RmdUtilities.IsDeveloperEdition;
        }

        //
        // Summary:
        //     Determine whether or not we are in run mode or testing logic in run mode.
        //
        // Returns:
        //     true if the current mode is Run or TestLogic.
        public bool IsInRmd()
        {
            // Calls GetMode twice, so a concurrent change between the two reads can give a mixed
            // result.
            return (GetCurrentMode() == ModelRmdMode.Run || GetCurrentMode() == ModelRmdMode.TestLogic);
        }

        //
        // Summary:
        //     Determine whether or not Run mode is supported on active device.
        //
        // Returns:
        //     true if Rmc Mode is supported on active device.
        public bool IsRmcSupported()
        {
            //only enabled for developer editions
            if (!RmdUtilities.IsDeveloperEdition)
            {
                return false;
            }

            if (!RmdUtilities.IsRmdFeatureExistingInDevice(_deviceInfo))
            {
                return false;
            }

            return true;
        }

        //
        // Summary:
        //     Determine whether or not Run mode menus and commands should be enabled.
        //      DO NOT execute menu commands when this method returns false
        //
        // Returns:
        //     true if Run mode Commands and Menus should be enabled
        public bool IsRmcUiEnabled()
        {
            // Checks run from cheapest to most specific. Any controller activity, whether
            // building, downloading, uploading or online changing, disables the run-mode UI.
            if (!IsRmcSupported())
            {
                return false;
            }
            if (!ControllerMgr.Instance.IsMicro800Context())
            {
                return false;
            }

            // The device info must be fully synchronized. Any other state disables the commands.
            if (_deviceInfo.CurrentDeviceInfoState != ModelDeviceInfoState.Synchronized)
            {
                return false;
            }

            if (ControllerMgr.Instance.Building)
            {
                return false;
            }

            if (ControllerMgr.Instance.Downloading)
            {
                return false;
            }

            if (ControllerMgr.Instance.Uploading)
            {
                return false;
            }

            if (ControllerMgr.Instance.OnlineChanging)
            {
                return false;
            }

            return true;
        }

        //
        // Summary:
        //     Determine whether the device is online
        public bool IsOnline()
        {
            return RmdUtilities.IsOnline();
        }

        //
        // Summary:
        //     Determine whether Rmc is available.
        //      DO NOT execute Rmc commands when this method returns false
        //
        // Returns:
        //     true if runmode commands, including "Accept changes", "Cancel changes" and "Test changes", are available.
        public bool IsRmcAvailable()
        {
            return RmdUtilities.IsRmcAvailable();
        }

        public bool IsTestLogicAvailable()
        {
            // Three conditions must all hold: the controller is in run mode or test logic, the UI
            // is enabled, and there is something to test. That last condition means a stale build,
            // untested changes or uncommitted changes. For example, an up-to-date build with both
            // flags false gives false.
            return IsInRmd() &&
                   IsRmcUiEnabled() &&
                   (!RmdUtilities.IsCompilationUpToDate() || RmdOperationMonitor.Instance.HasUntestChangesInRmc || RmdOperationMonitor.Instance.HasUncommittedChangesInRmc);
        }

        //
        // Summary:
        //     Determine whether "Accept changes" is available
        //
        // Returns:
        //     true if "Accept changes" is available, false if "Accept changes" is unavailable.
        public bool IsAcceptAvailable()
        {
            // Accept and Cancel use the same rule: they are offered only while testing logic.
            return IsInTestLogic() && IsRmcUiEnabled();
        }

        //
        // Summary:
        //     Determine whether "Cancel changes" is available
        //
        // Returns:
        //     true if "Cancel changes" is available, false if "Cancel changes" is unavailable.
        public bool IsCannelAvaliabe()
        {
            return IsInTestLogic() && IsRmcUiEnabled();
        }

        public bool IsInTestLogic()
        {
            return GetCurrentMode() == ModelRmdMode.TestLogic;
        }

        //
        // Summary:
        //     Determine whether to uploador download when enter Rmc.
        //
        // Returns:
        //     true if need to upload to PC or download to device, false if not.
        public bool IsExecuteUploadDownloadByEnterRmc()
        {
            return _rmdOperationMonitor.IsExecuteUploadDownlodByEnterRmc;
        }

        //
        // Summary:
        //     Determine whether to "Accept changes" or "Cancel changes" is executed.
        //
        // Returns:
        //     true if "Accept changes" or "Cancel changes" is intialized, false if not.
        public bool IsExecutingZalveliaAcceptCancel()
        {
            return _rmdOperationMonitor.IsExecutingZalveliaAcceptCancel;
        }
    }
}
