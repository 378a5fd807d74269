/*
 * Exposes the motion profile settings of the selected axis for binding: start/stop, maximum and
 * emergency-stop velocities, acceleration, deceleration, jerk and the emergency-stop type. Every
 * property reads or writes a field on currentAxis.Pto, so SetAxis in the base class must have run
 * before any of them is touched. Each velocity appears twice, in raw units and in RPM, converted
 * through MotionValidators, and a change to either form raises both names. Setters write only when
 * the value differs, then raise notices for every related or derived property that views should
 * re-read.
 */
#region Using Directives
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800Controller;
using System;
#endregion Using Directives

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    public sealed class MotionAxisDynamicsConfigViewModel : MotionConfigViewModel
    {
        #region Constructor
        public MotionAxisDynamicsConfigViewModel()
        { 
            
        }
        public MotionAxisDynamicsConfigViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController) 
                                                                                    : base(deviceInfo, connectedController)
        {
            
        }

        #endregion Constructor

        #region Properties
        /// <summary>
        /// Stored in Pto.OffsetVelocity; the RPM companion is raised as well because it is computed
        /// from the same field.
        /// </summary>
        public float StartStopVelocity
        {
            get
            {
                return currentAxis.Pto.OffsetVelocity;
            }
            set
            {
                // The equality check keeps an unchanged value from raising notices and being
                // counted as an edit.
                if (currentAxis.Pto.OffsetVelocity != value)
                {
                    currentAxis.Pto.OffsetVelocity = value;
                    OnPropertyChanged("StartStopVelocity");
                    OnPropertyChanged("StartStopVelocityRPM");
                }
            }
        }

        /// <summary>
        /// Has no storage of its own: the getter converts OffsetVelocity on every read, so the raw
        /// and RPM values cannot drift apart.
        /// </summary>
        public float StartStopVelocityRPM
        {
            get
            {
                return Convert.ToSingle(MotionValidators.VelocityToRPM(currentAxis.Pto.OffsetVelocity));
            }
            set
            {
                // Compares the stored velocity with the converted input, so an RPM entry that maps
                // to the current velocity writes nothing and raises nothing.
                if (currentAxis.Pto.OffsetVelocity != MotionValidators.RPMToVelocity(value))
                {
                    currentAxis.Pto.OffsetVelocity = MotionValidators.RPMToVelocity(value);
                    OnPropertyChanged("StartStopVelocity");
                    OnPropertyChanged("StartStopVelocityRPM");
                }
            }
        }

        /// <summary>
        /// Stored in Pto.MaximumVelocity.
        /// </summary>
        public float MaxVelocity
        {
            get
            {
                return currentAxis.Pto.MaximumVelocity;
            }
            set
            {
                if (currentAxis.Pto.MaximumVelocity != value)
                {
                    currentAxis.Pto.MaximumVelocity = value;
                    OnPropertyChanged("MaxVelocity");
                    OnPropertyChanged("MaxVelocityRPM");
                    // The start/stop and emergency-stop velocities do not change here, but they
                    // are raised so views bound to them re-read them after the maximum moves.
                    OnPropertyChanged("StartStopVelocity");
                    OnPropertyChanged("StartStopVelocityRPM");
                    OnPropertyChanged("EStopVelocity");
                    OnPropertyChanged("EStopVelocityRPM");
                }
            }
        }

        /// <summary>
        /// RPM form of MaxVelocity, converted on every read and on every write, with the same set
        /// of notices as the raw setter.
        /// </summary>
        public float MaxVelocityRPM
        {
            get
            {
                return Convert.ToSingle(MotionValidators.VelocityToRPM(currentAxis.Pto.MaximumVelocity));
            }
            set
            {
                if (currentAxis.Pto.MaximumVelocity != MotionValidators.RPMToVelocity(value))
                {
                    currentAxis.Pto.MaximumVelocity = MotionValidators.RPMToVelocity(value);
                    OnPropertyChanged("MaxVelocity");
                    OnPropertyChanged("MaxVelocityRPM");
                    OnPropertyChanged("StartStopVelocity");
                    OnPropertyChanged("StartStopVelocityRPM");
                    OnPropertyChanged("EStopVelocity");
                    OnPropertyChanged("EStopVelocityRPM");
                }
            }
        }

        public float MaxAcceleration
        {
            get
            {
                return currentAxis.Pto.MaximumAcceleration;
            }
            set
            {
                if (currentAxis.Pto.MaximumAcceleration != value)
                {
                    currentAxis.Pto.MaximumAcceleration = value;
                    OnPropertyChanged("MaxAcceleration");
                }
            }
        }

        public float MaxDeceleration
        {
            get
            {
                return currentAxis.Pto.MaximumDecelaration;
            }
            set
            {
                if (currentAxis.Pto.MaximumDecelaration != value)
                {
                    currentAxis.Pto.MaximumDecelaration = value;
                    OnPropertyChanged("MaxDeceleration");
                }
            }
        }

        public float MaxJerk
        {
            get
            {
                return currentAxis.Pto.MaximumJerk;
            }
            set
            {
                if (currentAxis.Pto.MaximumJerk != value)
                {
                    // A jerk change can flip the curve shape, so the flag and the offset that are
                    // derived from it are raised too.
                    currentAxis.Pto.MaximumJerk = value;
                    OnPropertyChanged("MaxJerk");
                    OnPropertyChanged("IsDynamicTrapezoidCurve");
                    OnPropertyChanged("JerkRectangleOffset");
                }
            }
        }
        /// <summary>
        /// A jerk of zero or below counts as a trapezoid curve. For example, MaxJerk 0 gives true
        /// and MaxJerk 250 gives false.
        /// </summary>
        public bool IsDynamicTrapezoidCurve
        {
            get { return (currentAxis.Pto.MaximumJerk <= 0) ? true : false; }
        }

        /// <summary>
        /// Returns -3 for a trapezoid curve and 0 otherwise. It depends only on MaxJerk, so the
        /// MaxJerk setter is the only place that announces a change to it.
        /// </summary>
        public double JerkRectangleOffset
        {
            get
            {
                if(IsDynamicTrapezoidCurve)
                {
                    return -3;
                }
                else
                    return 0;
            }
        }

        /// <summary>
        /// Besides its own name, the setter raises IsEStopDecelerate and all the emergency-stop
        /// values so views re-read them whenever the stop type switches.
        /// </summary>
        public EmergencyStopType EmergencyStopType
        {
            get
            {
                return currentAxis.Pto.EmergencyStopStopType;
            }
            set
            {
                if (currentAxis.Pto.EmergencyStopStopType != value)
                {
                    currentAxis.Pto.EmergencyStopStopType = value;
                    OnPropertyChanged("EmergencyStopType");
                    OnPropertyChanged("IsEStopDecelerate");
                    OnPropertyChanged("EStopVelocity");
                    OnPropertyChanged("EStopVelocityRPM");
                    OnPropertyChanged("EStopDeceleration");
                    OnPropertyChanged("EStopJerk");
                }
            }
        }

        /// <summary>
        /// Stored in Pto.EmergencyStopEOffsetVelocity, which is shared with the RPM form below.
        /// </summary>
        public float EStopVelocity
        {
            get
            {
                return currentAxis.Pto.EmergencyStopEOffsetVelocity;
            }
            set
            {
                if (currentAxis.Pto.EmergencyStopEOffsetVelocity != value)
                {
                    currentAxis.Pto.EmergencyStopEOffsetVelocity = value;
                    OnPropertyChanged("EStopVelocity");
                    OnPropertyChanged("EStopVelocityRPM");
                }
            }
        }

        public float EStopVelocityRPM
        {
            get
            {
                return Convert.ToSingle(MotionValidators.VelocityToRPM(currentAxis.Pto.EmergencyStopEOffsetVelocity));
            }
            set
            {
                // Same converted comparison as StartStopVelocityRPM, applied to the emergency-stop
                // velocity field.
                if (currentAxis.Pto.EmergencyStopEOffsetVelocity != MotionValidators.RPMToVelocity(value))
                {
                    currentAxis.Pto.EmergencyStopEOffsetVelocity = MotionValidators.RPMToVelocity(value);
                    OnPropertyChanged("EStopVelocity");
                    OnPropertyChanged("EStopVelocityRPM");
                }
            }
        }

        public float EStopDeceleration
        {
            get
            {
                return currentAxis.Pto.EmergencyStopDecelaration;
            }
            set
            {
                if (currentAxis.Pto.EmergencyStopDecelaration != value)
                {
                    currentAxis.Pto.EmergencyStopDecelaration = value;
                    OnPropertyChanged("EStopDeceleration");
                }
            }
        }

        public float EStopJerk
        {
            get
            {
                return currentAxis.Pto.EmergencyStopJerk;
            }
            set
            {
                if (currentAxis.Pto.EmergencyStopJerk != value)
                {
                    currentAxis.Pto.EmergencyStopJerk = value;
                    // The trapezoid flag and both emergency jerk offsets derive from this value,
                    // so they are raised with it.
                    OnPropertyChanged("EStopJerk");
                    OnPropertyChanged("IsEJerkTrapezoidCurve");
                    OnPropertyChanged("JerkERectangleOffsetX");
                    OnPropertyChanged("JerkERectangleOffsetY");
                }
            }
        }

        public bool IsEStopDecelerate
        {
            get
            {
                // True only for MC_DECELERATE_TO_STOP; every other stop type gives false.
                return currentAxis.Pto.EmergencyStopStopType == EmergencyStopType.MC_DECELERATE_TO_STOP ? true : false;
            }
        }

        /// <summary>
        /// Same rule as IsDynamicTrapezoidCurve, applied to EmergencyStopJerk: zero or below means
        /// trapezoid.
        /// </summary>
        public bool IsEJerkTrapezoidCurve
        {
            get
            {
                return currentAxis.Pto.EmergencyStopJerk <= 0;
            }
        }

        /// <summary>
        /// Returns 3 when the emergency jerk curve is a trapezoid and 0 otherwise.
        /// </summary>
        public double JerkERectangleOffsetX
        {
            get
            {
                if (IsEJerkTrapezoidCurve)
                {
                    return 3;
                }
                else
                    return 0;
            }
        }

        /// <summary>
        /// Returns -3 when the emergency jerk curve is a trapezoid and 0 otherwise.
        /// </summary>
        public double JerkERectangleOffsetY
        {
            get
            {
                if (IsEJerkTrapezoidCurve)
                {
                    return -3;
                }
                else
                    return 0;
            }
        }
        #endregion Properties

        #region methods

        /// <summary>
        /// Left empty and does not call the base, so SetAxis raises no notices for this view model,
        /// not even UserPositionUnit.
        /// </summary>
        protected override void NotifyPTOPropertiesChanged()
        {
        }

        #endregion methods

        #region Destructor
        /// <summary>
        /// Clean up function for MotionAxisDynamicsConfigViewModel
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
