/*
 * View model for high-speed counter 1 of an HSC instruction. It exposes the counter's mode, user
 * unit, pulse count, time period and pulses per user unit from HscInstructionModeCounterOne for
 * binding. Setting CurrentMode stores the mode, raises change notices for the properties that
 * depend on it and fires ModeChanged. In an instance built from only a slot number, that event
 * resets the unit and the three numeric settings to their defaults. Validation of the three
 * numeric properties goes to the base validators, tagged with counter number 1.
 */
using System;
using SELDALOR.Micro800.Controller.AccessDataSvc;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    public class HscInstructionCounterOneViewModel : HscInstructionViewModel
    {
        /// <summary>
        /// Counter number passed to the base validators and used in the image file name.
        /// </summary>
        private const int CounterOne = 1;

        public HscInstructionCounterOneViewModel(int slotId) : base(slotId)
        {
            InitializeCounterViewModel();
            // Only this constructor subscribes DefaultSetup, so mode changes reset the settings
            // only in instances built from a slot number.
            ModeChanged += DefaultSetup;
            SetEnableDirtyMonitor(true);
        }

        public HscInstructionCounterOneViewModel(int slot, IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(slot, deviceInfo, connectedController)
        {
            // This constructor presets the mode object but does not subscribe DefaultSetup, so
            // changing the mode keeps the current settings.
            InitializeCounterViewModel();
        }

        protected override void DefaultSetup(object sender, EventArgs e)
        {
            // Each setter below raises its own change notice only when the value actually differs.
            CurrentUserUnit = UserUnitMode.Hz;
            NumberOfPulse = PPICDConstants.HscInstructionCounterDefaultNumberofPulse;
            TimePeriod = PPICDConstants.HscInstructionCounterDefaultTimePerid;
            PulsePerUserUnit = PPICDConstants.HscInstructionCounterDefaultPulsePerUserUnit;
        }

        /// <summary>
        /// Called with a property name: the three numeric settings are validated for counter 1, and
        /// any other name returns null, meaning no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            switch (propertyName)
            {
                case "NumberOfPulse":
                    return ValidateInstructionsNumberOfPulse(NumberOfPulse, CounterOne);

                case "TimePeriod":
                    return ValidateInstructionsTimePeriod(TimePeriod, CounterOne);

                case "PulsePerUserUnit":
                    return ValidateInstructionsPulsePerUserUnit(PulsePerUserUnit, CounterOne);

                default:
                    return null;
            }
        }

        private void InitializeCounterViewModel()
        {
            // Presets the counter: linear counting, Z input not inverted, and the other inputs on
            // high level. This is skipped when the mode object is missing, but the dirty monitor
            // is enabled in both cases.
            if (HscInstructionModeCounterOne != null)
            {
                HscInstructionModeCounterOne.RingOrLinear = CounterType.Linear;
                HscInstructionModeCounterOne.InvertZInput = InvertZInputMode.NotInvert;
                HscInstructionModeCounterOne.Dinv = DinvMode.HighLevel;
                HscInstructionModeCounterOne.Dinh = DinhMode.HighLevel;
                HscInstructionModeCounterOne.TouchProbe = TPMode.HighLevelState;
                HscInstructionModeCounterOne.Preset = PresetMode.HighLevelState;
                HscInstructionModeCounterOne.Hold = HoldMode.HighLevelState;
            }
            SetEnableDirtyMonitor(true);
        }

        public uint CurrentMode
        {
            get
            {
                return HscInstructionModeCounterOne.Mode;
            }

            set
            {
                HscInstructionModeCounterOne.Mode = value;

                // IsCounterEnable, DisplayedImagePath and DisplayedImageDescription are computed
                // from Mode, so they are announced together with CurrentMode; ModeChanged fires
                // last.
                OnPropertyChanged("CurrentMode");
                OnPropertyChanged("IsCounterEnable");
                OnPropertyChanged("DisplayedImagePath");
                OnPropertyChanged("DisplayedImageDescription");
                OnModeChanged(EventArgs.Empty);
            }
        }

        public event EventHandler ModeChanged;

        protected virtual void OnModeChanged(EventArgs e)
        {
            // Copies the delegate to a local, so an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            var temp = ModeChanged;
            if (temp != null)
                temp(this, EventArgs.Empty);
        }

        public string DisplayedImagePath
        {
            get
            {
                // The disabled mode shows no picture; any other mode maps to a file name such as
                // "Counter1Mode12.jpg" for mode 12.
                if (HscInstructionModeCounterOne.Mode == PPICDConstants.HscInstructionDisabledCounterMode)
                {
                    return string.Empty;
                }
                return string.Format("Counter{0}Mode{1}.jpg", CounterOne, HscInstructionModeCounterOne.Mode);
            }
        }

        public string DisplayedImageDescription
        {
            get
            {
                return ImageDescription(HscInstructionModeCounterOne.Mode);
            }
        }

        private string ImageDescription(uint mode)
        {
            // Only modes 0 and 12 have a description; every other mode gives an empty string.
            switch (mode)
            {
                case 0:
                    return PresentationAndUIRes.Mode0PictureDescription;

                case 12:
                    return PresentationAndUIRes.Mode12PictureDescription;
                default:
                    return string.Empty;
            }
        }

        public bool IsCounterEnable
        {
            get
            {
                // The counter counts as enabled for every mode except the disabled-counter mode.
                return (HscInstructionModeCounterOne.Mode != PPICDConstants.HscInstructionDisabledCounterMode);
            }
        }

        public bool IsCounterWork
        {
            get
            {
                return HscInstructionModeCounterOne.IsCounterWork;
            }
        }

        public UserUnitMode CurrentUserUnit
        {
            get
            {
                return HscInstructionModeCounterOne.UserUnitValue;
            }
            set
            {
                if (value != HscInstructionModeCounterOne.UserUnitValue)
                {
                    HscInstructionModeCounterOne.UserUnitValue = value;
                    OnPropertyChanged("CurrentUserUnit");
                }
            }
        }

        public uint NumberOfPulse
        {
            get
            {
                return HscInstructionModeCounterOne.NumberOfPulse;
            }
            set
            {
                if (HscInstructionModeCounterOne.NumberOfPulse != value)
                {
                    HscInstructionModeCounterOne.NumberOfPulse = value;
                    OnPropertyChanged("NumberOfPulse");
                }
            }
        }

        public uint TimePeriod
        {
            get
            {
                return HscInstructionModeCounterOne.TimePeriod;
            }
            set
            {
                if (HscInstructionModeCounterOne.TimePeriod != value)
                {
                    HscInstructionModeCounterOne.TimePeriod = value;
                    OnPropertyChanged("TimePeriod");
                }
            }
        }

        public uint PulsePerUserUnit
        {
            get
            {
                return HscInstructionModeCounterOne.PulsePerUserUnit;
            }
            set
            {
                if (HscInstructionModeCounterOne.PulsePerUserUnit != value)
                {
                    HscInstructionModeCounterOne.PulsePerUserUnit = value;
                    OnPropertyChanged("PulsePerUserUnit");
                }
            }
        }
    }
}
