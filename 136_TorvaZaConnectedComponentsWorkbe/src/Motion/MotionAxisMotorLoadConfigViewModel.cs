/*
 * Presents the motor and load settings of the current axis's `Pto` to a data-bound view: steps and
 * travel per revolution, direction polarity, direction mode and direction-change delay. It also
 * exposes a list of position-unit captions and the delay limits taken from `MotionValidators`.
 * Each setter writes only when the value differs and then raises a notification. Steps and travel
 * per revolution also call `OnPairingInfoChanged`. The `NotifyPTOPropertiesChanged` override is
 * empty, so a general `Pto` refresh raises nothing from this view model.
 */
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System.Collections.ObjectModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    public sealed class MotionAxisMotorLoadConfigViewModel : MotionConfigViewModel
    {
        #region Constructor

        public MotionAxisMotorLoadConfigViewModel()
        {
            // Both constructors build the same four localized unit captions in the same order, so
            // either path yields identical items.
            this.UserPositionItems = new Collection<string>();
            this.UserPositionItems.Add(PresentationAndUIRes.PositionUnitMmCaption);
            this.UserPositionItems.Add(PresentationAndUIRes.PositionUnitCmCaption);
            this.UserPositionItems.Add(PresentationAndUIRes.PositionUnitInchesCaption);
            this.UserPositionItems.Add(PresentationAndUIRes.PositionUnitRevsCaption);
        }

        public MotionAxisMotorLoadConfigViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
            this.UserPositionItems = new Collection<string>();
            this.UserPositionItems.Add(PresentationAndUIRes.PositionUnitMmCaption);
            this.UserPositionItems.Add(PresentationAndUIRes.PositionUnitCmCaption);
            this.UserPositionItems.Add(PresentationAndUIRes.PositionUnitInchesCaption);
            this.UserPositionItems.Add(PresentationAndUIRes.PositionUnitRevsCaption);
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Assigned only in the constructors. `CleanUp` empties it but keeps the same collection
        /// instance.
        /// </summary>
        public Collection<string> UserPositionItems { get; private set; }

        public float StepsPerRevolution
        {
            get
            {
                return this.currentAxis.Pto.StepsPerRev;
            }
            set
            {
                // Exact float comparison, so writing the same value again raises no notification
                // and no pairing update.
                if (this.currentAxis.Pto.StepsPerRev != value)
                {
                    this.currentAxis.Pto.StepsPerRev = value;
                    OnPropertyChanged("StepsPerRevolution");
                    // Steps per revolution affects pairing information, so `OnPairingInfoChanged`
                    // runs after the property notification.
                    OnPairingInfoChanged();
                }
            }
        }

        public float TravelPerRevolution
        {
            get
            {
                return this.currentAxis.Pto.TravelPerRev;
            }
            set
            {
                if (this.currentAxis.Pto.TravelPerRev != value)
                {
                    this.currentAxis.Pto.TravelPerRev = value;
                    OnPropertyChanged("TravelPerRevolution");
                    // Travel per revolution triggers the pairing update too, in the same order as
                    // steps per revolution.
                    OnPairingInfoChanged();
                }
            }
        }

        public DirectionPolarity MotorDirectionPolarity
        {
            get
            {
                return this.currentAxis.Pto.DirectionPolarity;
            }
            set
            {
                if (this.currentAxis.Pto.DirectionPolarity != value)
                {
                    this.currentAxis.Pto.DirectionPolarity = value;
                    OnPropertyChanged("MotorDirectionPolarity");
                }
            }
        }

        public DirectionMode MotorDirectionMode
        {
            get
            {
                return this.currentAxis.Pto.DirectionMode;
            }
            set
            {
                if (this.currentAxis.Pto.DirectionMode != value)
                {
                    this.currentAxis.Pto.DirectionMode = value;
                    OnPropertyChanged("MotorDirectionMode");
                }
            }
        }

        public ushort MotorDirectionChangeDelayTime
        {
            get
            {
                return this.currentAxis.Pto.DirectionChangeDelay;
            }
            set
            {
                // The value is stored as given. The `ChangeDelayTimeMin` and `ChangeDelayTimeMax`
                // bounds below are only exposed for the view and are not enforced in this setter.
                if (this.currentAxis.Pto.DirectionChangeDelay != value)
                {
                    this.currentAxis.Pto.DirectionChangeDelay = value;
                    OnPropertyChanged("MotorDirectionChangeDelayTime");
                }
            }
        }

        public int ChangeDelayTimeMin
        {
            get
            {
                // This and `ChangeDelayTimeMax` pass the `MotionValidators` limits through so the
                // view can show or bound the allowed range.
                return MotionValidators.ChangeDelayTimeMin;
            }
        }

        public int ChangeDelayTimeMax
        {
            get
            {
                return MotionValidators.ChangeDelayTimeMax;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public override void CleanUp()
        {
            // Empties the captions before base cleanup. The finally block makes sure base cleanup
            // runs even if clearing throws.
            try
            {
                UserPositionItems.Clear();
            }
            finally
            {
                base.CleanUp();
            }
        }

        /// <summary>
        /// Left empty, so this view model re-raises nothing when the base class signals `Pto`
        /// changes.
        /// </summary>
        protected override void NotifyPTOPropertiesChanged()
        {

        }

        #endregion Public Methods
    }
}
