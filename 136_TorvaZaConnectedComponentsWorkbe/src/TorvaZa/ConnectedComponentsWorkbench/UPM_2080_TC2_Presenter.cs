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
    /// Presenter for a thermocouple module whose configuration uses two bytes per channel: the even
    /// byte holds the update rate and the odd byte holds the thermocouple type, each in its low
    /// four bits.
    /// </summary>
    public class UPM_2080_TC2_Presenter : UPMChannelsPresenter
    {
        /// <summary>
        /// Constructor to initialize the TPM object.
        /// </summary>
        /// <param name="slot">Slot number of the module.</param>
        public UPM_2080_TC2_Presenter(int slot) : base(slot)
        {
        }

        #region Methods and Properties.

        /// <summary>
        /// Property that represents the thermocouple type.
        /// </summary>
        public IndexedPropDescriptor<byte> ThermocoupleTypeProp { get; private set; }


        /// <summary>
        /// The Thermocouple ID.
        /// </summary>
        private const string ThermocoupleTypeID = "ThermocoupleType";

        /// <summary>
        /// Mask for the Thermocouple Type.
        /// </summary>
        private const byte ThermocoupleTypeMask = 0x0F;

        /// <summary>
        /// Property that represents the rate of the IO module.
        /// </summary>
        public IndexedPropDescriptor<byte> UpdateRateProp { get; private set; }

        /// <summary>
        /// The property ID of the rate.
        /// </summary>
        private const string UpdateRateID = "TC2UpdateRate";

        /// <summary>
        /// Mask for the Update rate.
        /// </summary>
        private const byte UpdateRateMask = 0x0F;

        /// <summary>
        /// Update rate array in hertz.
        /// </summary>
        private float[] updateRateValueArray =
        {
            470.0f, 242.0f, 123.0f, 62.0f, 50.0f, 39.0f, 33.2f, 19.6f, 16.7f, 12.5f, 10.0f, 8.33f, 6.25f, 4.17f
        };

        /// <summary>
        /// Method to get the properties for the IO module.
        /// </summary>
        /// <param name="properties">List of properties to be updated.</param>
        protected override void DefineChannelProperties(IList<IndexedPropDescriptor> properties)
        {
            IndexedPropDescriptor<byte> thermocoupleTypeProp = new IndexedPropDescriptor<byte>(this)
            {
                MaxIndex = NumChannels - 1,
                Text = PresentationAndUIRes.UPM2080TC2ThermocoupleTypeCaption,
                ValueRangeType = RangeType.Mapped
            };

            ThermocoupleTypeProp = thermocoupleTypeProp;

            // Stored values 0 to 7 pair with the listed thermocouple types; the mask 0x0F leaves
            // room up to 15, but only these eight are offered.
            ThermocoupleTypeProp.SetMappedValueRange(new object[] {  
                (byte)0, PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeKRangeValue,
                (byte)1, PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeJRangeValue, 
                (byte)2, PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeTRangeValue, 
                (byte)3, PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeNRangeValue, 
                (byte)4, PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeBRangeValue, 
                (byte)5, PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeRRangeValue, 
                (byte)6, PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeERangeValue, 
                (byte)7, PresentationAndUIRes.UPM2080TC2ThermocoupleTypeTypeSRangeValue});
            ThermocoupleTypeProp.SetDefaultValue(0);
            properties.Add(ThermocoupleTypeProp);

            IndexedPropDescriptor<byte> updateRateProp = new IndexedPropDescriptor<byte>(this)
            {
                MaxIndex = NumChannels - 1,
                Text = PresentationAndUIRes.PlugInModuleUpdateRateCaption,
                ValueRangeType = RangeType.Mapped
            };

            UpdateRateProp = updateRateProp;

            // The formatted strings follow the order of updateRateValueArray, so entry 0 is 470
            // and entry 13 is 4.17; adding or removing a rate shifts every entry below.
            List<string> mappedValueStrings = Utilities.Utility.ConvertArraysToFormatStrings(PresentationAndUIRes.PlugModuleFreqOrRateCaption, updateRateValueArray);
            // Stored rate codes start at 1, not 0, so code N shows mappedValueStrings[N - 1]; for
            // example, code 9 shows the 16.7 entry. Code 0 has no entry.
            UpdateRateProp.SetMappedValueRange(new object[] {
                (byte)1, mappedValueStrings[0], 
                (byte)2, mappedValueStrings[1], 
                (byte)3, mappedValueStrings[2],
                (byte)4, mappedValueStrings[3], 
                (byte)5, mappedValueStrings[4], 
                (byte)6, mappedValueStrings[5], 
                (byte)7, mappedValueStrings[6],
                (byte)8, mappedValueStrings[7], 
                (byte)9, mappedValueStrings[8],
                (byte)10, mappedValueStrings[9], 
                (byte)11, mappedValueStrings[10],
                (byte)12, mappedValueStrings[11],
                (byte)13, mappedValueStrings[12],
                (byte)14, mappedValueStrings[13]});
            // Default code 9 selects the ninth rate in the array, 16.7.
            UpdateRateProp.SetDefaultValue(9);
            properties.Add(UpdateRateProp);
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
                if (propDesc == ThermocoupleTypeProp)
                {
                    // Channel 1 reads the type from byte 3, since each channel uses two bytes and
                    // the type sits in the odd byte.
                    rawValue = (byte)((this.IOObjectUP.DataElement.Data[(index * 2) + 1] & ThermocoupleTypeMask));
                }
                else if (propDesc == UpdateRateProp)
                {
                    // Channel 1 reads the rate from byte 2; only the low four bits count, and the
                    // high bits are ignored.
                    rawValue = (byte)((this.IOObjectUP.DataElement.Data[(index * 2)] & UpdateRateMask));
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
            if (value.PropDesc == ThermocoupleTypeProp)
            {
                // The masked copy changes only the low four bits of the odd byte, leaving the high
                // bits as they are.
                CCWUtilities.BitMath.MaskedCopy(ref this.IOObjectUP.DataElement.Data[value.Index * 2 + 1], (byte)value.Value, ThermocoupleTypeMask);
                // Marks the configuration object as changed; this must happen before the base
                // call.
                ChangedCIPObject = IOConfig;
            }
            else if (value.PropDesc == UpdateRateProp)
            {
                // The same masked rule applies to the even byte, so the rate and type never
                // overwrite each other.
                CCWUtilities.BitMath.MaskedCopy(ref this.IOObjectUP.DataElement.Data[value.Index * 2], (byte)value.Value, UpdateRateMask);
                ChangedCIPObject = IOConfig;
            }

            base.ChangeValue(value, initiator);
        }
        #endregion Methods and Properties.


    }
}
}
