/*
 * Checks the FB motion axis configuration during a build and turns each validator message into a
 * build error that can be navigated to. The constructor builds a fixed list of page/property pairs
 * once. Execute then checks whether FB motion is supported and runs every configured axis against
 * each pair. Device info is fetched lazily and cached. Each error carries a path built from
 * "Motion", the axis name and the feature page, which the Navigate handler receives.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// The MEF export lets the task be discovered through ICCWBuildTask.
    /// </summary>
    [Export(typeof (ICCWBuildTask))]
    public class MotionFBAxisConfigValidationTask : MotionBuildTask
    {
        private IDeviceInfo deviceInfoInstance_;
        /// <summary>
        /// The first access calls GetDeviceInfoInstance and caches the result. If that result is
        /// null, the next access asks again.
        /// </summary>
        private IDeviceInfo DeviceInfoInstance
        {
            get { return deviceInfoInstance_ ?? (deviceInfoInstance_ = GetDeviceInfoInstance()); }
        }
        /// <summary>
        /// This initial empty list is replaced by Initialize in the constructor.
        /// </summary>
        private List<MotionConfigItem> fbAxisConfigItems_ = new List<MotionConfigItem>();
        public MotionFBAxisConfigValidationTask()
        {
            Initialize();
        }

        public override List<CCWBuildError> Execute()
        {
            List<CCWBuildError> errorList = new List<CCWBuildError>();
            // When FB motion is unsupported, Execute returns an empty list and validates nothing.
            if (IsFBMotionSupported())
            {
                errorList.AddRange(BuildFBMotionConfiguration());
            }
            return errorList;
        }

        /// <summary>
        /// Because this is protected virtual, a subclass can supply a different IDeviceInfo instead
        /// of the static DeviceInfo.Instance.
        /// </summary>
        protected virtual IDeviceInfo GetDeviceInfoInstance()
        {
            return DeviceInfo.Instance;
        }

        protected virtual bool IsFBMotionSupported()
        {
            return IsFeedbackMotionSupported();
        }

        private void Initialize()
        {
            fbAxisConfigItems_ = GetFBAxisConfigItems();
        }

        //Return the list of FBAxis config items for validation
        private List<MotionConfigItem> GetFBAxisConfigItems()
        {
            List<MotionConfigItem> fbAxisConfigItems = new List<MotionConfigItem>();
            // Motor items come before limits items, so each axis reports its errors in that order.
            fbAxisConfigItems.AddRange(GetFBAxisMotorPageConfigItems());
            fbAxisConfigItems.AddRange(GetFBAxisLimitsPageConfigItems());
            return fbAxisConfigItems;
        }

        //Return the list of pairs of propertyname and featurepagename under the Motors feature page for FBAxis for validation
        private IEnumerable<MotionConfigItem> GetFBAxisMotorPageConfigItems()
        {
            List<MotionConfigItem> configInfo = new List<MotionConfigItem>();
            string featurePageName = PresentationAndUIRes.MotionAxisConfigNodeMotor;

            configInfo.Add(new MotionConfigItem(featurePageName, "UserPositionUnit"));
            configInfo.Add(new MotionConfigItem(featurePageName, "StepsPerRevolution"));
            configInfo.Add(new MotionConfigItem(featurePageName, "TravelPerRevolution"));

            return configInfo;
        }

        //Return the list of pairs of propertyname and featurepagename under the Limits feature page for FBAxis for validation
        private IEnumerable<MotionConfigItem> GetFBAxisLimitsPageConfigItems()
        {
            List<MotionConfigItem> configInfo = new List<MotionConfigItem>();
            string featurePageName = PresentationAndUIRes.MotionAxisConfigNodeLimits;

            configInfo.Add(new MotionConfigItem(featurePageName, "UpperSoftLimitValue"));
            configInfo.Add(new MotionConfigItem(featurePageName, "LowerSoftLimitValue"));

            return configInfo;
        }

        /// <summary>
        /// Build Motion Configuration
        /// </summary>
        private IEnumerable<CCWBuildError> BuildFBMotionConfiguration()
        {
            List<CCWBuildError> errorList = new List<CCWBuildError>();
            // If no CIPFBMotion object exists, no FB configuration is checked and the result is
            // empty.
            CIPFBMotion fbmotion = DeviceInfoInstance.FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);

            if (null == fbmotion)
            {
                return errorList;
            }

            // The engine interval is checked only when IsMotionSupported is false and at least one
            // FB axis is configured. In that case it yields at most one error, with no axis or
            // node name.
            if (false == IsMotionSupported() && fbmotion.ConfiguredFBAxis.Any())
            {
                var mcEngineErrorMessage = FBAxisValidator.ValidateMotionEngExecTime(fbmotion.McEngInterval);

                if (false == string.IsNullOrWhiteSpace(mcEngineErrorMessage))
                {
                    var buildError = new MotionBuildError
                    {
                        Type = CCWBuildErrorType.Error,
                        Description = mcEngineErrorMessage,
                    };

                    buildError.Navigate += NavigateError;
                    // Formatting "{0}" with "Motion" yields just "Motion", so this error points at
                    // the top-level motion node.
                    buildError.ErrorPath = string.Format("{0}", "Motion");
                    errorList.Add(buildError);
                }
            }

            // Every axis is validated against all five items. For example, 2 axes can give up to
            // 10 errors, plus the possible engine error.
            foreach (var axis in fbmotion.ConfiguredFBAxis)
            {
                foreach (var fbAxisConfigItem in fbAxisConfigItems_)
                {
                    string errorMsg = FBAxisValidator.Validate(axis, fbAxisConfigItem.PropertyName);

                    if (false == string.IsNullOrWhiteSpace(errorMsg))
                    {
                        // Whitespace-only messages are treated as success. The description reads
                        // as the FB axis caption, the quoted axis name, then the message.
                        var buildError = new MotionBuildError
                        {
                            Type = CCWBuildErrorType.Error,
                            Description = string.Format("{0} '{1}': {2}", PresentationAndUIRes.MotionFBAxisCaption, axis.Name, errorMsg),
                            AxisName = axis.Name,
                            NodeName = fbAxisConfigItem.FeaturePageName
                        };

                        buildError.Navigate += NavigateError;
                        // The path joins its parts with backslashes, for example Motion\Axis1\
                        // followed by the localized limits page name.
                        buildError.ErrorPath = string.Format("{0}\\{1}\\{2}", "Motion", buildError.AxisName, buildError.NodeName);
                        errorList.Add(buildError);
                    }
                }
            }

            return errorList;
        }
    }
}
