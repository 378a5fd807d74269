/*
 * Validates the analog calibration settings of a controller's embedded I/O as one build task and
 * returns each invalid setting as a build error. Execute chooses the Micro820 or the Micro810 path
 * from the device flags. Each path finds the I/O configuration object, casts its data element to
 * the model-specific type and runs gain and offset validators on each calibration entry. Each
 * failing check is formatted with an embedded I/O caption and the entry's channel label, then
 * passed to LogError. LogError wraps the message in a build error that navigates to the EmbeddedIO
 * node, and all errors collect in the single list created by Execute.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    #region Assembly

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
    /// class of Embedded I/O build task
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class EmbeddedIOBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EmbeddedIOBuildTask() : base()
        {
        }

        /// <summary>
        /// Execute the task, invalid Embedded I/O settings or parameters will be returned.
        /// </summary>
        /// <returns>Build error list</returns>
        public override List<CCWBuildError> Execute()
        {
            // The list is created before the model check, so a controller that is neither Micro820
            // nor Micro810 gets an empty list rather than null.
            List<CCWBuildError> results = new List<CCWBuildError>();

            // Micro820 is tested first, and the Micro810 flag is consulted only when it is false,
            // so at most one path runs.
            if (SuperTDB.Instance.IsMicro820)
            {
                Execute820EmbeddedIOBuild(results);
            }
            else if (SuperTDB.Instance.IsMicro810)
            {
                Execute810EmbeddedIOBuild(results);
            }

            return results;
        }

        /// <summary>
        /// is called to perform and store embedded IO build for 810 controller
        /// </summary>
        /// <param name="results">storing the embedded IO errors</param>
        private void Execute810EmbeddedIOBuild(List<CCWBuildError> results)
        {
            IOObjectEmbedded emmeddedIOObj = null;
            EmbeddedIODataElement810 embeddedIODataElement = null;

            // Looks up the I/O configuration object by its GUID. The 'as' cast leaves ioConfigObj
            // null if the lookup returns nothing or another type, and the checks below are then
            // skipped without reporting anything.
            IOConfig ioConfigObj = DeviceInfo.Instance.FindObject(
            SuperTDBConstants.GUID_IOConfig,
            0xFFFF) as IOConfig;

            if (ioConfigObj != null)
            {
                emmeddedIOObj = ioConfigObj.EmbeddedIO;
                if (emmeddedIOObj != null)
                {
                    // The cast to the 810 data element yields null for any other element type, in
                    // which case no calibration is checked and no error is reported.
                    embeddedIODataElement = emmeddedIOObj.DataElement as EmbeddedIODataElement810;
                }
            }

            if (embeddedIODataElement != null)
            {
                // This zero-based counter is used only to label messages; for example, the third
                // entry is reported with the input caption followed by ' 2'.
                int inputCalibrationIndex = 0;

                foreach (InputCalibrationConfigurationElement inputCalib in embeddedIODataElement.InputCalibrations)
                {
                    string error;

                    // A non-empty string from the validator means the gain is invalid, while null
                    // or empty means it passed.
                    error = DeviceConfigurationPresenterInterface.EmbeddedIO.EmbeddedIOValidators.ValidateAnalogInputGain(inputCalib.Multiplier);
                    if (!string.IsNullOrEmpty(error))
                    {
                        // Builds the message from the format resource with three arguments: the
                        // embedded I/O tree caption, the channel label and the validator text.
                        error = string.Format(PresentationAndUIRes.BuildErrorMessageFormat, PresentationAndUIRes.DeviceInfoTreeEmbeddedIOCaption, PresentationAndUIRes.EmbeddedIOInputCaption + " " + inputCalibrationIndex, error);
                        LogError(results, error);
                    }

                    error = string.Empty;
                    // The offset is checked independently of the gain, so one calibration entry
                    // can add two errors.
                    error = DeviceConfigurationPresenterInterface.EmbeddedIO.EmbeddedIOValidators.ValidateAnalogInputOffset((sbyte)inputCalib.OffsetValue);
                    if (!string.IsNullOrEmpty(error))
                    {
                        error = string.Format(PresentationAndUIRes.BuildErrorMessageFormat, PresentationAndUIRes.DeviceInfoTreeEmbeddedIOCaption, PresentationAndUIRes.EmbeddedIOInputCaption + " " + inputCalibrationIndex, error);
                        LogError(results, error);
                    }

                    // The counter is incremented after both checks, so both messages for one entry
                    // share the same label.
                    inputCalibrationIndex++;
                }
            }
        }

        /// <summary>
        /// is called to perform and store embedded IO build for 820 controller
        /// </summary>
        /// <param name="results">storing the embedded IO errors</param>
        private void Execute820EmbeddedIOBuild(List<CCWBuildError> results)
        {
            IOObjectEmbedded emmeddedIOObj = null;
            EmbeddedIODataElement820 embeddedIODataElement = null;

            IOConfig ioConfigObj = DeviceInfo.Instance.FindObject(
            SuperTDBConstants.GUID_IOConfig,
            0xFFFF) as IOConfig;

            if (ioConfigObj != null)
            {
                emmeddedIOObj = ioConfigObj.EmbeddedIO;
                if (emmeddedIOObj != null)
                {
                    // This is the same lookup as the 810 path, but the element is cast to the 820
                    // data element; a mismatched element type skips all checks.
                    embeddedIODataElement = emmeddedIOObj.DataElement as EmbeddedIODataElement820;
                }
            }

            if (embeddedIODataElement != null)
            {
                int inputCalibrationIndex = 0;

                foreach (InputCalibrationConfigurationElement inputCalib in embeddedIODataElement.InputCalibrations)
                {
                    string error;

                    // Uses the 820 validator set. Messages here use the EmbeddedIOCaption
                    // resource, not the tree caption used by the 810 path.
                    error = DeviceConfigurationPresenterInterface.EmbeddedIO.EmbeddedIOValidators820.ValidateAnalogInputGain(inputCalib.Multiplier);
                    if (!string.IsNullOrEmpty(error))
                    {
                        error = string.Format(PresentationAndUIRes.BuildErrorMessageFormat, PresentationAndUIRes.EmbeddedIOCaption, PresentationAndUIRes.EmbeddedIOInputCaption + " " + inputCalibrationIndex, error);
                        LogError(results, error);
                    }

                    error = string.Empty;
                    error = DeviceConfigurationPresenterInterface.EmbeddedIO.EmbeddedIOValidators820.ValidateAnalogInputOffset((sbyte)inputCalib.OffsetValue);
                    if (!string.IsNullOrEmpty(error))
                    {
                        error = string.Format(PresentationAndUIRes.BuildErrorMessageFormat, PresentationAndUIRes.EmbeddedIOCaption, PresentationAndUIRes.EmbeddedIOInputCaption + " " + inputCalibrationIndex, error);
                        LogError(results, error);
                    }

                    inputCalibrationIndex++;
                }

                // Output entries get their own counter starting at 0, so 'input 0' and 'output 0'
                // can both appear in the results.
                int outputCalibrationIndex = 0;

                // Output calibrations are checked only when the collection exists and is
                // non-empty; the input loop above has no such guard.
                if (embeddedIODataElement.OutputCalibrations != null && embeddedIODataElement.OutputCalibrations.Count > 0)
                {
                    foreach (OutputCalibrationconfigurationElement outputCalib in embeddedIODataElement.OutputCalibrations)
                    {
                        string error;

                        // Output entries go through the same gain and offset validator methods as
                        // inputs, with the output caption in the label.
                        error = DeviceConfigurationPresenterInterface.EmbeddedIO.EmbeddedIOValidators820.ValidateAnalogInputGain(outputCalib.Multiplier);
                        if (!string.IsNullOrEmpty(error))
                        {
                            error = string.Format(PresentationAndUIRes.BuildErrorMessageFormat, PresentationAndUIRes.EmbeddedIOCaption, PresentationAndUIRes.EmbeddedIOOutputCaption + " " + outputCalibrationIndex, error);
                            LogError(results, error);
                        }

                        error = string.Empty;
                        error = DeviceConfigurationPresenterInterface.EmbeddedIO.EmbeddedIOValidators820.ValidateAnalogInputOffset((sbyte)outputCalib.OffsetValue);
                        if (!string.IsNullOrEmpty(error))
                        {
                            error = string.Format(PresentationAndUIRes.BuildErrorMessageFormat, PresentationAndUIRes.EmbeddedIOCaption, PresentationAndUIRes.EmbeddedIOOutputCaption + " " + outputCalibrationIndex, error);
                            LogError(results, error);
                        }

                        outputCalibrationIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Log the build errors
        /// </summary>
        /// <param name="results">build results</param>
        /// <param name="errorMsg">error message</param>
        private void LogError(List<CCWBuildError> results, string errorMsg)
        {
            // Each call adds exactly one error of type BuildError. Its path is 'EmbeddedIO', and
            // its Navigate event is handled by the inherited NavigateError.
            Micro800BuildError error = new Micro800BuildError();

            error.Type = CCWBuildErrorType.BuildError;
            error.Description = errorMsg;
            error.Navigate += this.NavigateError;
            error.ErrorPath = string.Format("{0}", "EmbeddedIO");
            results.Add(error);
        }
    }
}
