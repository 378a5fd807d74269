using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SELDALOR.UIHelper;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Channel view model for input modules: unlike the sensor channels, each channel uses a single
    /// byte, with type, frequency and state packed into separate bits of it.
    /// </summary>
    public class IFChannelViewModel : PluginChannelViewModel
    {
        #region HFIOCard Attributes for the channel

        /// <summary>
        /// Mask to find the HFIOCard type: source or pulse
        /// </summary>
        private const byte InputTypeMask = 0x04;

        /// <summary>
        /// Mask to find the HFIOCard Input Freqeuncy: Low or high
        /// </summary>
        private const byte InputFreqMask = 0x3;

        /// <summary>
        /// Mask to find the HFIOCard input state: Activate On or Off
        /// </summary>
        private const byte InputStateMask = 0x80;

        #endregion

        #region Private Members

        /// <summary>
        /// Input type for the selected HFIOCard
        /// </summary>
        private IFInputType _selectedInputType;

        /// <summary>
        /// HFIOCard channel frequency
        /// </summary>
        private CustomComboBoxViewModel _selectedFrequency;

        /// <summary>
        /// Input state for HFIOCard: on or off
        /// </summary>
        private IFInputState _selectedInputState;

        /// <summary>
        /// HFIOCard input frequencies
        /// </summary>
        private readonly ObservableCollection<CustomComboBoxViewModel> _iFInputFrequencyValues;

        #endregion

        #region Public Members

        /// <summary>
        /// Obtain the collection of input types
        /// </summary>
        public IEnumerable<IFInputType> IFInputTypeValues
        {
            get { return Enum.GetValues(typeof(IFInputType)).Cast<IFInputType>(); }
        }

        /// <summary>
        /// Obtain the collection of input frequencies
        /// </summary>
        public ObservableCollection<CustomComboBoxViewModel> IFInputFrequencyValues
        {
            get { return this._iFInputFrequencyValues; }
        }

        /// <summary>
        /// Obtain the collection of input states: on or off
        /// </summary>
        public IEnumerable<IFInputState> IFInputStateValues
        {
            get { return Enum.GetValues(typeof(IFInputState)).Cast<IFInputState>(); }
        }

        /// <summary>
        /// get set selected input type
        /// </summary>
        public IFInputType SelectedInputType
        {
            get
            {
                return this._selectedInputType;
            }

            set
            {
                byte newData = (byte)value;
                // Only bit 2 is kept by the mask, so the enum value must itself sit at 0x04 to be
                // stored; the backing field is not updated here and is set again by UpdateData.
                this.SetIOObjectUPData(this._channelNumber, newData, InputTypeMask);
            }
        }

        /// <summary>
        /// get set selected frequency using 2 bit representatation
        /// </summary>
        public CustomComboBoxViewModel SelectedFrequency
        {
            get
            {
                return this._selectedFrequency;
            }

            set
            {
                byte tempByte;

                if (value != null && value != _selectedFrequency && byte.TryParse(value.Value.ToString(), out tempByte))
                {
                    this._selectedFrequency = value;
                    // The frequency occupies the two low bits of the channel byte, so values 0x00
                    // to 0x03 are kept; for channel n the byte index is n, not 2n.
                    this.SetIOObjectUPData(this._channelNumber, tempByte, InputFreqMask);
                }
            }
        }

        /// <summary>
        /// get set selected input state
        /// </summary>
        public IFInputState SelectedInputState
        {
            get
            {
                return this._selectedInputState;
            }

            set
            {
                byte newData = (byte)value;
                // Only bit 7 is kept by the mask, so the state enum must use 0x80 for its set
                // value to be stored.
                this.SetIOObjectUPData(this._channelNumber, newData, InputStateMask);
            }
        }

        #endregion

        /// <summary>
        /// Initializes the new instance of HFIOCard Channel View Model
        /// </summary>
        /// <param name="parentViewModel">Parent View Model</param>
        /// <param name="channel">Current Channel Number</param>
        public IFChannelViewModel(UPModuleWithChannelsViewModel parentViewModel, int channel)
            : base(channel)
        {
            this.ParentViewModel = parentViewModel;

            this._iFInputFrequencyValues = new ObservableCollection<CustomComboBoxViewModel>
                                               {
                                                   new CustomComboBoxViewModel(PresentationAndUIRes.FiftyHertz, 0x00),
                                                   new CustomComboBoxViewModel(PresentationAndUIRes.SixtyHertz, 0x01),
                                                   new CustomComboBoxViewModel(PresentationAndUIRes.TwoHundredFiftyHertz, 0x02),
                                                   new CustomComboBoxViewModel(PresentationAndUIRes.FiveHundredHertz, 0x03) 
                                               };
        }

        /// <summary>
        /// Override method to HFIOCard channel data
        /// </summary>
        public override void UpdateData()
        {
            if (this.ParentViewModel != null && this.ParentViewModel.IsDataAvailable)
            {
                // get the input type
                var data = (IFInputType)((byte)(ParentViewModel.IOObjectUP.DataElement.Data[ChannelNumber] & InputTypeMask));
                
                // The masked value is either 0 or 0x04 and is cast directly, so the enum members
                // must use those numbers to map back.
                this._selectedInputType = data;

                // get the input freq 
                var freqByte = (byte)(ParentViewModel.IOObjectUP.DataElement.Data[ChannelNumber] & InputFreqMask);
                // All four two-bit codes appear in the list, so any stored frequency finds a
                // match.
                _selectedFrequency = IFInputFrequencyValues.FirstOrDefault(x => byte.Parse(x.Value.ToString()).Equals(freqByte));
               
                // Input state
                var inputState = (IFInputState)((byte)(ParentViewModel.IOObjectUP.DataElement.Data[ChannelNumber] & InputStateMask));
                // The masked value is 0 or 0x80; the enum members must match these to read back
                // correctly.
                this._selectedInputState = inputState;
            }
            else
            {
                // Without data, nothing is read and no notification is raised.
                CCWViewModelBase.Logger.Error("ParentViewModel.IOObjectUP.DataElement contains a null element");
                return;
            }

            //Notify the properties were changed
            NotifyPropertyChanged("SelectedInputType");
            NotifyPropertyChanged("SelectedFrequency");
            NotifyPropertyChanged("SelectedInputState");
        }
    }
}
