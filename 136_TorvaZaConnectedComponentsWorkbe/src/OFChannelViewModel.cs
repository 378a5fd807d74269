namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

    /// <summary>
    /// View Model object to set and get the values for the slection combobox in relation with Plugin Modules
    /// </summary>
    public class OFChannelViewModel : PluginChannelViewModel
    {
        #region Member Variables
       
        /// <summary>
        /// Bit 0 holds the output type and bit 7 holds the output state within each channel's byte.
        /// </summary>
        private const byte OutputTypeMask = 0x01;
        
        private const byte OutputStateMask = 0x80;

        private OFOutputType _selectedOutputType;
        
        private OFOutputState _selectedOutputState;

        #endregion

        #region Properties

        public IEnumerable<OFOutputType> OFOutputTypeValues
        {
            get
            {
                // The cast to OFOutputType[] assumes the enum is defined as OFOutputType; Cast
                // then yields the same values.
                return ((OFOutputType[])Enum.GetValues(typeof(OFOutputType))).Cast<OFOutputType>();
            }
        }

        public IEnumerable<OFOutputState> OFOutputStateValues
        {
            get
            {
                return ((OFOutputState[])Enum.GetValues(typeof(OFOutputState))).Cast<OFOutputState>();
            }
        }

        public OFOutputType SelectedOutputType
        {
            get
            {
                return _selectedOutputType;
            }

            set
            {
                byte inputVoltageDataValue = (byte)value;
                // Nothing is stored here; the backing field is refreshed by UpdateData, which
                // SetIOObjectUPData calls.
                SetIOObjectUPData(_channelNumber, inputVoltageDataValue, OutputTypeMask);
            }
        }

        public OFOutputState SelectedOutputState
        {
            get
            {
                return _selectedOutputState;
            }

            set
            {
                // Only bit 7 is copied, so the OFOutputState values must be 0 and 0x80 to take
                // effect.
                byte inputCurrentDataValue = (byte)value;
                SetIOObjectUPData(_channelNumber, inputCurrentDataValue, OutputStateMask);
            }
        }

        #endregion

        public OFChannelViewModel(UPModuleWithChannelsViewModel parentViewModel, int channel) : base(channel)
        {
            this.ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// UpdateData is for updating the UI's combobox.
        /// This function is checking the selected OutputType and OutputState value according to the 
        /// Current configuration file
        /// This function is called when some events occur to refresh the combobox data.
        /// </summary>
        /// <remarks>
        /// updating is done only when the Parent View Model is online and the slected 
        /// value to be checked (IOObjectUP.DataElement) is valid.
        /// </remarks>
        public override void UpdateData()
        {
            if (this.ParentViewModel != null && this.ParentViewModel.IsDataAvailable == true)
            {
                // Masking leaves 0 or 1, so OFOutputType values outside these two can never be
                // read back.
                OFOutputType selectedOutputType = (OFOutputType)(byte)(ParentViewModel.IOObjectUP.DataElement.Data[this.ChannelNumber] & OutputTypeMask);
                _selectedOutputType = selectedOutputType;
                // The masked state is 0 or 0x80, so it is not shifted and maps directly onto the
                // enum value.
                OFOutputState selectedOutputState = (OFOutputState)(byte)(ParentViewModel.IOObjectUP.DataElement.Data[this.ChannelNumber] & OutputStateMask);
                _selectedOutputState = selectedOutputState;
            }
            else
            {
                // Logged whenever data is unavailable, not only when an element is null, and no
                // change notification is raised.
                CCWViewModelBase.Logger.Error("ParentViewModel.IOObjectUP.DataElement contains a null element");
                return;
            }
            NotifyPropertyChanged("SelectedOutputType");
            NotifyPropertyChanged("SelectedOutputState");
        }
    }
}
