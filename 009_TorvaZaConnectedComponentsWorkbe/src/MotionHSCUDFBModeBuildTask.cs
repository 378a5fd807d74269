using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// Exported through MEF so CCWBuildManager picks it up without being registered anywhere.
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class MotionHSCUDFBModeBuildTask : MotionBuildTask
    {
        /// <summary>
        /// Explicit UDFB name for encoder feedback.
        /// </summary>
        private const string EXPLICITUDFBName1 = "RA_EncoderFDBK";
        /// <summary>
        /// Explicit UDFB name for servo feedback.
        /// </summary>
        private const string EXPLICITUDFBName2 = "RA_ServoFDBK";

        /// <summary>
        /// Gets DeviceInfo object.
        /// </summary>
        private IDeviceInfo DeviceInfoInstance
        {
            get
            {
                // Resolved once per task instance; tests can override GetDeviceInfoInstance to
                // supply a different device.
                if (deviceInfoInstance_ == null)
                {
                    deviceInfoInstance_ = GetDeviceInfoInstance();
                }
                return deviceInfoInstance_;
            }
        }

        private IDeviceInfo deviceInfoInstance_;

        /// <summary>
        /// Decide whether one or more explicit UDFBs might be used and return warning for this case.
        /// </summary>
        /// <returns>Error lists</returns>
        public override List<CCWBuildError> Execute()
        {
            // Returns null rather than an empty list so the task counts as not applicable on
            // devices without feedback motion.
            if (!IsFBMotionSupported())
            {
                return null;
            }

            CIPFBMotion motionSettingsObject = DeviceInfoInstance.FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
            // Nothing to warn about unless at least one feedback axis is configured.
            if (motionSettingsObject == null || !motionSettingsObject.ConfiguredFBAxis.Any())
            {
                return null;
            }

            List<CCWBuildError> results = new List<CCWBuildError>();
            // Names are upper-cased, presumably so IsExplicitUDFBConfig can match them regardless
            // of case; the warning text still uses the original spelling.
            ExplicitUDFBName = new List<string>() { EXPLICITUDFBName1.ToUpper(), EXPLICITUDFBName2.ToUpper() };
            List<string> explictUDFBs = new List<string>();
            if (!IsExplicitUDFBConfig(explictUDFBs))
            {
                return results;
            }
            if (!explictUDFBs.Any())
            {
                return results;
            }
            // A single warning is raised however many of the explicit blocks are found.
            results.Add(new CCWBuildError
            {
                Type = CCWBuildErrorType.Warning,
                FeatureCategory = SuperTDBConstants.CAT_UPInstance,
                Description = string.Format(PresentationAndUIRes.HSCExplictFuntionBlocksUsedWarningMessage, EXPLICITUDFBName1, EXPLICITUDFBName2)
            });
            return results;
        }

        /// <summary>
        /// Retrieves device info instance.
        /// </summary>
        /// <returns>Current device info instance.</returns>
        protected virtual IDeviceInfo GetDeviceInfoInstance()
        {
            return DeviceInfo.Instance;
        }

        /// <summary>
        /// Retrieves whether motion is configured or not.
        /// </summary>
        /// <returns>Motion is configured or not.</returns>
        protected virtual bool IsFBMotionSupported()
        {
            // HSC UDFB's are being used with motion configuration
            return IsFeedbackMotionSupported();
        }
    }
}
