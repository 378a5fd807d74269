namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    #region Assemblies

    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Resources;
    using InfoModelBase;
    using Micro800DeviceDetailsDataModel;
    using Micro800DeviceDetailsMetadata;
    using SELDALOR.Micro800.Globalization;

    #endregion

    /// <summary>
    /// class of LCD build task
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class Micro810_LCDModuleBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Micro810_LCDModuleBuildTask() : base()
        {

        }

        /// <summary>
        /// Execute the task, invalid LCD settings or parameters will be returned.
        /// </summary>
        /// <returns>Build error list</returns>
        public override List<CCWBuildError> Execute()
        {
            if (!SuperTDB.Instance.IsMicro810)
            {
                // This task applies only to the Micro810; other controllers get null.
                return null;
            }

            List<CCWBuildError> results = new List<CCWBuildError>();

            // The backlight timeout is validated only when both the backlight and its timeout
            // option are enabled, so a bad value stays silent while the timeout is off.
            LCDObject lcd = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_LCDOBJ, PPICDConstants.TRUNC_NUM_VER1) as LCDObject;

            // If LCD BackLight On Time Out checkbox is checked and Back Light is checked, then check for timer out values
            if (lcd != null && lcd.Control.BACKON && lcd.Control.BACKTIME)
            {
                string error = DeviceConfigurationPresenterInterface.LCDModule.LCDModuleValidator.ValidateBacklightTime(lcd.BKTM);

                // Here a null result means valid; an empty string would still be logged as an
                // error.
                if (error != null)
                {
                    LogError(results, error, CCWBuildErrorType.BuildError);
                }
            }

            // Display variable checks apply only when the firmware major revision is at least the
            // Micro810 R7 level.
            if (DeviceInfo.Instance.Controller.FWOSRevision.MajorRev >= PPICDConstants.MICRO810_R7_MAJORVERSION)
            {
                List<string> languageErrors = new List<string>();

                List<string> customDisplayPropertyErrorCodes = new List<string>();

                DeviceConfigurationPresenterInterface.LCDModule.LCDModuleValidator.ValidateLCDVariables(ref languageErrors, ref customDisplayPropertyErrorCodes);

                foreach (string str in languageErrors)
                {
                    // Language problems block the build, while custom display property problems
                    // below are only warnings.
                    LogError(results, str, CCWBuildErrorType.BuildError);
                }

                foreach (string str in customDisplayPropertyErrorCodes)
                {
                    LogError(results, str, CCWBuildErrorType.BuildWarning);
                }
            }

            return results;
        }

        /// <summary>
        /// Log the build errors
        /// </summary>
        /// <param name="results">build results</param>
        /// <param name="errorMsg">error message</param>
        /// <param name="errorType">error type</param>
        private void LogError(List<CCWBuildError> results, string errorMsg, CCWBuildErrorType errorType)
        {
            Micro800BuildError error = new Micro800BuildError();

            error.Type = errorType;
            // Every message is prefixed with the LCD module caption so it reads clearly in the
            // shared build list.
            error.Description = PresentationAndUIRes.DeviceInfoTreeLCDModuleCaption + ": " + errorMsg;
            error.Navigate += this.NavigateError;
            error.ErrorPath = string.Format("{0}", "LCDModule");
            results.Add(error);
        }
    }
}
