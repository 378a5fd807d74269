/*
 * Shows one thermocouple channel's sensor type and data update rate as combo-box selections stored
 * in two bytes of the parent module's configuration data. Each channel owns a byte pair: the even
 * byte 2*ChannelNumber holds the update rate and the odd byte 2*ChannelNumber+1 holds the type,
 * both in the low four bits. UpdateData decodes the pair into entries of the two option lists and
 * then notifies bindings. The setters encode a chosen entry's code back through SetIOObjectUPData.
 * The constructor fills both lists before either path can run.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SELDALOR.UIHelper;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Thermocouple channel view model for thermocouple module 
    /// </summary>
    public class TCChannelViewModel : PluginChannelViewModel
    {
        #region TC Masks
        /// <summary>
        /// Mask for Thermocouple Type 
        /// </summary>
        private const byte ThermocoupleTypeMask = 0x0F;

        /// <summary>
        /// Mask for Data Update Rate 
        /// </summary>
        private const byte UpdateRateMask = 0x0F;

        #endregion

        #region Private Members

        /// <summary>
        /// Selected Thermo couple type
        /// </summary>
        private CustomComboBoxViewModel _selectedTCType;

        /// <summary>
        /// Selected Data Update Rate
        /// </summary>
        private CustomComboBoxViewModel _selectedDataUpdateRate;

        /// <summary>
        /// Thermo Couple Type values
        /// </summary>
        private ObservableCollection<CustomComboBoxViewModel> _thermoCoupleTypeValues;

        /// <summary>
        /// Thermo Couple data update rate
        /// </summary>
        private ObservableCollection<CustomComboBoxViewModel> _tcDataUpdateRateValues;

        #endregion

        #region Public Members
        /// <summary>
        /// Thermo couple type values
        /// </summary>
        public ObservableCollection<CustomComboBoxViewModel> ThermoCoupleTypeValues
        {
            // Created in the constructor and never reassigned. Its eight entries carry codes 0x00
            // through 0x07.
            get { return _thermoCoupleTypeValues; }
        }

        /// <summary>
        /// Data update rate values
        /// </summary>
        public ObservableCollection<CustomComboBoxViewModel> TCDataUpdateRateValues
        {
            // Holds codes 0x01 through 0x0E, the same set of rates as the RTD channel. A stored
            // nibble of 0x00 or 0x0F has no entry here.
            get { return _tcDataUpdateRateValues; }
        }

        /// <summary>
        /// Get or set Thermo couple type 
        /// </summary>
        public CustomComboBoxViewModel SelectedTCType
        {
            get
            {
                return _selectedTCType;
            }

            set
            {
                byte tempByte;

                // Null input, the entry already selected, or a Value that does not parse as a byte
                // all leave the module data untouched.
                if (value != null && value != _selectedTCType && byte.TryParse(value.Value.ToString(), out tempByte))
                {
                    // Assigned before the write. No change notification is raised in this setter.
                    _selectedTCType = value;
                    // The odd byte of the channel's pair holds the type: channel 0 writes byte 1
                    // and channel 3 writes byte 7, with only the low nibble (0x0F) affected by the
                    // mask.
                    SetIOObjectUPData((2 * ChannelNumber + 1), tempByte, ThermocoupleTypeMask);
                }
            }
        }

        /// <summary>
        /// Get or set Data Update Rate for thermo couple 
        /// </summary>
        public CustomComboBoxViewModel SelectedDataUpdateRate
        {
            get
            {
                return _selectedDataUpdateRate;
            }

            set
            {
                byte tempByte;

                // Applies the same guard as the type setter, so choosing the current rate again
                // has no effect.
                if (value != null && value != _selectedDataUpdateRate && byte.TryParse(value.Value.ToString(), out tempByte))
                {
                    _selectedDataUpdateRate = value;
                    // The even byte of the pair holds the rate, so channel 2 writes byte 4. It
                    // uses the same low-nibble mask as the type, but in a separate byte.
                    SetIOObjectUPData(2 * ChannelNumber, tempByte, UpdateRateMask);
                }
            }
        }

        #endregion
        /// <summary>
        /// Initializes the new instance of the Thermo Couple Channel View Model
        /// </summary>
        /// <param name="parentViewModel">Parent View Model</param>
        /// <param name="channel">Current Channel Number</param>
        public TCChannelViewModel(UPModuleWithChannelsViewModel parentViewModel, int channel): base(channel)
        {
            // Set first because every read and write goes through the parent's data; if the parent
            // is null, UpdateData only logs an error.
            this.ParentViewModel = parentViewModel;
            // The lists are built in rate-then-type order, the reverse of the RTD channel. They
            // are independent, so either order works as long as both finish before binding.
            this.InitializeTcdataUpdateRate();
            this.InitializeThermoCoupleTypes();
        }

        /// <summary>
        /// Override method to update thermo couple data
        /// </summary>
        public override void UpdateData()
        {
            // Without a parent or available data, nothing is decoded and the earlier selections
            // stay in place.
            if (this.ParentViewModel != null && this.ParentViewModel.IsDataAvailable)
            {
                //Thermocouple Type
                var thermocoupleTypeByte = (byte)(ParentViewModel.IOObjectUP.DataElement.Data[(2 * ChannelNumber) + 1] & ThermocoupleTypeMask);
                // Keeps the low nibble of the odd byte and finds the entry with that code.
                // Example: Data[1] = 0x13 for channel 0 gives 0x03, the fourth entry. A nibble of
                // 0x08 to 0x0F matches nothing and sets the selection to null. The field is set
                // directly, so no write is triggered.
                _selectedTCType = ThermoCoupleTypeValues.FirstOrDefault(x => byte.Parse(x.Value.ToString()).Equals(thermocoupleTypeByte));

                //Data Update Rate
                var dataUpdateRateByte = (byte)(ParentViewModel.IOObjectUP.DataElement.Data[2 * ChannelNumber] & UpdateRateMask);
                // Decodes the even byte in the same way. A nibble of 0x00 or 0x0F clears the rate
                // selection to null.
                _selectedDataUpdateRate = TCDataUpdateRateValues.FirstOrDefault(x => byte.Parse(x.Value.ToString()).Equals(dataUpdateRateByte));
            }
            else
            {
                CCWViewModelBase.Logger.Error("ParentViewModel.IOObjectUP.DataElement contains a null element");
                // The early return also skips the notifications, so a bound view keeps showing its
                // previous selections.
                return;
            }

            //Notify the properties were changed
            NotifyPropertyChanged("SelectedTCType");
            // These calls are the only way bindings hear of the decoded values, because the fields
            // were assigned without going through the setters.
            NotifyPropertyChanged("SelectedDataUpdateRate");
        }

        /// <summary>
        /// Initialize values for TC Types
        /// </summary>
        private void InitializeThermoCoupleTypes()
        {
            // Codes 0x00 through 0x07 must equal the values the module stores in the type nibble,
            // because entries are found by code, not by position.
            this._thermoCoupleTypeValues = new ObservableCollection<CustomComboBoxViewModel>
                                           {new CustomComboBoxViewModel(PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeKRangeValue, 0x00), 
                                            new CustomComboBoxViewModel(PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeJRangeValue, 0x01), 
                                            new CustomComboBoxViewModel(PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeTRangeValue, 0x02), 
                                            new CustomComboBoxViewModel(PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeNRangeValue, 0x03), 
                                            new CustomComboBoxViewModel(PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeBRangeValue, 0x04), 
                                            new CustomComboBoxViewModel(PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeRRangeValue, 0x05), 
                                            new CustomComboBoxViewModel(PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeERangeValue, 0x06), 
                                            new CustomComboBoxViewModel(PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeSRangeValue, 0x07)
                                           };
        }

        /// <summary>
        /// Initialize values for tc data update rate
        /// </summary>
        private void InitializeTcdataUpdateRate()
        {
            // Codes begin at 0x01, so each entry's position is one less than its code. Both lookup
            // and write use the code, so the offset does no harm.
            this._tcDataUpdateRateValues = new ObservableCollection<CustomComboBoxViewModel>
                                               {
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateFourHundredSeventyHertz, 0x01),
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateTwoHundredFortyTwoHertz, 0x02),
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateOneHundredTwentyThreeHertz, 0x03), 
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateSixtyTwoHertz, 0x04), 
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateFiftyHertz, 0x05), 
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateThirtyNineHertz, 0x06),
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateThirtyThreePointTwoHertz, 0x07), 
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateNineteenPointSixHertz, 0x08),
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateSixteenPointSevenHertz, 0x09),
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateTwelvePointFiveHertz, 0x0A),
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateTenHertz, 0x0B),
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateEightPointThreeThreeHertz, 0x0C),
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateSixPointTwoFiveHertz, 0x0D),
                                                    new CustomComboBoxViewModel(PresentationAndUIRes.PluginDataUpdateRateFourPointOneSevenHertz, 0x0E)
                                               };
        }
    }
}
