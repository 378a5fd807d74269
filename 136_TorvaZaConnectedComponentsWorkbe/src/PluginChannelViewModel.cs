namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

    /// <summary>
    /// The baseclass for UP Plugin modules per channel.
    /// </summary>
    public abstract class PluginChannelViewModel : CCWViewModelBase
    {
        //The _channelNumber is to determine the data index in the Plugin Modules 
        protected readonly int _channelNumber;
        //abstract function to update the data values.
        public abstract void UpdateData();

        #region Properties
        /// <summary>
        /// Channel number value just for reference
        /// </summary>
        public int ChannelNumber
        {
            get 
            {
                return _channelNumber;
            }
        }

        /// <summary>
        /// A read only propeerty that provides the UPModuleWithChannels view model
        /// </summary>
        public UPModuleWithChannelsViewModel ParentViewModel { get; protected set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginChannelViewModel" /> class.
        /// Constructs a new instace and binds a logic object to it.
        /// </summary>
        public PluginChannelViewModel(int channel)
        {
            _channelNumber = channel;
        }

        /// <summary>
        /// Sets the data value to be download into the controller memory
        /// and provides flexibility to change the configuration of the plug-in modules
        /// </summary>
        /// <param name="dataindex">channel number</param>
        /// <param name="byteValue">value to be set</param>
        /// <param name="mask">masking value to only change the particular bit value</param>
        public void SetIOObjectUPData(int dataindex, byte byteValue, byte mask)
        {
            //Update the Plugin Modules Io Data structure with the user selected value
            if (this.ParentViewModel != null && ParentViewModel.IOObjectUP != null && ParentViewModel.IOObjectUP.DataElement != null)
            {
                // Only the bits set in mask are taken from byteValue; the other settings in the
                // same channel byte are kept.
                BitMath.MaskedCopy(ref ParentViewModel.IOObjectUP.DataElement.Data[dataindex], byteValue, mask);

                CIPObject cipconfigObj = ParentViewModel.IOConfig;
                // Marks the IO configuration as edited so the change is included in the next
                // download.
                DeviceInfo.Instance.EditedConfiguationChanged(cipconfigObj);
                // Re-reads the byte so the selected values reflect what was actually stored.
                UpdateData();
            }
        }
    }
}
