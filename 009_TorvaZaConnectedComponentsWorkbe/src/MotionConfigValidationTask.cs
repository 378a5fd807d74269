/*
 * Validates motion settings at build time: the motion engine execution interval once, then a fixed
 * set of axis properties on every configured axis. The constructor builds that property list once,
 * pairing each property name with the localized name of the page that shows it. When motion is
 * supported, Execute runs BuildMotionConfiguration. That method hands each axis's Pto object and
 * property name to MotionValidators and turns every non-empty message into a build error whose
 * path leads to the axis and page. The validators receive the motion database before any check
 * runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion;
using SELDALOR.Micro800.Globalization;
using CIPMotion = SELDALOR.Micro800.Motion.CIPMotion;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;


namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    [Export(typeof(ICCWBuildTask))]
    public class MotionConfigValidationTask : MotionBuildTask
    {
        /// <summary>
        /// Starts empty and is replaced by Initialize in the constructor with 24 items: 3 General,
        /// 4 Motor, 2 Limits, 8 Dynamics and 7 Homing.
        /// </summary>
        private List<MotionConfigItem> configItems = new List<MotionConfigItem>();

        public MotionConfigValidationTask()
        {
            Initialize();
        }

        /// <summary>
        /// When motion is not supported, an empty list is returned, never null.
        /// </summary>
        public override List<CCWBuildError> Execute()
        {
            List<CCWBuildError> ccwBuildErrorList = new List<CCWBuildError>();

            if (this.IsMotionSupported())
            {
                ccwBuildErrorList.AddRange(this.BuildMotionConfiguration());
            }

            return ccwBuildErrorList;
        }

        private void Initialize()
        {
            // This runs once, so the localized page names are read from resources when the task is
            // constructed, not at each build.
            this.configItems = this.GetConfigItems();
        }

        /// <summary>
        /// The order of the AddRange calls sets the order of one axis's errors: General, Motor,
        /// Limits, Dynamics, then Homing. Dynamics comes before Homing even though the methods are
        /// declared in the other order.
        /// </summary>
        private List<MotionConfigItem> GetConfigItems()
        {
            List<MotionConfigItem> items = new List<MotionConfigItem>();

            items.AddRange(this.GetGeneralPageConfigItems());
            items.AddRange(this.GetMotorPageConfigItems());
            items.AddRange(this.GetLimitsPageConfigItems());
            items.AddRange(this.GetDynamicPageConfigItems());
            items.AddRange(this.GetHomingPageConfigItems());

            return items;
        }

        /// <summary>
        /// Each item pairs a page name, later used as NodeName and in ErrorPath, with the property
        /// name passed to MotionValidators.Validate.
        /// </summary>
        private IEnumerable<MotionConfigItem> GetGeneralPageConfigItems()
        {
            List<MotionConfigItem> items = new List<MotionConfigItem>();

            string featurePageName = PresentationAndUIRes.MotionAxisConfigNodeGeneral;

            items.Add(new MotionConfigItem(featurePageName, "DriveEnableOutput"));
            items.Add(new MotionConfigItem(featurePageName, "InPositionInputInput"));
            items.Add(new MotionConfigItem(featurePageName, "DriveReadyInput"));

            return items;
        }

        private List<MotionConfigItem> GetMotorPageConfigItems()
        {
            List<MotionConfigItem> items = new List<MotionConfigItem>();

            string featurePageName = PresentationAndUIRes.MotionAxisConfigNodeMotor;

            items.Add(new MotionConfigItem(featurePageName, "UserPositionUnit"));
            items.Add(new MotionConfigItem(featurePageName, "StepsPerRevolution"));
            items.Add(new MotionConfigItem(featurePageName, "TravelPerRevolution"));
            items.Add(new MotionConfigItem(featurePageName, "MotorDirectionChangeDelayTime"));

            return items;
        }

        private List<MotionConfigItem> GetLimitsPageConfigItems()
        {
            List<MotionConfigItem> items = new List<MotionConfigItem>();

            string featurePageName = PresentationAndUIRes.MotionAxisConfigNodeLimits;

            items.Add(new MotionConfigItem(featurePageName, "UpperSoftLimitValue"));
            items.Add(new MotionConfigItem(featurePageName, "LowerSoftLimitValue"));

            return items;
        }

        private List<MotionConfigItem> GetHomingPageConfigItems()
        {
            List<MotionConfigItem> items = new List<MotionConfigItem>();

            string featurePageName = PresentationAndUIRes.MotionAxisConfigNodeHoming;

            items.Add(new MotionConfigItem(featurePageName, "HomingVelocity"));
            items.Add(new MotionConfigItem(featurePageName, "HomingAcceleration"));
            items.Add(new MotionConfigItem(featurePageName, "HomingDeceleration"));
            items.Add(new MotionConfigItem(featurePageName, "HomingJerk"));
            items.Add(new MotionConfigItem(featurePageName, "CreepVelocity"));
            items.Add(new MotionConfigItem(featurePageName, "HomeOffset"));
            items.Add(new MotionConfigItem(featurePageName, "HomeMarkerInputPort"));

            return items;
        }

        private List<MotionConfigItem> GetDynamicPageConfigItems()
        {
            List<MotionConfigItem> items = new List<MotionConfigItem>();

            string featurePageName = PresentationAndUIRes.MotionAxisConfigNodeDynamics;

            items.Add(new MotionConfigItem(featurePageName, "StartStopVelocity"));
            items.Add(new MotionConfigItem(featurePageName, "MaxVelocity"));
            items.Add(new MotionConfigItem(featurePageName, "MaxAcceleration"));
            items.Add(new MotionConfigItem(featurePageName, "MaxDeceleration"));
            items.Add(new MotionConfigItem(featurePageName, "MaxJerk"));
            items.Add(new MotionConfigItem(featurePageName, "EStopVelocity"));
            items.Add(new MotionConfigItem(featurePageName, "EStopDeceleration"));
            items.Add(new MotionConfigItem(featurePageName, "EStopJerk"));

            return items;
        }

        /// <summary>
        /// Build motion configuration properties
        /// </summary>
        /// <returns>a list of build errors</returns>
        private List<CCWBuildError> BuildMotionConfiguration()
        {
            List<CCWBuildError> errorList = new List<CCWBuildError>();
            
            // The motion database must be set before any of the Validate calls below, so that they
            // check against the current motion configuration.
            MotionValidators.SetMotionTDB(CIPMotion.MotionTDB);

            // The engine interval is validated once per build, independent of any axis, and its
            // error carries the plain "Motion" path.
            string errorMessage = MotionValidators.ValidateMotionEngineProperty(
                    "MotionEngExecTime",
                    CIPMotion.McEngInterval);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                MotionBuildError errorObj = new MotionBuildError();

                errorObj.Type = CCWBuildErrorType.ERROR;
                errorObj.Description = errorMessage;
                errorObj.Navigate += NavigateError;
                errorObj.ErrorPath = string.Format("{0}", "Motion");

                errorList.Add(errorObj);
            }
            
            // Every configured axis is checked against all 24 items, and errors accumulate instead
            // of stopping at the first one. With two axes and three failing properties on each,
            // six axis errors are returned.
            foreach (CIPMotion.Axis axis in CIPMotion.ConfiguredAxis)
            {
                foreach (MotionConfigItem configItem in this.configItems)
                {
                    errorMessage = MotionValidators.Validate(axis.Pto, configItem.PropertyName);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        MotionBuildError errorObj = new MotionBuildError();

                        errorObj.Type = CCWBuildErrorType.ERROR;
                        // For example, axis "Axis1" with validator message M gives "<caption>
                        // 'Axis1': M", where the caption is the localized MotionAxisCaption.
                        errorObj.Description = string.Format("{0} '{1}': {2}", PresentationAndUIRes.MotionAxisCaption, axis.Name, errorMessage);
                        errorObj.AxisName = axis.Name;
                        errorObj.NodeName = configItem.FeaturePageName;
                        errorObj.Navigate += NavigateError;
                        // For axis "Axis1" and the Motor page, this gives Motion\Axis1\<localized
                        // Motor page name>. The double backslash in the C# literal produces a
                        // single backslash separator.
                        errorObj.ErrorPath = string.Format("{0}\\{1}\\{2}", "Motion", errorObj.AxisName, errorObj.NodeName);

                        errorList.Add(errorObj);
                    }
                }            
            }

            return errorList;
        }
    }
}
