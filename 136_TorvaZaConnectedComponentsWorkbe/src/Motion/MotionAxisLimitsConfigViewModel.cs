/*
 * Exposes the hardware and software travel limits of the selected axis for binding, reading and
 * writing fields on currentAxis.Pto set by SetAxis. The setters here write and raise notices even
 * when the value is unchanged. Any change to a soft-limit flag or value re-raises both soft-limit
 * values and fires OnPairingInfoChanged with the axis's logical ID. The limit switch input ports
 * are read-only and are announced only when SetAxis calls NotifyPTOPropertiesChanged.
 */
#region Using Directives
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800Controller;

#endregion Using Directives

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    public sealed class MotionAxisLimitsConfigViewModel : MotionConfigViewModel
    {
        #region Constructor
        public MotionAxisLimitsConfigViewModel()
            : base()
        { 
            
        }

        public MotionAxisLimitsConfigViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController)
                                                                            : base(deviceInfo, connectedController)
        { 
        }
        #endregion Constructor

        #region Properties
        public UseSelection UpperHardLimit
        {
            get
            {
                return currentAxis.Pto.UpperLimEn;
            }
            set
            {
                // No equality check, so assigning the same value still raises both notices.
                // IsHardLimitUsed is raised because it depends on this enable.
                currentAxis.Pto.UpperLimEn = value;
                OnPropertyChanged("UpperHardLimit");
                OnPropertyChanged("IsHardLimitUsed");
            }
        }

        public ActiveLevel UpperHardLimitActiveLevel
        {
            get
            { 
                return currentAxis.Pto.ActivationLevelUpperLimit;
            }
            set
            {
                currentAxis.Pto.ActivationLevelUpperLimit = value;
                OnPropertyChanged("UpperHardLimitActiveLevel");
            }
        }

        /// <summary>
        /// Read-only input port number. It can only change when a different axis is set, and
        /// NotifyPTOPropertiesChanged announces that change.
        /// </summary>
        public ushort UpperHardLimitSwitchInput
        {
            get
            {
                return currentAxis.Pto.UpperLimPort;
            }
        }

        public UseSelection LowerHardLimit
        {
            get
            {
                return currentAxis.Pto.LowerLimEn;
            }
            set
            {
                // Mirrors the upper limit setter: the enable is written unconditionally and
                // IsHardLimitUsed is raised as well.
                currentAxis.Pto.LowerLimEn = value;
                OnPropertyChanged("LowerHardLimit");
                OnPropertyChanged("IsHardLimitUsed");
            }
        }

        public ActiveLevel LowerHardLimitActiveLevel
        {
            get
            {
                return currentAxis.Pto.ActivationLevelLowerLimit;
            }
            set
            {
                currentAxis.Pto.ActivationLevelLowerLimit = value;
                OnPropertyChanged("LowerHardLimitActiveLevel");
            }
        }

        public ushort LowerHardLimitSwitchInput
        {
            get
            {
                return currentAxis.Pto.LowerLimPort;
            }
        }

        public HardStop HardStop
        {
            get
            {
                return currentAxis.Pto.HardStopOnLimitSen;
            }
            set
            {
                currentAxis.Pto.HardStopOnLimitSen = value;
                OnPropertyChanged("HardStop");
            }
        }

        public SoftwareLimitUse UpperSoftLimit
        {
            get
            {
                return currentAxis.Pto.UpperSWLimOn;
            }
            set
            {
                // Both soft-limit values are re-raised with the flag so views re-read the pair
                // together; the pairing event then carries the axis's logical ID.
                currentAxis.Pto.UpperSWLimOn = value;
                OnPropertyChanged("UpperSoftLimit");
                OnPropertyChanged("UpperSoftLimitValue");
                OnPropertyChanged("LowerSoftLimitValue");
                OnPairingInfoChanged();
            }
        }

        public float UpperSoftLimitValue
        {
            get
            {
                return currentAxis.Pto.UpperSWLimValue;
            }
            set
            {
                // Writes without comparing. The lower value is raised too, and so is the pairing
                // event.
                currentAxis.Pto.UpperSWLimValue = value;
                OnPropertyChanged("UpperSoftLimitValue");
                OnPropertyChanged("LowerSoftLimitValue");
                OnPairingInfoChanged();
            }
        }

        public SoftwareLimitUse LowerSoftLimit
        {
            get
            {
                return currentAxis.Pto.LowerSWLimOn;
            }
            set
            {
                // Same notices as UpperSoftLimit: the flag, both values and pairing info.
                currentAxis.Pto.LowerSWLimOn = value;
                OnPropertyChanged("LowerSoftLimit");
                OnPropertyChanged("UpperSoftLimitValue");
                OnPropertyChanged("LowerSoftLimitValue");
                OnPairingInfoChanged();
            }
        }

        public float LowerSoftLimitValue
        {
            get
            {
                return currentAxis.Pto.LowerSWLimValue;
            }
            set
            {
                // Raises both soft-limit values rather than only its own, keeping the pair
                // refreshed together.
                currentAxis.Pto.LowerSWLimValue = value;
                OnPropertyChanged("UpperSoftLimitValue");
                OnPropertyChanged("LowerSoftLimitValue");
                OnPairingInfoChanged();
            }
        }

        public bool IsHardLimitUsed
        {
            get
            {
                // True when either limit is set to Use. For example, lower Use with upper unused
                // gives true; both unused gives false.
                return (currentAxis.Pto.LowerLimEn == UseSelection.Use ||
                        currentAxis.Pto.UpperLimEn == UseSelection.Use) ? true : false;
            }
        }
        #endregion Properties

        #region Destructor
        /// <summary>
        /// Clean up function for MotionAxisLimitsConfigViewModel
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

        #region Methods
        /// <summary>
        /// The switch ports are raised here because they change only when the axis changes; the
        /// base call then adds UserPositionUnit.
        /// </summary>
        protected override void NotifyPTOPropertiesChanged()
        {
            OnPropertyChanged("UpperHardLimitSwitchInput");
            OnPropertyChanged("LowerHardLimitSwitchInput");
            base.NotifyPTOPropertiesChanged();
        }
        #endregion Methods
    }
}
