/*
 * Validates the remote LCD settings of a Micro800 device during a build and turns each problem
 * into a build error or warning. Execute returns null when the device has no remote LCD support.
 * Otherwise it checks the boot message time and text if a boot configuration object exists, and
 * the backlight time only in Interval mode. It then checks the LCD variables through
 * RemoteLCDValidator. Every message goes through LogError, which adds the remote LCD caption and
 * points navigation at "RemoteLCD".
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.RemoteLCD;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.LCDModule;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.RemoteLCD;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    [Export(typeof(ICCWBuildTask))]
    public class RemoteLCDBuildTask : Micro800BuildTask
    {
        public RemoteLCDBuildTask() : base()
        {
        }

        /// <summary>
        /// Execute current build task, and return the errors.
        /// </summary>
        /// <returns>Build errors.</returns>
        public override List<CCWBuildError> Execute()
        {
            if (!BuildTaskHelper.IsSupportRemoteLCD())
            {
                // Null rather than an empty list means this task adds nothing, and the build
                // manager skips null results.
                return null;
            }
            RemoteLCDBootMessageConfig remoteLcdBootMessageConfig =
                DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_RemoteLCDBootConfig, ushort.MaxValue)
                as RemoteLCDBootMessageConfig;
            List<CCWBuildError> results = new List<CCWBuildError>();

            if (remoteLcdBootMessageConfig != null)
            {
                string error;
                // Check Boot display time
                error = RemoteLCDValidator.ValidateBootMessageDisplayTime(remoteLcdBootMessageConfig.CBM_Time);
                // The validator reports success as null or an empty string; any other text becomes
                // an error entry.
                if (error != null && error != string.Empty)
                {
                    LogError(results, error, CCWBuildErrorType.Error);
                }
                // Check Boot display text
                error = RemoteLCDValidator.ValidateBootMessageText((RemoteLCD_CBM_FONT)remoteLcdBootMessageConfig.CBMFont, remoteLcdBootMessageConfig.BootMessage);
                if (error != null && error != string.Empty)
                {
                    LogError(results, error, CCWBuildErrorType.Error);
                }
            }

            RemoteLCDConfig remoteLcdObject = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_RemoteLCDConfig, ushort.MaxValue) 
                as RemoteLCDConfig;
            // The backlight time is checked only when the backlight mode is Interval; in other
            // modes its value is not validated.
            if ((remoteLcdObject != null) && (IsBacklightModeInterval(remoteLcdObject) == true))
            {
                // To check whether the backlight time is valid or not
                string error = string.Empty;
                error = RemoteLCDValidator.ValidateBacklightTime(remoteLcdObject.BacklightTime);
                if (!string.IsNullOrEmpty(error))
                {
                    LogError(results, error, CCWBuildErrorType.Error);
                }
            }
            
            // Check LCD read variables
            List<string> lcdReadVarErrMsgs = new List<string>();
            List<string> lcdReadVarWarniningMsgs = new List<string>();
            // Variable checks run even when neither config object is found, and produce both
            // errors and warnings.
            // The validator collects its messages in its own lists.
            bool hasChanges;
            // Clearing first means the Errors and Warnings read below hold only what
            // ValidateLCDVariables adds in this pass, not messages from an earlier call.
            RemoteLCDValidator.ClearErrorsAndWarnings();
            RemoteLCDValidator.ValidateLCDVariables(out hasChanges);
            lcdReadVarErrMsgs.AddRange(RemoteLCDValidator.Errors);
            lcdReadVarWarniningMsgs.AddRange(RemoteLCDValidator.Warnings);
            // Errors are logged before warnings, so in the result list all variable errors come
            // before all variable warnings.
            foreach (string err in lcdReadVarErrMsgs)
            {
                LogError(results, err, CCWBuildErrorType.Error);
            }

            foreach (string wng in lcdReadVarWarniningMsgs)
            {
                LogError(results, wng, CCWBuildErrorType.Warning);
            }
            return results;
        }

        private bool IsBacklightModeInterval(RemoteLCDConfig remoteLcdObject)
        {
            // The control word is masked with the backlight mode bits and cast straight to
            // BacklightMode with no shift, so other bits in the word do not change the result.
            ushort modeValue = (ushort)(remoteLcdObject.ControlWord & SuperTDBConstants.REMOTE_LCDCONTROLWORD_BACKLIGHTMODE_BITS);
            BacklightMode backlightMode = (BacklightMode)modeValue;
            return (backlightMode == BacklightMode.Interval);
        }

        private void LogError(List<CCWBuildError> results, string errorMsg, CCWBuildErrorType errorType)
        {
            // Each entry's Description is the caption, then ": ", then the message. ErrorPath is
            // always "RemoteLCD" and Navigate uses the base NavigateError handler, so every remote
            // LCD entry leads to the same place.
            Micro800BuildError error = new Micro800BuildError();
            error.Type = errorType;
            error.Description = PresentationAndUIRes.DeviceInfoTreeRemoteLCDCaption + ": " + errorMsg;
            error.Navigate += new System.EventHandler(this.NavigateError);
            error.ErrorPath = string.Format("{0}", "RemoteLCD");
            results.Add(error);
            return;
        }
    }
}
