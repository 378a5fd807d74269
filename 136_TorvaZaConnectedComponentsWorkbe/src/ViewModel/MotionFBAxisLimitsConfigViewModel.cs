/*
 * Backs the Limits tab, exposing the upper and lower software-limit flags and values of the
 * current FB axis. The two limits are validated against each other through FBAxisValidator, so
 * every setter raises change notifications for both value properties to trigger revalidation of
 * both.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    #region UsingDirectives
    using SELDALOR.Micro800.Motion;
    #endregion

    public class MotionFBAxisLimitsConfigViewModel : MotionFBAxisConfigViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionFBAxisLimitsConfigViewModel"/> class
        /// </summary>
        public MotionFBAxisLimitsConfigViewModel()
        {
        }

        #endregion

        #region Limits Tab

        public SoftwareLimitUse UpperSoftLimit
        {
            get
            {
                return this.currentFBAxis.UpperSoftLimitFlag;
            }

            set
            {
                if (this.currentFBAxis.UpperSoftLimitFlag != value)
                {
                    this.currentFBAxis.UpperSoftLimitFlag = value;
                    // Enabling or disabling a limit changes whether it is checked and whether it
                    // bounds the other, so both values are revalidated.
                    this.OnPropertyChanged("UpperSoftLimit");

                    this.OnPropertyChanged("UpperSoftLimitValue");
                    this.OnPropertyChanged("LowerSoftLimitValue");
                }
            }
        }

        public float UpperSoftLimitValue
        {
            get
            {
                return this.currentFBAxis.UpperSWLimitValue;
            }

            set
            {
                if (this.currentFBAxis.UpperSWLimitValue != value)
                {
                    this.currentFBAxis.UpperSWLimitValue = value;
                    // The lower limit uses the upper value as its bound, so it is re-raised too.
                    this.OnPropertyChanged("UpperSoftLimitValue");
                    this.OnPropertyChanged("LowerSoftLimitValue");
                }
            }
        }

        public SoftwareLimitUse LowerSoftLimit
        {
            get
            {
                return this.currentFBAxis.LowerSoftLimitFlag;
            }

            set
            {
                if (this.currentFBAxis.LowerSoftLimitFlag != value)
                {
                    this.currentFBAxis.LowerSoftLimitFlag = value;
                    this.OnPropertyChanged("LowerSoftLimit");
                    this.OnPropertyChanged("UpperSoftLimitValue");
                    this.OnPropertyChanged("LowerSoftLimitValue");
                }
            }
        }

        public float LowerSoftLimitValue
        {
            get
            {
                return this.currentFBAxis.LowerSWLimitValue;
            }

            set
            {
                if (this.currentFBAxis.LowerSWLimitValue != value)
                {
                    // No separate notification is raised for LowerSoftLimit here; only the two
                    // values are re-raised because their checks depend on each other.
                    this.currentFBAxis.LowerSWLimitValue = value;
                    this.OnPropertyChanged("UpperSoftLimitValue");
                    this.OnPropertyChanged("LowerSoftLimitValue");
                }
            }
        }
        #endregion

        #region Overrides

        public override void CleanUp()
        {
            try
            {
            }
            finally
            {
                // There is nothing extra to release; base.CleanUp detaches the axis event handler.
                base.CleanUp();
            }
        }
        #endregion
    }
}
