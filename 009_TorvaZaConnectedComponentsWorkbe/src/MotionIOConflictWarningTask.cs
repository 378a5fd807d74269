/*
 * Warns when two or more motion axes assign their drive-ready input or drive-enable output to the
 * same embedded I/O channel. The constructor asks the shell utilities service for the device's
 * embedded input and output channel numbers and keeps them in two fields. Execute collects, from
 * each assigned axis, the ports that are enabled and pass validation. CheckIOPortConflict then
 * groups them by channel and emits one warning per shared channel, with input warnings placed
 * before output warnings. The nested IOPort class carries a port number together with the labels
 * needed to describe the conflict and navigate to it.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    #region Assembly

    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800.Motion;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using Axis = SELDALOR.Micro800.Motion.CIPMotion.Axis;

    #endregion

    /// <summary>
    /// Class of Motion I/O Conflict warning task
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class MotionIOConflictWarningTask : MotionBuildTask
    {
        /// <summary>
        /// Input channels
        /// </summary>
        private ushort[] allInputChannels;

        /// <summary>
        /// Output channels
        /// </summary>
        private ushort[] allOutputChannels;

        /// <summary>
        /// Initializes a new instance of the MotionIOConflictWarningTask class.
        /// </summary>
        public MotionIOConflictWarningTask()
            : base()
        {
            // The channel lists are read once here, so Execute compares against the channels known
            // when the task was constructed.
            ICCWShellUtilities utilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            utilities.GetEmbeddedIOPorts(out this.allInputChannels, out this.allOutputChannels);
        }

        /// <summary>
        /// Execute the task, invalid Motion I/O Settings or parameters will be returned.
        /// </summary>
        /// <returns>Build error list for motion buildtask</returns>
        public override List<CCWBuildError> Execute()
        {
            // Returns null, not an empty list, when the device has no motion support.
            if (!this.IsMotionSupported())
            {
                return null;
            }

            List<CCWBuildError> results = new List<CCWBuildError>();

            // Drive-ready ports are checked only against input channels and drive-enable ports
            // only against output channels, so an input and an output with the same number never
            // count as a conflict.
            results.AddRange(this.CheckIOPortConflict(this.GetDriveReadyInputPorts(), this.allInputChannels, true));
            results.AddRange(this.CheckIOPortConflict(this.GetDriveEnableOutputPorts(), this.allOutputChannels, false));
            return results;
        }

        /// <summary>
        /// Check input/output port conflict
        /// </summary>
        /// <param name="ioPorts">I/O ports</param>
        /// <param name="ioChannels">I/O Channels</param>
        /// <param name="isInput">Is it input port</param>
        /// <returns>Conflict warnings</returns>
        private IEnumerable<CCWBuildError> CheckIOPortConflict(List<IOPort> ioPorts, ushort[] ioChannels, bool isInput)
        {
            List<CCWBuildError> results = new List<CCWBuildError>();
            // Only channels in ioChannels are examined. A port whose number is not in the device
            // list is never reported, and a channel listed twice would produce two warnings.
            foreach (ushort channel in ioChannels)
            {
                // FindAll gathers every port mapped to this channel; one port is normal use, and
                // two or more is a conflict.
                List<IOPort> list = ioPorts.FindAll((port) => port.Port == channel);
                if (list.Count > 1)
                {
                    MotionBuildError error = new MotionBuildError();
                    // The first conflicting port supplies the axis and node used for the error
                    // path, e.g. Motion\Axis1\General, so navigating opens that axis's page.
                    error.AxisName = list[0].AxisName;
                    error.NodeName = list[0].FeaturePageName;
                    error.Type = CCWBuildErrorType.BuildWarning;
                    error.Navigate += this.NavigateError;
                    error.ErrorPath = string.Format("{0}\\{1}\\{2}", "Motion", error.AxisName, error.NodeName);

                    string conflictAxisDescription = string.Empty;
                    // Joins each port as 'axis - label' with ', ' between entries. For example,
                    // ports on axes A and B that both have label L give 'A - L, B - L'.
                    for (int i = 0; i < list.Count; i++)
                    {
                        conflictAxisDescription += list[i].AxisName + " - " + list[i].Description;
                        if (i != list.Count - 1)
                        {
                            conflictAxisDescription += ", ";
                        }
                    }

                    string deviceChannelStr = string.Empty;
                    // isInput selects both the channel format and the message resource, which lets
                    // the same routine serve inputs and outputs.
                    if (isInput)
                    {
                        deviceChannelStr = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat, channel);
                        error.Description = string.Format(PresentationAndUIRes.MotionAxisInputConflictWarningMessage, deviceChannelStr, conflictAxisDescription);
                    }
                    else
                    {
                        deviceChannelStr = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceOutputStringFormat, channel);
                        error.Description = string.Format(PresentationAndUIRes.MotionAxisOutputConflictWarningMessage, deviceChannelStr, conflictAxisDescription);
                    }

                    results.Add(error);
                }
            }

            return results;
        }

        /// <summary>
        /// Get Drive ready input ports
        /// </summary>
        /// <returns>Drive ready input ports</returns>
        private List<IOPort> GetDriveReadyInputPorts()
        {
            List<IOPort> results = new List<IOPort>();
            foreach (Axis axis in CIPMotion.AssignedAxis)
            {
                // A port is collected only when the axis enables drive-ready and the validator
                // returns no message for that property, so ports with invalid settings never
                // appear as conflicts.
                if (axis.Pto.ServoReadyEn == UseSelection.Use && string.IsNullOrEmpty(DeviceConfigurationPresenterInterface.Motion.MotionValidators.Validate(axis.Pto, "DriveReadyInput")))
                {
                    // The caption is converted with GetFriendlyLabelName before it becomes the
                    // port's description in the warning text.
                    string internalPropertyName = DeviceConfigurationPresenterInterface.Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisGeneralDriveReadyInputCaption);
                    results.Add(new IOPort(axis.Pto.ServoReadyPort, internalPropertyName, axis.Name, PresentationAndUIRes.MotionAxisConfigNodeGeneral));
                }
            }

            return results;
        }

        /// <summary>
        /// Get Drive enable output ports
        /// </summary>
        /// <returns>Drive enable output ports</returns>
        private List<IOPort> GetDriveEnableOutputPorts()
        {
            List<IOPort> results = new List<IOPort>();
            foreach (Axis axis in CIPMotion.AssignedAxis)
            {
                // Applies the same filter as the input routine, here to the drive-enable output
                // setting and its port.
                if (axis.Pto.ServoOnEn == UseSelection.Use && string.IsNullOrEmpty(DeviceConfigurationPresenterInterface.Motion.MotionValidators.Validate(axis.Pto, "DriveEnableOutput")))
                {
                    string internalPropertyName = DeviceConfigurationPresenterInterface.Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisGeneralDriveEnableOutputCaption);
                    results.Add(new IOPort(axis.Pto.ServoOnPort, internalPropertyName, axis.Name, PresentationAndUIRes.MotionAxisConfigNodeGeneral));
                }
            }

            return results;
        }

        /// <summary>
        /// Class of IO port
        /// </summary>
        protected class IOPort
        {
            /// <summary>
            /// Gets or sets Port
            /// </summary>
            public ushort Port { get; set; }

            /// <summary>
            /// Gets or sets Description
            /// </summary>
            public string Description { get; set; }

            /// <summary>
            /// Gets or sets AxisName
            /// </summary>
            public string AxisName { get; set; }

            /// <summary>
            /// Gets or sets FeaturePageName
            /// </summary>
            public string FeaturePageName { get; set; }

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="port">ioport</param>
            /// <param name="name">internal property name</param>
            /// <param name="axisName">axis name</param>
            /// <param name="featurePageName">feature page name</param>
            public IOPort(ushort port, string name, string axisName, string featurePageName)
            {
                // The name argument is stored as Description; it is the label shown after the axis
                // name in the conflict message.
                this.Port = port;
                this.Description = name;
                this.AxisName = axisName;
                this.FeaturePageName = featurePageName;
            }
        }
    }
}
