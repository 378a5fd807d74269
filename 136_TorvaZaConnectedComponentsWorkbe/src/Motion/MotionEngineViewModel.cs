/*
 * Exposes the motion engine execution interval and its limits, backed by a CIPMotion object, a
 * CIPFBMotion object, or both, either of which may be null. Reads prefer cipMotion and fall back
 * to cipFBMotion. Writes go to every object that is present, so the two keep the same interval.
 * The minimum, maximum and validation come from MotionValidators when SuperTDB reports motion
 * support and from FBAxisValidator otherwise. Editing is enabled only while at least one axis is
 * configured in either object.
 */
#region Using Directives
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel;
using System.Linq;

#endregion Using Directives

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    public class MotionEngineViewModel : CCWViewModelBase
    {
        public CIPMotion cipMotion { get; set; }

        public CIPFBMotion cipFBMotion { get; set; }

        #region Constructor
        public MotionEngineViewModel(CIPMotion _cipmotion, CIPFBMotion _cipFBMotion)
        {
            this.cipMotion = _cipmotion;
            this.cipFBMotion = _cipFBMotion;
            // Only this constructor turns dirty monitoring on here.
            SetEnableDirtyMonitor(true);
        }

        public MotionEngineViewModel(CIPMotion _cipmotion, CIPFBMotion _cipFBMotion, IDeviceInfo deviceInfo, ConnectedController connectedController):base(deviceInfo, connectedController)
        {
            this.cipMotion = _cipmotion;
            this.cipFBMotion = _cipFBMotion;
        }

        #endregion
        #region Properties

        public int MotionEngExecTimeMin
        {
            get
            {
                // The validator class is chosen by whether SuperTDB reports motion support, not by
                // which objects are present.
                if(SuperTDB.Instance.IsMotionSupported)
                    return MotionValidators.MotionEngExecTimeMin;
                else
                    return FBAxisValidator.MotionEngExecTimeMin;
            }
        }

        public int MotionEngExecTimeMax
        {
            get
            {
                if (SuperTDB.Instance.IsMotionSupported)
                    return MotionValidators.MotionEngExecTimeMax;
                else
                    return FBAxisValidator.MotionEngExecTimeMax;
            }
        }
        /// <summary>
        /// Motion Execution Time
        /// </summary>
        public ushort MotionEngExecTime
        {
            get
            {
                // When both objects exist, the value comes from cipMotion. When neither exists,
                // the interval reads as 0.
                if (this.cipMotion != null)
                {
                    return this.cipMotion.McEngInterval;
                }
                else if (this.cipFBMotion != null)
                {
                    return this.cipFBMotion.McEngInterval;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                bool bSetDirty = false;

                // Each object is updated independently, so a value already held by one is still
                // written to the other if that one differs.
                if (this.cipMotion != null)
                {
                    if (this.cipMotion.McEngInterval != value)
                    {
                        this.cipMotion.McEngInterval = value;
                        bSetDirty = true;
                    }
                }

                if (this.cipFBMotion != null)
                {
                    if (this.cipFBMotion.McEngInterval != value)
                    {
                        this.cipFBMotion.McEngInterval = value;
                        bSetDirty = true;
                    }
                }

                // A single notice is raised when at least one object changed; when nothing
                // changed, no notice is raised.
                if (bSetDirty)
                {
                    OnPropertyChanged("MotionEngExecTime");
                }
            }
        }

        public int MaximumAxisSupported
        {
            get
            {
                // Counts the PTO entries in the motion TDB, returning 0 when any link in that
                // chain is null.
                if (cipMotion != null && cipMotion.MotionTDB != null && cipMotion.MotionTDB.PTOS != null)
                {
                    return cipMotion.MotionTDB.PTOS.Count();
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool IsEditEnable
        {
            get
            {
                return IsAnyAxisConfigured;
            }
        }

        private bool IsAnyAxisConfigured
        {
            get
            {
                // Adds the configured axes from both objects. For example, 0 PTO axes plus 2
                // function-block axes gives 2, which makes editing available.
                int count = 0;
                if (cipMotion != null)
                {
                    count += cipMotion.ConfiguredAxis.Count;
                }
                if (cipFBMotion != null)
                {
                    count += cipFBMotion.ConfiguredFBAxis.Count;
                }
                return count > 0;
            }

        }

        #endregion
       
        #region IdataErrorInfo
        protected override string GetValidationError(string propertyName)
        {
            string error = null;
            // Only the execution interval is validated; every other property name returns null.
            if (propertyName == "MotionEngExecTime")
            {
                if (SuperTDB.Instance.IsMotionSupported)
                {
                    error = MotionValidators.ValidateMotionEngineProperty("MotionEngExecTime", this.MotionEngExecTime);
                }
                else if (this.cipFBMotion != null)
                {
                    // Without motion support and without a function-block object, no check runs
                    // and the result stays null.
                    error = FBAxisValidator.ValidateMotionEngExecTime(this.MotionEngExecTime);
                }
            }
            
            return error;
        }

        #endregion IdataErrorInfo

         #region Destructor
        /// <summary>
        /// Clean up function for MotionEngineViewModel
        /// </summary>
        public override void CleanUp()
        {
            try
            {
            }
            finally
            {
                base.CleanUp();
            }
        }
        #endregion Destructor
    }
}
