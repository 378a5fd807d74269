using TELVEVIO.Protocol.CIP;

namespace TorvaZa.ConnectedComponentsWorkbench
{
namespace DeviceConfigurationPresenterInterface
{
using SELDALOR.Micro800.Globalization;
using Micro800DeviceDetailsDataModel;
using TELVEVIO.Protocol.CIP;
using System;
using System.Collections.Generic;
using SELDALOR.UI.Framework;
    using Utilities;

    /// <summary>
    /// Presenter for an analog input module that uses one configuration byte per channel: bit 2 for
    /// input type, bits 0 and 1 for filter frequency, and bit 7 for input state.
    /// </summary>
    public class UPM_2080_IFx_Presenter : UPMChannelsPresenter
    {
        /// <summary>
        /// Constructor to initialize the TPM object.
        /// </summary>
        /// <param name="slot">Slot number of the module.</param>
        public UPM_2080_IFx_Presenter(int slot) : base(slot)
        {
        }

        #region Methods and Properties.

        #region InputType

        /// <summary>
        /// Property that represents the input type.
        /// </summary>
        public IndexedPropDescriptor<byte> InputTypeProp { get; private set; }

        /// <summary>
        /// Property ID for the input type.
        /// </summary>
        private const string InputTypePropID = "InputType";

        /// <summary>
        /// Mask for the Input type.
        /// </summary>
        private const byte InputTypeMask = 0x04;

        #endregion InputType

        #region InputFreq
        /// <summary>
        /// The input frequency.
        /// </summary>
        public IndexedPropDescriptor<byte> InputFreqProp { get; private set; }

        /// <summary>
        /// Property ID for the input frequency.
        /// </summary>
        private const string InputFreqPropID = "InputFreq";

        /// <summary>
        /// Mask for the Input frequency.
        /// </summary>
        private const byte InputFreqMask = 0x03;

        /// <summary>
        /// Input Frequency values in hZ.
        /// </summary>
        private float[] inputFreqValueArray = { 50.0f, 60.0f, 250.0f, 500.0f };
        #endregion InputFreq

        #region InputState
        /// <summary>
        /// The input state of the module.
        /// </summary>
        public IndexedPropDescriptor<byte> InputStateProp { get; private set; }

        /// <summary>
        /// Property Id of the input state.
        /// </summary>
        private const string InputStatePropID = "InputState";

        /// <summary>
        /// Mask for the input state.
        /// </summary>
        private const byte InputStateMask = 0x80;
        #endregion InputState

        /// <summary>
        /// Method to get the properties for the IO module.
        /// </summary>
        /// <param name="properties">List of properties to be updated.</param>
        protected override void DefineChannelProperties(IList<IndexedPropDescriptor> properties)
        {
            //Input type property descriptor and mapped range
            IndexedPropDescriptor<byte> inputTypeProp = new IndexedPropDescriptor<byte>(this)
            {
                ID = InputTypePropID,
                MaxIndex = NumChannels - 1,
                Text = PresentationAndUIRes.UPM2080IFxInputTypeCaption,
                ValueRangeType = RangeType.Mapped
            };

            InputTypeProp = inputTypeProp;

            // Stored values are the masked bits in place rather than shifted, so current is 4
            // (0x04) and voltage is 0.
            InputTypeProp.SetMappedValueRange(new object[] { (byte)0, PresentationAndUIRes.PlugInModuleVoltageRangeValue,
                                                       (byte)4, PresentationAndUIRes.PlugInModuleInputTypeCurrentRangeValue });
            InputTypeProp.SetDefaultValue(4);
            properties.Add(InputTypeProp);

            IndexedPropDescriptor<byte> inputFreqProp = new IndexedPropDescriptor<byte>(this)
            {
                ID = InputFreqPropID,
                MaxIndex = NumChannels - 1,
                Text = PresentationAndUIRes.UPM2080IFxInputFreqCaption,
                ValueRangeType = RangeType.Mapped
            };

            InputFreqProp = inputFreqProp;
            // Codes 0 to 3 select 50, 60, 250 and 500; the default of 1 selects 60.
            List<string> mappedValueStrings = Utilities.Utility.ConvertArraysToFormatStrings(PresentationAndUIRes.PlugModuleFreqOrRateCaption, inputFreqValueArray);
            InputFreqProp.SetMappedValueRange(new object[] {   
                (byte)0, mappedValueStrings[0], 
                (byte)1, mappedValueStrings[1], 
                (byte)2, mappedValueStrings[2],
                (byte)3, mappedValueStrings[3]});
            InputFreqProp.SetDefaultValue(1);
            properties.Add(InputFreqProp);

            IndexedPropDescriptor<byte> inputStateProp = new IndexedPropDescriptor<byte>(this)
            {
                ID = InputStatePropID,
                MaxIndex = NumChannels - 1,
                Text = PresentationAndUIRes.UPM2080IFxInputStateCaption,
                ValueRangeType = RangeType.Mapped
            };

            InputStateProp = inputStateProp;

            // Enabled is stored as 0x80, the bit itself, matching InputStateMask.
            InputStateProp.SetMappedValueRange(new object[] { (byte)0x00, PresentationAndUIRes.PresentationAndUIDisabledRangeValue,
                                                       (byte)0x80, PresentationAndUIRes.PresentationAndUIEnabledRangeValue });
            InputStateProp.SetDefaultValue(0x00);
            properties.Add(InputStateProp);
        }

        /// <summary>
        /// Gets the raw value used by the RefreshViewModel. The raw value needs to be in the format specified above.
        /// </summary>
        /// <param name="propDesc">The Property descriptor.</param>
        /// <param name="index">The index.</param>
        /// <returns>The value as a raw value.</returns>
        protected override object GetRawValue(IndexedPropDescriptor propDesc, int index)
        {
            object rawValue = null;

            if (IsDataAvailable)
            {
                if (propDesc == InputTypeProp)
                {
                    // All three settings share byte [index], so each one reads only its own bits.
                    rawValue = (byte)((this.IOObjectUP.DataElement.Data[index] & InputTypeMask));
                }
                else if (propDesc == InputFreqProp)
                {
                    rawValue = (byte)((this.IOObjectUP.DataElement.Data[index] & InputFreqMask));
                }
                else if (propDesc == InputStateProp)
                {
                    rawValue = (byte)((this.IOObjectUP.DataElement.Data[index] & InputStateMask));
                }
            }

            // If the property was not handled here then pass it to the base display method.
            if (rawValue == null)
            {
                // This falls back to the base when no data is loaded or the descriptor is not one
                // of this class's properties.
                rawValue = base.GetRawValue(propDesc);
            }

            return rawValue;
        }

        /// <summary>
        /// Override method that changes the value of the channel properties.
        /// </summary>
        /// <param name="value">Identified value object for the channel.</param>
        /// <param name="initiator">Initiator for the property change.</param>
        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            if (value.PropDesc == InputTypeProp)
            {
                // The masked copy changes only the input-type bit and leaves the frequency and
                // state bits alone; a value outside the mask is cut off.
                CCWUtilities.BitMath.MaskedCopy(ref this.IOObjectUP.DataElement.Data[value.Index], (byte)value.Value, InputTypeMask);
                ChangedCIPObject = IOConfig;
            }
            else if (value.PropDesc == InputFreqProp)
            {
                CCWUtilities.BitMath.MaskedCopy(ref this.IOObjectUP.DataElement.Data[value.Index], (byte)value.Value, InputFreqMask);
                ChangedCIPObject = IOConfig;
            }
            else if (value.PropDesc == InputStateProp)
            {
                CCWUtilities.BitMath.MaskedCopy(ref this.IOObjectUP.DataElement.Data[value.Index], (byte)value.Value, InputStateMask);
                ChangedCIPObject = IOConfig;
            }
            // The changed object is set before the base call, so the base sees the update.
            base.ChangeValue(value, initiator);
        }
        #endregion Methods and Properties.


    }
}
}
