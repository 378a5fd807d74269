/*
 * Shows one RTD channel's sensor type and data update rate as combo-box selections, backed by a
 * pair of bytes in the parent module's configuration data. UpdateData reads byte 2*ChannelNumber
 * (update rate) and byte 2*ChannelNumber+1 (type) from the parent's data. It keeps each byte's low
 * four bits and maps them to an entry of the matching option list. The setters go the other way:
 * they pass the chosen entry's parsed value, the byte index and the mask to SetIOObjectUPData. The
 * constructor builds both option lists, so they exist before any read or write. UpdateData raises
 * change notifications itself; the setters do not.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SELDALOR.UIHelper;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// RTD Channel View model for RTD module 
    /// </summary>
    public class RTDChannelViewModel : PluginChannelViewModel
    {
        #region RTD Masks
        /// <summary>
        /// Mask for RTD Type 
        /// </summary>
        private const byte RTDTypeMask = 0x0F;

        /// <summary>
        /// Mask for RTD Data Update Rate 
        /// </summary>
        private const byte RTDUpdateRateMask = 0x0F;

        #endregion

        #region Private Members

        /// <summary>
        /// Selected RTD Type
        /// </summary>
        private CustomComboBoxViewModel _selectedRTDType;

        /// <summary>
        /// Selected Data Update Rate
        /// </summary>
        private CustomComboBoxViewModel _selectedDataUpdateRate;

        /// <summary>
        /// Collection of RTD Types  
        /// </summary>
        private ObservableCollection<CustomComboBoxViewModel> _rtdTypeValues;

        /// <summary>
        /// Collection of Data Update Rates 
        /// </summary>
        private ObservableCollection<CustomComboBoxViewModel> _rtdDataUpdateRateValues;

        #endregion

        #region Public Members
        /// <summary>
        /// RTD type values
        /// </summary>
        public ObservableCollection<CustomComboBoxViewModel> RTDTypeValues
        {
            // Built once in the constructor and never replaced, so a bound view keeps the same
            // collection instance. Its entries carry codes 0x00 through 0x0A.
            get { return _rtdTypeValues; }
        }

        /// <summary>
        /// RTD data update rate values
        /// </summary>
        public ObservableCollection<CustomComboBoxViewModel> RTDDataUpdateRateValues
        {
            // Holds codes 0x01 through 0x0E only, so a stored nibble of 0x00 or 0x0F has no
            // matching entry when read back.
            get { return _rtdDataUpdateRateValues; }
        }

        /// <summary>
        /// Get or set Selected RTD
        /// </summary>
        public CustomComboBoxViewModel SelectedRTDType
        {
            get
            {
                return _selectedRTDType;
            }

            set
            {
                byte rtdByte;

                // The setter ignores three cases: a null, the entry already selected, or an entry
                // whose Value does not parse as a byte. Re-selecting the current item therefore
                // writes nothing to the module data.
                if (value != null && value != _selectedRTDType && byte.TryParse(value.Value.ToString(), out rtdByte))
                {
                    // The field is set before the write, and no property-changed notification is
                    // raised here.
                    _selectedRTDType = value;
                    // The type lives in the odd byte of the channel's pair, under the low-nibble
                    // mask 0x0F: channel 0 writes byte 1, and channel 2 writes byte 5.
                    SetIOObjectUPData((2 * ChannelNumber) + 1, rtdByte, RTDTypeMask);
                }
            }
        }

        /// <summary>
        /// Get or Set Selected Data Update Rate
        /// </summary>
        public CustomComboBoxViewModel SelectedDataUpdateRate
        {
            get
            {
                return _selectedDataUpdateRate;
            }

            set
            {
                byte dataByte;

                if (value != null && value != _selectedDataUpdateRate && byte.TryParse(value.Value.ToString(), out dataByte))
                {
                    _selectedDataUpdateRate = value;
                    // The update rate lives in the even byte of the pair, so channel 1 writes byte
                    // 2. It uses the same 0x0F mask as the type but in a different byte, so the
                    // two settings never share bits.
                    SetIOObjectUPData(2 * ChannelNumber, dataByte, RTDUpdateRateMask);
                }
            }
        }

        #endregion
        /// <summary>
        /// Initializes the new instance of the RTD Channel View Model
        /// </summary>
        /// <param name="parentViewModel">Parent View Model</param>
        /// <param name="channel">Current Channel Number</param>
        public RTDChannelViewModel(UPModuleWithChannelsViewModel parentViewModel, int channel): base(channel)
        {
            // Stored first because UpdateData and the setters reach the module data through the
            // parent. With a null parent, UpdateData logs an error instead of reading.
            this.ParentViewModel = parentViewModel;
            // The two list builders do not depend on each other, so their order does not matter.
            // Both must run before the lists are bound or searched by UpdateData.
            this.InitializeRtdTypeValues();
            this.InitializeRtdDataUpdateRate();
        }

        /// <summary>
        /// Override method to update RTD data
        /// </summary>
        public override void UpdateData()
        {
            // Both a parent and available data are required; otherwise the current selections keep
            // their earlier values.
            if (this.ParentViewModel != null && this.ParentViewModel.IsDataAvailable)
            {
                //RTD type
                var rtdTypeByte = (byte)(ParentViewModel.IOObjectUP.DataElement.Data[(2 * ChannelNumber) + 1] & RTDTypeMask);
                // The low nibble is matched against each entry's parsed code. Example: for channel
                // 1, Data[3] = 0x25 gives 0x25 & 0x0F = 0x05, which selects the sixth entry. A
                // nibble from 0x0B to 0x0F matches nothing and leaves the selection null. The
                // field is assigned directly, bypassing the setter, so reading never writes back.
                _selectedRTDType = RTDTypeValues.FirstOrDefault(x => byte.Parse(x.Value.ToString()).Equals(rtdTypeByte));

                //Data Update Rate
                var dataUpdateRateByte = (byte)(ParentViewModel.IOObjectUP.DataElement.Data[2 * ChannelNumber] & RTDUpdateRateMask);
                // Same lookup on the even byte. A nibble of 0x00 or 0x0F finds no rate and sets
                // the selection to null.
                _selectedDataUpdateRate = RTDDataUpdateRateValues.FirstOrDefault(x => byte.Parse(x.Value.ToString()).Equals(dataUpdateRateByte));
            }
            else
            {
                CCWViewModelBase.Logger.Error("ParentViewModel.IOObjectUP.DataElement contains a null element");
                // Returning here skips the notifications below, so a bound view keeps showing its
                // previous selections.
                return;
            }

            //Notify the properties were changed
            NotifyPropertyChanged("SelectedRTDType");
            // Bound views learn of the new selections only through these calls, because the fields
            // were assigned without going through the setters.
            NotifyPropertyChanged("SelectedDataUpdateRate");
        }

        /// <summary>
        /// Initialize values for RTD Type
        /// </summary>
        private void InitializeRtdTypeValues()
        {
            // Codes run from 0x00 to 0x0A in order. They must equal the nibble values the module
            // stores, because lookup and write both use the code, not the list position.
            this._rtdTypeValues = new ObservableCollection<CustomComboBoxViewModel>
                                      {
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType100Pt385RangeValue, 0x00), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType200Pt385RangeValue, 0x01), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType500Pt385RangeValue, 0x02), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType1000Pt385RangeValue, 0x03), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType100Pt392RangeValue, 0x04), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType200Pt392RangeValue, 0x05), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType500Pt392RangeValue, 0x06), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType1000Pt392RangeValue, 0x07), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType10Cu427RangeValue, 0x08), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType120Ni672RangeValue, 0x09), 
                                          new CustomComboBoxViewModel(PresentationAndUIRes.PlugInModuleRTDType604NiFe518RangeValue, 0x0A)
                                      };
        }

        /// <summary>
        /// Initialize values for RTD data update rate
        /// </summary>
        private void InitializeRtdDataUpdateRate()
        {
            // Codes start at 0x01, so each entry's position is one less than its code. This does
            // no harm, because both the lookup and the write use the code.
            this._rtdDataUpdateRateValues = new ObservableCollection<CustomComboBoxViewModel>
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
