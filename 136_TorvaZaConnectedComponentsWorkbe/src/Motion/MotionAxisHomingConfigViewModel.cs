/*
 * Presents the homing settings of the current axis's `Pto` (direction, velocities, acceleration,
 * jerk, offset, and the home switch and marker inputs) to a data-bound view. Most setters write to
 * the `Pto` only when the value differs and then raise a change notification. Jerk also drives two
 * derived display properties, `IsDynamicTrapezoidCurve` and `JerkRectangleOffset`.
 * `SetInputChannel` must be called before the view reads `HomeMarkerInputChannels`; it keeps only
 * inputs numbered 15 or lower.
 */
using SELDALOR.Micro800;
using SELDALOR.Micro800.Motion;
using static SELDALOR.Micro800.Motion.CIPMotion;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    public sealed class MotionAxisHomingConfigViewModel : MotionConfigViewModel
    {
        /// <summary>
        /// Filled by `SetInputChannel`. Until then it is null, and reading
        /// `HomeMarkerInputChannels` logs an error.
        /// </summary>
        ushort[] homeMarkerInputChannels;
        /// <summary>
        /// Highest input number offered for the home marker. Inputs above it are dropped by
        /// `SetInputChannel`.
        /// </summary>
        const ushort MAX_HOME_MARKER_INPUT_SUPPORTED = 15;

        #region Constructor

        public MotionAxisHomingConfigViewModel()
        {
        }

        public MotionAxisHomingConfigViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
        }

        #endregion Constructor

        #region Public Properties

        public HomeDirectionMode HomingDirection
        {
            get
            {
                return this.currentAxis.Pto.HomeDirection;
            }
            set
            {
                // Same pattern in each setter: an equal value is ignored, so re-binding raises no
                // notification. Float properties use exact equality.
                if (this.currentAxis.Pto.HomeDirection != value)
                {
                    this.currentAxis.Pto.HomeDirection = value;
                    OnPropertyChanged("HomingDirection");
                }
            }
        }

        public float HomingVelocity
        {
            get
            {
                return this.currentAxis.Pto.HomeVelocity;
            }
            set
            {
                if (this.currentAxis.Pto.HomeVelocity != value)
                {
                    this.currentAxis.Pto.HomeVelocity = value;
                    OnPropertyChanged("HomingVelocity");
                }
            }
        }

        public float HomingAcceleration
        {
            get
            {
                return this.currentAxis.Pto.HomeAcceleration;
            }
            set
            {
                if (this.currentAxis.Pto.HomeAcceleration != value)
                {
                    this.currentAxis.Pto.HomeAcceleration = value;
                    OnPropertyChanged("HomingAcceleration");
                }
            }
        }

        public float HomingDeceleration
        {
            get
            {
                return this.currentAxis.Pto.HomeDecelaration;
            }
            set
            {
                if (this.currentAxis.Pto.HomeDecelaration != value)
                {
                    this.currentAxis.Pto.HomeDecelaration = value;
                    OnPropertyChanged("HomingDeceleration");
                }
            }
        }

        public float HomingJerk
        {
            get
            {
                return this.currentAxis.Pto.HomeJerk;
            }
            set
            {
                // A new jerk value re-raises the two properties computed from it, so the curve
                // display follows changes between zero and positive jerk.
                if (this.currentAxis.Pto.HomeJerk != value)
                {
                    this.currentAxis.Pto.HomeJerk = value;
                    OnPropertyChanged("IsDynamicTrapezoidCurve");
                    OnPropertyChanged("JerkRectangleOffset");
                }
            }
        }

        public float CreepVelocity
        {
            get
            {
                return this.currentAxis.Pto.HomeCreepVelocity;
            }
            set
            {
                if (this.currentAxis.Pto.HomeCreepVelocity != value)
                {
                    this.currentAxis.Pto.HomeCreepVelocity = value;
                    OnPropertyChanged("CreepVelocity");
                }
            }
        }

        public float HomeOffset
        {
            get
            {
                return this.currentAxis.Pto.HomeOffset;
            }
            set
            {
                if (this.currentAxis.Pto.HomeOffset != value)
                {
                    this.currentAxis.Pto.HomeOffset = value;
                    OnPropertyChanged("HomeOffset");
                }
            }
        }

        public ActiveLevel HomeSwitchInputActiveLevel
        {
            get
            {
                return this.currentAxis.Pto.ActivationLevelHomeSen;
            }
            set
            {
                if (this.currentAxis.Pto.ActivationLevelHomeSen != value)
                {
                    this.currentAxis.Pto.ActivationLevelHomeSen = value;
                    OnPropertyChanged("HomeSwitchInputActiveLevel");
                }
            }
        }

        public UseSelection HomeSwitchInput
        {
            get
            {
                return this.currentAxis.Pto.HomeSenEn;
            }
            set
            {
                if (this.currentAxis.Pto.HomeSenEn != value)
                {
                    // Switching the home switch also re-raises `HomeMarkerInputPort`, so that
                    // port's binding and validation are refreshed.
                    this.currentAxis.Pto.HomeSenEn = value;
                    OnPropertyChanged("HomeSwitchInput");
                    OnPropertyChanged("HomeMarkerInputPort");
                }
            }
        }

        public UseSelection HomeMarkerInput
        {
            get
            {
                return this.currentAxis.Pto.HomeMarkEn;
            }
            set
            {
                if (this.currentAxis.Pto.HomeMarkEn != value)
                {
                    // Raises `HomeMarkerInputPort` too, just as switching the home switch does.
                    this.currentAxis.Pto.HomeMarkEn = value;
                    OnPropertyChanged("HomeMarkerInput");
                    OnPropertyChanged("HomeMarkerInputPort");
                }
            }
        }

        public ushort HomeSwitchInputPort
        {
            get
            {
                return this.currentAxis.Pto.HomeSenPort;
            }
            set
            {
                if (this.currentAxis.Pto.HomeSenPort != value)
                {
                    this.currentAxis.Pto.HomeSenPort = value;
                }
            }
        }

        public ushort HomeMarkerInputPort
        {
            get
            {
                return this.currentAxis.Pto.HomeMarkPort;
            }
            set
            {
                if (this.currentAxis.Pto.HomeMarkPort != value)
                {
                    this.currentAxis.Pto.HomeMarkPort = value;
                    OnPropertyChanged("HomeMarkerInputPort");
                }
            }
        }

        public ActiveLevel HomeMarkerInputActiveLevel
        {
            get
            {
                return this.currentAxis.Pto.ActivationLevelHomeMark;
            }
            set
            {
                if (this.currentAxis.Pto.ActivationLevelHomeMark != value)
                {
                    this.currentAxis.Pto.ActivationLevelHomeMark = value;
                    OnPropertyChanged("HomeMarkerInputActiveLevel");
                }
            }
        }

        public ushort[] HomeMarkerInputChannels
        {
            get
            {
                // Returns null after logging when the channels were never set, so bindings receive
                // no list.
                if (homeMarkerInputChannels == null)
                {
                    Logger.Error("Using homeMarkerInputChannels without initialization");
                }
                return homeMarkerInputChannels;
            }
        }

        public double JerkRectangleOffset
        {
            get
            {
                // Gives -5 when jerk is positive and 0 otherwise. For example, `HomeJerk` 0 gives
                // 0 and `HomeJerk` 2.5 gives -5.
                if (!IsDynamicTrapezoidCurve)
                {
                    return 0;
                }
                return -5;
            }
        }

        public bool IsDynamicTrapezoidCurve
        {
            get
            {
                // True only for a strictly positive jerk. Zero or negative jerk counts as not
                // dynamic.
                return (this.currentAxis.Pto.HomeJerk > 0);
            }
        }

        #endregion Public Properties

        #region Public Methods

        public override void CleanUp()
        {
            // This view model has no subscriptions of its own to release. Only base cleanup runs.
            try
            {

            }
            finally
            {
                base.CleanUp();
            }
        }

        public void SetInputChannel(ushort[] allInputChannels)
        {
            // Filters the input channels, keeping their order. For example, [0, 3, 15, 16, 20]
            // becomes [0, 3, 15]. A null argument makes `Where` throw `ArgumentNullException`.
            homeMarkerInputChannels = allInputChannels.Where(input => input <= MAX_HOME_MARKER_INPUT_SUPPORTED).ToArray();
        }
        #endregion Public Methods
    }
}
