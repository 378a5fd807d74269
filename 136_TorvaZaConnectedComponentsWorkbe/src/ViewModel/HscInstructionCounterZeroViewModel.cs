/*
 * Exposes counter 0's HSC instruction settings as a bindable view model, reading and writing each
 * setting through HscInstructionModeCounterZero from the base class. Setting CurrentMode stores
 * the mode, adjusts related settings of both counters in UpdateSelectedMode and raises
 * ModeChanged. The slot-only constructor subscribes DefaultSetup to that event, so a mode change
 * restores default values. ZFunction and Direction are not stored in the model directly: their
 * getters derive them from the TouchProbe/Preset/Hold and Dinh/Dinv fields, their setters
 * translate them back, and a cached field holds the value in between. The image path and
 * description are computed from the current mode on each read.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using System;
    using System.Linq;
    using expRes = SELDALOR.Micro800.Globalization.PresentationAndUIRes;
    using SELDALOR.Micro800Controller;

    /// <summary>
    /// Class contains HSC mode selection support for Counter 0
    /// </summary>
    /// <remarks>
    /// DFE11 HSC Support
    /// </remarks>
    public class HscInstructionCounterZeroViewModel : HscInstructionViewModel
    {
        #region "Constants"

        /// <summary>
        /// Holds the Counter0Mode list supported
        /// </summary>
        private readonly uint[] counterZeroSupportedOptions = new uint[] { 1, 13 };

        /// <summary>
        /// Holds the reference for counter number
        /// </summary>
        private const int CounterZero = 0;

        #endregion

        #region Local Constants (Storage labels)

        /// <summary>
        /// Stores the z function
        /// </summary>
        private Micro800DeviceDetailsDataModel.ZFunction zFunction;

        /// <summary>
        /// Stores the direction
        /// </summary>
        private Micro800DeviceDetailsDataModel.Direction direction;

        #endregion

        #region Events

        /// <summary>
        /// Triggers this event when Mode change
        /// </summary>
        public event EventHandler ModeChanged;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="HscInstructionCounterZeroViewModel"/> class
        /// </summary>
        /// <param name="slotId">Indicates the slot number</param>
        public HscInstructionCounterZeroViewModel(int slotId) : base(slotId)
        {
            // Only this constructor wires DefaultSetup to ModeChanged and turns on dirty
            // monitoring, so only with it does every mode change reset the counter settings to
            // defaults; the three-argument constructor does neither step.
            this.ModeChanged += DefaultSetup;
            this.SetEnableDirtyMonitor(true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HscInstructionCounterZeroViewModel" /> class.
        /// </summary>
        /// <param name="slot">The slot.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="connectedController">The connected controller.</param>
        public HscInstructionCounterZeroViewModel(int slot, IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(slot, deviceInfo, connectedController)
        {
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Default values are set based on device
        /// </summary>
        /// <param name="sender">sender details</param>
        /// <param name="e">event details</param>
        /// <returns>void</returns>
        protected override void DefaultSetup(object sender, EventArgs e)
        {
            // Each assignment goes through the public property setter, so only values that differ
            // from the model raise a change notification; when wired, this runs twice per
            // CurrentMode set because ModeChanged is raised both inside UpdateSelectedMode and by
            // the setter.
            this.CurrentCounterType = CounterType.CounterTypesLinear;
            this.InvertZ = InvertZInputMode.Low;
            // Direction Up writes Dinh CountUp and Dinv DirectionSearch through UpdateDinhAndDinv,
            // unless the cached direction field already equals Up, in which case the model is not
            // touched.
            this.Direction = Direction.Up;
            this.TouchProbe = TPMode.CounterResettable;
            this.Preset = PresetMode.UsePreset;
            this.Hold = HoldMode.AllowReset;
            this.CurrentUserUnit = UserUnitMode.Undefined;
            this.NumberOfPulse = PPICDConstants.HscInstructionCounterDefaultNumberofPulse;
            this.TimePeriod = PPICDConstants.HscInstructionCounterDefaultTimePerid;
            this.PulsePerUserUnit = PPICDConstants.HscInstructionCounterDefaultPulsePerUserUnit;
            // The triple set just above (CounterResettable, UsePreset, AllowReset) is the one
            // ZFunction Reset maps to, so this only rewrites the model if the cached zFunction
            // held another value.
            this.ZFunction = ZFunction.Reset;
        }

        /// <summary>
        /// Sets the mode specific properties
        /// </summary>
        /// <param name="propertyName">property name</param>
        /// <returns>Error string</returns>
        protected override string GetValidationError(string propertyName)
        {
            // Only the three numeric fields are validated, each against counter 0's limits via the
            // base-class validators; the property name must match exactly, case included.
            switch (propertyName)
            {
                case "NumberOfPulse":
                    {
                        return ValidateInstructionsNumberOfPulse(this.NumberOfPulse, CounterZero);
                    }

                case "TimePeriod":
                    {
                        return ValidateInstructionsTimePeriod(this.TimePeriod, CounterZero);
                    }

                case "PulsePerUserUnit":
                    {
                        return ValidateInstructionsPulsePerUserUnit(this.PulsePerUserUnit, CounterZero);
                    }
            }

            // Any other property, including the mode and the enum settings, returns null and so
            // reports no error from this override.
            return null;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Sets the Mode of Counter0 
        /// </summary>
        public uint CurrentMode
        {
            set
            {
                // The mode is written first because OnlyRing, DisplayedImagePath and
                // DisplayedImageDescription all read it back during UpdateSelectedMode.
                this.HscInstructionModeCounterZero.Mode = value;
                this.OnPropertyChanged("CurrentMode");
                this.UpdateSelectedMode();
                // UpdateSelectedMode already raised ModeChanged at its end, so each set of
                // CurrentMode raises the event twice.
                this.OnModeChanged(EventArgs.Empty);
            }
            get
            {
                return this.HscInstructionModeCounterZero.Mode;
            }
        }

        /// <summary>
        /// Represents the method invoked when the mode changed.
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected virtual void OnModeChanged(EventArgs e)
        {
            // Copying the delegate to a local keeps a handler removed on another thread between
            // the null check and the call from causing a NullReferenceException.
            EventHandler handler = this.ModeChanged;
            if (handler != null)
            {
                // The event is always raised with EventArgs.Empty; the e argument is not
                // forwarded.
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the Counter 0 properties corresponding to selected mode
        /// </summary>
        private void UpdateSelectedMode()
        {
            // For a mode listed in counterZeroSupportedOptions (1 or 13), counter 0 is forced to
            // linear counting with CountUp and DirectionSearch, which GetDirection reads as Up,
            // and counter 1 is marked as working.
            if (this.OnlyRing == true)
            {
                this.HscInstructionModeCounterZero.RingOrLinear = CounterType.CounterTypesLinear;
                this.HscInstructionModeCounterZero.Dinh = DinhMode.CountUp;
                this.HscInstructionModeCounterZero.Dinv = DinvMode.DirectionSearch;
                this.HscInstructionModeCounterOne.IsCounterWork = true;
            }

            // For any other mode, e.g. 3, counter 1 is marked as not working and its mode is
            // overwritten with the disabled-counter constant, whatever it held before.
            if (this.OnlyRing == false)
            {
                this.HscInstructionModeCounterOne.IsCounterWork = false;
                this.HscInstructionModeCounterOne.Mode = PPICDConstants.HscInstructionDisabledCounterMode;
            }

            // These properties are computed from the model on read, and the writes above bypassed
            // their setters, so each is announced explicitly here.
            this.OnPropertyChanged("OnlyRing");
            this.OnPropertyChanged("DisplayedImagePath");
            this.OnPropertyChanged("DisplayedImageDescription");
            this.OnPropertyChanged("CurrentCounterType");
            this.OnPropertyChanged("ZFunction");
            this.OnPropertyChanged("Direction");
            this.OnPropertyChanged("CurrentUserUnit");
            this.OnPropertyChanged("InvertZ");
            // When DefaultSetup is subscribed this runs it, writing the same linear type and Up
            // direction again along with the other defaults.
            this.OnModeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Sets the images corrosponding to Counter0 selected mode
        /// </summary>
        public string DisplayedImagePath
        {
            get
            {
                // Built from the raw mode number, e.g. mode 13 gives "Counter0Mode13.jpg".
                return string.Format("Counter{0}Mode{1}.jpg", CounterZero, this.HscInstructionModeCounterZero.Mode);
            }
        }

        /// <summary>
        /// Sets the image description corrosponding to Counter0 selected mode
        /// </summary>
        public string DisplayedImageDescription
        {
            get
            {
                return this.ImageDescription(this.HscInstructionModeCounterZero.Mode);
            }
        }

        /// <summary>
        /// Sets the image description corrosponding to Counter0 selected mode
        /// </summary>
        /// <param name="mode">Counter Mode</param>
        /// <returns>Image description</returns>
        private string ImageDescription(uint mode)
        {
            // Only the odd modes 1 to 13 have a description; any other value, e.g. 0 or 2, falls
            // to the default and yields an empty string.
            switch (mode)
            {
                case 1:
                    {
                        return expRes.Mode1PictureDescription;
                    }

                case 3:
                    {
                        return expRes.Mode3PictureDescription;
                    }

                case 5:
                    {
                        return expRes.Mode5PictureDescription;
                    }

                case 7:
                    {
                        return expRes.Mode7PictureDescription;
                    }

                case 9:
                    {
                        return expRes.Mode9PictureDescription;
                    }

                case 11:
                    {
                        return expRes.Mode11PictureDescription;
                    }

                case 13:
                    {
                        return expRes.Mode13PictureDescription;
                    }

                default:
                    {
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// Sets the list of mode supported for counter zero & check the selected mode available on the list
        /// if available disable the settings for counter0 
        /// </summary>
        public bool OnlyRing
        {
            // True exactly when the current counter 0 mode equals one of the two values in
            // counterZeroSupportedOptions: mode 1 or 13 gives true, mode 5 gives false. It has no
            // setter, so its change notification comes from UpdateSelectedMode.
            get { return this.counterZeroSupportedOptions.Any(x => x.Equals(this.HscInstructionModeCounterZero.Mode)); }
        }

        /// <summary>
        /// Sets the counter0 counter type CounterTypesNotValid &Linear &Ring
        /// </summary>
        public CounterType CurrentCounterType
        {
            get
            {
                return this.HscInstructionModeCounterZero.RingOrLinear;
            }

            set
            {
                // Writes and notifies only on a real change, as the other pass-through properties
                // below do; setting the same value again raises nothing.
                if (this.HscInstructionModeCounterZero.RingOrLinear != value)
                {
                    this.HscInstructionModeCounterZero.RingOrLinear = value;
                    this.OnPropertyChanged("CurrentCounterType");
                }
            }
        }

        /// <summary>
        /// Sets the counter0 Z function
        /// </summary>
        public ZFunction ZFunction
        {
            get
            {
                // Recomputed from the model on every read, so changes made through TouchProbe,
                // Preset or Hold show up here; if the triple matches none of the six combinations,
                // the previous cached value is returned.
                this.GetZFunction();

                return this.zFunction;
            }

            set
            {
                // Compared against the cached field rather than a fresh derivation, so the model
                // is rewritten only when the value differs from the last one read or set.
                if (this.zFunction != value)
                {
                    this.zFunction = value;
                    // Writes the matching TouchProbe/Preset/Hold triple to the model, but only
                    // ZFunction itself is announced; no notification is raised here for
                    // TouchProbe, Preset or Hold.
                    this.SetZFunction();
                    this.OnPropertyChanged("ZFunction");
                }
            }
        }

        /// <summary>
        /// Gets the Z function
        /// </summary>
        private void GetZFunction()
        {
            // Inverse of SetZFunction: TouchProbe chooses the family, and Preset and Hold choose
            // the variant. For example CounterResettable, UsePreset, LoadPreset gives
            // PresetCounterReset, while UsePreset with AllowReset gives Reset.
            if (this.HscInstructionModeCounterZero.TouchProbe == TPMode.CounterResettable)
            {
                switch (this.HscInstructionModeCounterZero.Preset)
                {
                    case PresetMode.UsePreset:
                        {
                            this.zFunction = this.HscInstructionModeCounterZero.Hold == HoldMode.LoadPreset ? ZFunction.PresetCounterReset : ZFunction.Reset;
                            return;
                        }

                    case PresetMode.DoNotUsePreset:
                        {
                            // DoNotUsePreset maps to a value only with AllowReset; with LoadPreset
                            // the break leaves zFunction unchanged.
                            if (this.HscInstructionModeCounterZero.Hold == HoldMode.AllowReset)
                            {
                                this.zFunction = ZFunction.PresetCounter;
                                return;
                            }

                            break;
                        }
                }
            }
            else if (this.HscInstructionModeCounterZero.TouchProbe == TPMode.TouchProbeAndCounterReset)
            {
                switch (this.HscInstructionModeCounterZero.Preset)
                {
                    case PresetMode.UsePreset:
                        {
                            // Same pattern as the resettable case: LoadPreset gives
                            // TouchProbeReset, and any other hold gives TouchProbeAndReset.
                            this.zFunction = this.HscInstructionModeCounterZero.Hold == HoldMode.LoadPreset ? ZFunction.TouchProbeReset : ZFunction.TouchProbeAndReset;
                            return;
                        }

                    case PresetMode.DoNotUsePreset:
                        {
                            if (this.HscInstructionModeCounterZero.Hold == HoldMode.AllowReset)
                            {
                                this.zFunction = ZFunction.TouchProbeAndPresetCounter;
                                return;
                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Sets the Z function
        /// </summary>
        private void SetZFunction()
        {
            // Each case writes the triple that GetZFunction maps back to the same value, so a set
            // followed by a get returns what was set.
            switch (this.zFunction)
            {
                case ZFunction.Reset:
                    {
                        this.SetStorageModes(TPMode.CounterResettable, PresetMode.UsePreset, HoldMode.AllowReset);
                        break;
                    }

                case ZFunction.TouchProbeAndReset:
                    {
                        this.SetStorageModes(TPMode.TouchProbeAndCounterReset, PresetMode.UsePreset, HoldMode.AllowReset);
                        break;
                    }

                case ZFunction.PresetCounter:
                    {
                        this.SetStorageModes(TPMode.CounterResettable, PresetMode.DoNotUsePreset, HoldMode.AllowReset);
                        break;
                    }

                case ZFunction.PresetCounterReset:
                    {
                        this.SetStorageModes(TPMode.CounterResettable, PresetMode.UsePreset, HoldMode.LoadPreset);
                        break;
                    }

                case ZFunction.TouchProbeAndPresetCounter:
                    {
                        this.SetStorageModes(TPMode.TouchProbeAndCounterReset, PresetMode.DoNotUsePreset, HoldMode.AllowReset);
                        break;
                    }

                case ZFunction.TouchProbeReset:
                    {
                        this.SetStorageModes(TPMode.TouchProbeAndCounterReset, PresetMode.UsePreset, HoldMode.LoadPreset);
                        break;
                    }

                // Any unlisted value falls back to the Reset triple, and a later read then reports
                // Reset.
                default:
                    {
                        this.SetStorageModes(TPMode.CounterResettable, PresetMode.UsePreset, HoldMode.AllowReset);
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets the Storage modes.
        /// </summary>
        /// <param name="tp">Touch probe mode.</param>
        /// <param name="preset">Preset mode.</param>
        /// <param name="hold">Hold mode.</param>
        private void SetStorageModes(TPMode tp, PresetMode preset, HoldMode hold)
        {
            // Writes straight to the model fields, bypassing the TouchProbe, Preset and Hold
            // setters and their notifications.
            this.HscInstructionModeCounterZero.TouchProbe = tp;
            this.HscInstructionModeCounterZero.Preset = preset;
            this.HscInstructionModeCounterZero.Hold = hold;
        }

        /// <summary>
        /// Sets the counter0 touch probe
        /// </summary>
        public TPMode TouchProbe
        {
            get
            {
                return this.HscInstructionModeCounterZero.TouchProbe;
            }

            set
            {
                // TouchProbe, Preset and Hold also feed GetZFunction, so changing one of them
                // alone can change what ZFunction reads, although no ZFunction notification is
                // raised here.
                if (value != this.HscInstructionModeCounterZero.TouchProbe)
                {
                    this.HscInstructionModeCounterZero.TouchProbe = value;
                    this.OnPropertyChanged("TouchProbe");
                }
            }
        }

        /// <summary>
        /// Sets the counter0 preset
        /// </summary>
        public PresetMode Preset
        {
            get
            {
                return this.HscInstructionModeCounterZero.Preset;
            }

            set
            {
                if (value != this.HscInstructionModeCounterZero.Preset)
                {
                    this.HscInstructionModeCounterZero.Preset = value;
                    this.OnPropertyChanged("Preset");
                }
            }
        }

        /// <summary>
        /// Gets the counter0 hold
        /// </summary>
        public HoldMode Hold
        {
            get
            {
                return this.HscInstructionModeCounterZero.Hold;
            }

            set
            {
                if (value != this.HscInstructionModeCounterZero.Hold)
                {
                    this.HscInstructionModeCounterZero.Hold = value;
                    this.OnPropertyChanged("Hold");
                }
            }
        }

        /// <summary>
        /// Sets the counter0 Invert Z Input
        /// </summary>
        public InvertZInputMode InvertZ
        {
            get
            {
                // Maps to the model's InvertZInput field; DefaultSetup puts it at Low.
                return this.HscInstructionModeCounterZero.InvertZInput;
            }

            set
            {
                if (this.HscInstructionModeCounterZero.InvertZInput != value)
                {
                    this.HscInstructionModeCounterZero.InvertZInput = value;
                    this.OnPropertyChanged("InvertZ");
                }
            }
        }

        /// <summary>
        /// Sets the counter0 direction
        /// </summary>
        public Direction Direction
        {
            get
            {
                // Derived from Dinh and Dinv on every read; combinations other than the four
                // mapped ones leave the cached direction unchanged.
                this.GetDirection();

                return this.direction;
            }

            set
            {
                // As with ZFunction, the comparison is against the cached field; a changed value
                // is written back as a Dinh/Dinv pair before the notification.
                if (this.direction != value)
                {
                    this.direction = value;
                    this.UpdateDinhAndDinv();
                    this.OnPropertyChanged("Direction");
                }
            }
        }

        /// <summary>
        /// Gets the dir
        /// </summary>
        private void GetDirection()
        {
            // Mapping: CountUp with DirectionSearch is Up, CountUp with InputReverse is Down,
            // CountDown with DirectionSearch is Always_Up, and CountDown with InputReverse is
            // Always_Down.
            if (this.HscInstructionModeCounterZero.Dinh == DinhMode.CountUp)
            {
                if (this.HscInstructionModeCounterZero.Dinv == DinvMode.DirectionSearch)
                {
                    this.direction = Direction.Up;
                }

                if (this.HscInstructionModeCounterZero.Dinv == DinvMode.InputReverse)
                {
                    this.direction = Direction.Down;
                    return;
                }
            }
            else if (this.HscInstructionModeCounterZero.Dinh == DinhMode.CountDown)
            {
                if (this.HscInstructionModeCounterZero.Dinv == DinvMode.DirectionSearch)
                {
                    this.direction = Direction.Always_Up;
                }

                if (this.HscInstructionModeCounterZero.Dinv == DinvMode.InputReverse)
                {
                    this.direction = Direction.Always_Down;
                }
            }
        }

        /// <summary>
        /// Updates the Dinh and Dinv
        /// </summary>
        private void UpdateDinhAndDinv()
        {
            // Inverse of GetDirection, so each of the four directions reads back as itself; an
            // unlisted value writes the Up pair.
            switch (this.direction)
            {
                case Direction.Up:
                    {
                        this.SetDinhAndDinv(DinhMode.CountUp, DinvMode.DirectionSearch);
                        break;
                    }

                case Direction.Down:
                    {
                        this.SetDinhAndDinv(DinhMode.CountUp, DinvMode.InputReverse);
                        break;
                    }

                case Direction.Always_Up:
                    {
                        this.SetDinhAndDinv(DinhMode.CountDown, DinvMode.DirectionSearch);
                        break;
                    }

                case Direction.Always_Down:
                    {
                        this.SetDinhAndDinv(DinhMode.CountDown, DinvMode.InputReverse);
                        break;
                    }

                default:
                    {
                        this.SetDinhAndDinv(DinhMode.CountUp, DinvMode.DirectionSearch);
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets the Dinh h.
        /// </summary>
        /// <param name="dinhMode">The dinh mode.</param>
        /// <param name="dinvMode">The dinv mode.</param>
        private void SetDinhAndDinv(DinhMode dinhMode, DinvMode dinvMode)
        {
            // Writes the model directly with no notification; the Direction setter announces the
            // change afterwards.
            this.HscInstructionModeCounterZero.Dinh = dinhMode;
            this.HscInstructionModeCounterZero.Dinv = dinvMode;
        }

        /// <summary>
        /// Sets the counter0 user unit
        /// </summary>
        public UserUnitMode CurrentUserUnit
        {
            get
            {
                return this.HscInstructionModeCounterZero.UserUnitValue;
            }

            set
            {
                // Same change-only pattern; when DefaultSetup is wired, each mode change sets this
                // back to Undefined.
                if (value != this.HscInstructionModeCounterZero.UserUnitValue)
                {
                    this.HscInstructionModeCounterZero.UserUnitValue = value;
                    this.OnPropertyChanged("CurrentUserUnit");
                }
            }
        }

        /// <summary>
        /// Sets the counter0 Number of Pulse
        /// </summary>
        public uint NumberOfPulse
        {
            get
            {
                return this.HscInstructionModeCounterZero.NumberOfPulse;
            }

            set
            {
                // No range check is made on assignment; counter 0's limits apply only when
                // GetValidationError is asked about NumberOfPulse.
                if (this.HscInstructionModeCounterZero.NumberOfPulse != value)
                {
                    this.HscInstructionModeCounterZero.NumberOfPulse = value;
                    this.OnPropertyChanged("NumberOfPulse");
                }
            }
        }

        /// <summary>
        /// Sets the counter0 Time Period
        /// </summary>
        public uint TimePeriod
        {
            get
            {
                return this.HscInstructionModeCounterZero.TimePeriod;
            }

            set
            {
                // As with NumberOfPulse, the value is stored unchecked, and its limits are
                // reported through GetValidationError for "TimePeriod".
                if (this.HscInstructionModeCounterZero.TimePeriod != value)
                {
                    this.HscInstructionModeCounterZero.TimePeriod = value;
                    this.OnPropertyChanged("TimePeriod");
                }
            }
        }

        /// <summary>
        /// Sets the counter0 Pulse Per User Unit
        /// </summary>
        public uint PulsePerUserUnit
        {
            get
            {
                return this.HscInstructionModeCounterZero.PulsePerUserUnit;
            }

            set
            {
                // Stored unchecked as well; ValidateInstructionsPulsePerUserUnit is applied
                // through GetValidationError with counter 0.
                if (this.HscInstructionModeCounterZero.PulsePerUserUnit != value)
                {
                    this.HscInstructionModeCounterZero.PulsePerUserUnit = value;
                    this.OnPropertyChanged("PulsePerUserUnit");
                }
            }
        }
        #endregion
    }
}
