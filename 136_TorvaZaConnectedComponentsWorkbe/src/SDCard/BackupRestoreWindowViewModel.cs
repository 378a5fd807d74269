/*
 * Extends the SD card view model with availability checks for whole-controller backup and restore,
 * plus a status caption for the backup/restore window. On Micro820 and Micro810 the button states
 * follow the inherited action flags alone. On other controllers they also need
 * IsBackupRestoreSupported, which uploads the universal port configuration, may wait for the first
 * module to be recognized, and needs a memory module to be present. Each system status change
 * re-raises notifications for both button flags and the caption, so bindings re-evaluate them and
 * may repeat those controller uploads.
 */
using System;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using System.Threading;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard
{
    public class BackupRestoreWindowViewModel : SDCardViewModel
    {
        public bool IsBackupWholeButtonAvailable
        {
            get
            {
                if (SuperTDB.Instance.IsMicro820 || SuperTDB.Instance.IsMicro810)
                {
                    return IsBackupWholeActionAvailable;
                }
                else
                {
                    return IsBackupWholeActionAvailable && IsBackupRestoreSupported();
                }
            }
        }

        public bool IsRestoreWholeButtonAvailable
        {
            get
            {
                if (SuperTDB.Instance.IsMicro820 || SuperTDB.Instance.IsMicro810)
                {
                    return IsRestoreWholeActionAvailable;
                }
                else
                {
                    return IsRestoreWholeActionAvailable && IsBackupRestoreSupported();
                }
            }
        }

        public string MemoryModuleStatusCaption
        {
            get
            {
                if (!IsOnline)
                {
                    return string.Empty;
                }
                // Checks run in order and the first match picks the message. The order is: offline
                // gives empty text, then missing RTC, missing card, unsupported module on other
                // models, fault, and not in program mode.
                if (IsOnline && !IsRTCAvailable)
                {
                    return PresentationAndUIRes.MemoryModuleNotPresentInformationMessage;
                }
                else if (!IsMemoryCardPresent)
                {
                    return PresentationAndUIRes.MemoryCardNotPresentInformationMessage;
                }
                else if (!(SuperTDB.Instance.IsMicro810 || SuperTDB.Instance.IsMicro820) && !IsBackupRestoreSupported())
                {
                    return PresentationAndUIRes.MemoryModuleNotPresentInformationMessage;
                }
                else if (IsFaulted)
                {
                    return PresentationAndUIRes.MemoryModuleBackupRestoreFaultMessage;
                }
                else if (!IsProgramMode)
                {
                    return PresentationAndUIRes.MemoryModuleBackupRestoreProgramModeMessage;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Each read creates a fresh RealTimeClock and uploads it from the controller ad hoc, so
        /// every evaluation of the caption costs a controller round trip.
        /// </summary>
        private bool IsRTCAvailable
        {
            get
            {
                RealTimeClock rtcObject = new RealTimeClock();
                DeviceInfo.AdHocUploadCIPObject(rtcObject);
                return rtcObject.RTCPresent;
            }
        }

        protected override void OnSystemStatusObjectChanged(EventArgs e)
        {
            base.OnSystemStatusObjectChanged(e);
            NotifyPropertyChanged("IsBackupWholeButtonAvailable");
            NotifyPropertyChanged("IsRestoreWholeButtonAvailable");
            NotifyPropertyChanged("MemoryModuleStatusCaption");
        }

        /// <summary>
        /// While the first module's name resolves to the unknown text, the config is re-uploaded up
        /// to 11 more times with a 100 ms sleep before each, blocking the caller for about 1.1
        /// seconds at most. The method then returns false if any upload fails, the UP config model
        /// is absent, the module ID is the invalid ID, or a Micro870 reports the MEMBAK_RTC module.
        /// Otherwise it returns whether a memory module is present.
        /// </summary>
        private bool IsBackupRestoreSupported()
        {
            UniversalPortConfig upConfigModel = DeviceInfo.Instance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            UPAutoConfig upConfigObject = GetUploadUpConfigObject();
            if (upConfigObject == null)
            {
                return false;
            }

            UPModuleConfig upModuleConfig = upConfigObject.Modules[0];
            // A null name from the IO module manager is treated as the unknown text, so the retry
            // loop runs for it too.
            string moduleName = SELDALOR.IOFramework.IOModuleManager.Instance.GetIOModuleName(upModuleConfig.ModuleID, upModuleConfig.VendorID, upModuleConfig.Revision) ??
                                                                        PresentationAndUIRes.UPM2080Unknown;
            for (int count = 0; moduleName.Equals(PresentationAndUIRes.UPM2080Unknown, StringComparison.Ordinal) && count <= 10; count++)
            {
                Thread.Sleep(100);
                upConfigObject = GetUploadUpConfigObject();
                if (upConfigObject == null)
                {
                    return false;
                }
                upModuleConfig = upConfigObject.Modules[0];
                moduleName = SELDALOR.IOFramework.IOModuleManager.Instance.GetIOModuleName(upModuleConfig.ModuleID, upModuleConfig.VendorID, upModuleConfig.Revision) ??
                                                                         PresentationAndUIRes.UPM2080Unknown;
            }

            // The UP config model looked up in DeviceInfo is only checked for presence, and only
            // after the retries have finished.
            if (upConfigModel == null)
            {
                return false;
            }

            if (upConfigObject.Modules[0].ModuleID == PPICDConstants.InvalidUpModuleId)
            {
                return false;
            }

            // On Micro870 this module ID rules out backup and restore, even if a memory module is
            // reported.
            if (DeviceInfo.Instance.Controller.IsMicro870() && upConfigObject.Modules[0].ModuleID == PPICDConstants.UPM_2080_MEMBAK_RTC)
            {
                return false;
            }

            return MemoryModule.MemoryModulePresent ? true : false;
        }

        /// <summary>
        /// Returns null when offline or when the ad hoc upload reports failure, and
        /// IsBackupRestoreSupported treats null as unsupported.
        /// </summary>
        private UPAutoConfig GetUploadUpConfigObject()
        {
            var upConfig = new UPAutoConfig();
            if (IsOnline && DeviceInfo.AdHocUploadCIPObject(upConfig))
            {
                return upConfig;
            }
            return null;
        }
    }
}
