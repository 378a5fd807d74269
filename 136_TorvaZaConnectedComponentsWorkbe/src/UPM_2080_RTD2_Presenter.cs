/*
 * Presents the RTD type and update rate of each plug-in RTD module channel as indexed properties
 * over the module's raw configuration bytes. Each channel owns two bytes: Data[2*index] holds the
 * update rate code and Data[2*index+1] holds the RTD type code, both in the low four bits.
 * DefineChannelProperties builds the descriptors and their mapped value lists. GetRawValue masks
 * the stored byte to read a code, and ChangeValue copies a new code back under the same mask and
 * sets IOConfig as changed.
 */
using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class UPM_2080_RTD2_Presenter : UPMChannelsPresenter
    {
        private const string RTDTypePropID = "RTDType";
        /// <summary>
        /// This is the low nibble of the channel's second byte; codes 0 to 10 are mapped, though
        /// the mask allows up to 15.
        /// </summary>
        private const byte RTDTypeMask = 0x0f;
        private const string RTDUpdateRatePropID = "RTDUpdateRate";
        /// <summary>
        /// Same mask value as the type, but applied to the channel's first byte.
        /// </summary>
        private const byte RTDUpdateRateMask = 0x0f;

        // Constructor
        public UPM_2080_RTD2_Presenter(int slot) : base(slot){}

        // Properties
        public IndexedPropDescriptor<byte> RTDTypeProp { get; private set; }
        public IndexedPropDescriptor<byte> UpdateRateProp { get; private set; }

        // Value Arrays
        private float[] updateRateValueArray = new float[] {470f, 242f, 123f, 62f, 50f, 39f, 33.2f, 19.6f, 16.7f, 12.5f, 10f, 8.33f, 6.25f, 4.17f };

        /// <summary>
        /// The rate list pairs codes 1 to 14 with updateRateValueArray entries 0 to 13, so code n
        /// shows the nth rate: code 1 is 470 and code 14 is 4.17.
        /// </summary>
        protected override void DefineChannelProperties(IList<IndexedPropDescriptor> properties)
        {
            IndexedPropDescriptor<byte> tempVar = new IndexedPropDescriptor<byte>(this);
            // The descriptor gets its ID from the RTDType constant.
            tempVar.ID = RTDTypePropID;
            tempVar.MaxIndex = NumChannels - 1;
            tempVar.Text = PresentationAndUIRes.UPM2080RTD2RTDTypeCaption;
            tempVar.ValueRangeType = RangeType.MappedValues;
            this.RTDTypeProp = tempVar;
            // Codes 0 to 10 map one-to-one to the RTD type texts, and code 0 is the default.
            this.RTDTypeProp.SetMappedValueRange(new object[] { (byte)0, PresentationAndUIRes.PlugInModuleRTDType100Pt385RangeValue,
                (byte)1, PresentationAndUIRes.PlugInModuleRTDType200Pt385RangeValue,
                (byte)2, PresentationAndUIRes.PlugInModuleRTDType500Pt385RangeValue,
                (byte)3, PresentationAndUIRes.PlugInModuleRTDType1000Pt385RangeValue,
                (byte)4, PresentationAndUIRes.PlugInModuleRTDType100Pt392RangeValue,
                (byte)5, PresentationAndUIRes.PlugInModuleRTDType200Pt392RangeValue,
                (byte)6, PresentationAndUIRes.PlugInModuleRTDType500Pt392RangeValue,
                (byte)7, PresentationAndUIRes.PlugInModuleRTDType1000Pt392RangeValue,
                (byte)8, PresentationAndUIRes.PlugInModuleRTDType10Cu427RangeValue,
                (byte)9, PresentationAndUIRes.PlugInModuleRTDType120Ni672RangeValue,
                (byte)10, PresentationAndUIRes.PlugInModuleRTDType604NiFe518RangeValue});
            this.RTDTypeProp.SetDefaultValue(0);
            properties.Add(this.RTDTypeProp);

            IndexedPropDescriptor<byte> tempVar2 = new IndexedPropDescriptor<byte>(this);
            tempVar2.ID = RTDUpdateRatePropID;
            tempVar2.MaxIndex = NumChannels - 1;
            tempVar2.Text = PresentationAndUIRes.PlugInModuleUpdateRateCaption;
            tempVar2.ValueRangeType = RangeType.MappedValues;
            this.UpdateRateProp = tempVar2;
            // Builds one caption per entry of updateRateValueArray from the
            // PlugModuleFreqOrRateCaption resource; the mapping below reads indices 0 to 13, so
            // the list needs fourteen entries.
            List<string> strArray = Utility.ConvertArraysToFormatStrings(PresentationAndUIRes.PlugModuleFreqOrRateCaption, updateRateValueArray);
            // There is no code 0 entry for the update rate; the codes start at 1 with the first
            // rate.
            this.UpdateRateProp.SetMappedValueRange(new object[] {(byte)1, strArray[0]
                , (byte)2, strArray[1]
                , (byte)3, strArray[2]
                , (byte)4, strArray[3]
                , (byte)5, strArray[4]
                , (byte)6, strArray[5]
                , (byte)7, strArray[6]
                , (byte)8, strArray[7]
                , (byte)9, strArray[8]
                , (byte)10, strArray[9]
                , (byte)11, strArray[10]
                , (byte)12, strArray[11]
                , (byte)13, strArray[12]
                , (byte)14, strArray[13]});
            // Default code 9 maps to strArray[8], the 12.5 entry.
            this.UpdateRateProp.SetDefaultValue(9);
            properties.Add(this.UpdateRateProp);
        }

        protected override object GetRawValue(IndexedPropDescriptor propDesc, int index)
        {
            object value = null;

            if (IsDataAvailable)
            {
                if (propDesc == this.RTDTypeProp)
                {
                    // For example, channel 1 reads its RTD type from byte 3 and its update rate
                    // from byte 2.
                    value = (byte)(this.IOObjectUP.DataElement.Data[2 * index + 1] & RTDTypeMask);
                }
                else if (propDesc == this.UpdateRateProp)
                {
                    value = (byte)(this.IOObjectUP.DataElement.Data[2 * index] & RTDUpdateRateMask);
                }
            }

            // With no data yet, or for a descriptor this class does not own, the base value is
            // used, looked up without the channel index.
            if (value == null)
            {
                // Let parent class handle the value determination.
                value = base.GetRawValue(propDesc);
            }

            return value;
        }

        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            if (value.PropDesc == this.RTDTypeProp)
            {
                // The byte index here must match the one in GetRawValue, or a change would be
                // written into the other setting's byte.
                BitMath.MaskedCopy(ref this.IOObjectUP.DataElement.Data[2 * value.Index + 1], (byte)value.Value, RTDTypeMask);

                // Records the IO configuration as the changed CIP object.
                this.ChangedCIPObject = this.IOConfig;
            }
            else if (value.PropDesc == this.UpdateRateProp)
            {
                BitMath.MaskedCopy(ref this.IOObjectUP.DataElement.Data[2 * value.Index], (byte)value.Value, RTDUpdateRateMask);

                this.ChangedCIPObject = this.IOConfig;
            }

            // Runs for every value, including those handled above.
            base.ChangeValue(value, initiator);
        }
    }
}
