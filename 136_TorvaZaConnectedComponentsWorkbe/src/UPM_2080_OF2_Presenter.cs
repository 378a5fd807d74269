/*
 * Presents the output type and output state of each plug-in module channel as indexed properties
 * over the module's raw configuration bytes. Both settings share one byte per channel,
 * Data[index], with bit 0 for type and bit 7 for state. DefineChannelProperties creates the
 * descriptors, and GetRawValue and ChangeValue compare against them by reference. Reads mask the
 * channel byte, and writes copy masked bits back and set IOConfig as the changed CIP object.
 */
using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class UPM_2080_OF2_Presenter : UPMChannelsPresenter
    {
        private const string OutputTypeID = "OutputType";
        /// <summary>
        /// Type is bit 0, so its raw values are 0 for the voltage text and 1 for the current text.
        /// </summary>
        private const byte OutputTypeMask = 0x01;
        private const string OutputStateID = "OutputState";
        /// <summary>
        /// State is bit 7 and is not shifted down, so its raw values are 0 or 128.
        /// </summary>
        private const byte OutputStateMask = 0x80;

        // Constructor
        public UPM_2080_OF2_Presenter(int slot) : base(slot){}

        // Properties
        public IndexedPropDescriptor<byte> OutputTypeProp { get; private set; }
        public IndexedPropDescriptor<byte> OutputStateProp { get; private set; }

        protected override void DefineChannelProperties(IList<IndexedPropDescriptor> properties)
        {
            // Define Output Type
            this.OutputTypeProp = new IndexedPropDescriptor<byte>(this)
            {
                MaxIndex = NumChannels - 1,
                Text = PresentationAndUIRes.UPM2080OF2OutputTypeCaption,
                ValueRangeType = RangeType.MappedValues
            };
            // The keys are the masked raw bits that GetRawValue returns, paired with resource
            // display texts.
            this.OutputTypeProp.SetMappedValueRange(new object[] { (byte)0, PresentationAndUIRes.PlugInModuleVoltageRangeValue, (byte)1, PresentationAndUIRes.PlugInModuleInputTypeCurrentRangeValue });
            this.OutputTypeProp.SetDefaultValue(0);
            properties.Add(this.OutputTypeProp);

            // Define Output State
            this.OutputStateProp = new IndexedPropDescriptor<byte>(this)
            {
                MaxIndex = NumChannels - 1,
                Text = PresentationAndUIRes.UPM2080OF2OutputStateCaption,
                ValueRangeType = RangeType.MappedValues
            };
            // Enabled is keyed as 128, not 1, because GetRawValue returns the 0x80 bit in place.
            this.OutputStateProp.SetMappedValueRange(new object[] { (byte)0, PresentationAndUIRes.PresentationAndUIDisabledRangeValue, (byte)128, PresentationAndUIRes.PresentationAndUIEnabledRangeValue });
            this.OutputStateProp.SetDefaultValue(0);
            properties.Add(this.OutputStateProp);
        }

        protected override object GetRawValue(IndexedPropDescriptor propDesc, int index)
        {
            object value = null;

            if (IsDataAvailable)
            {
                if (propDesc == this.OutputTypeProp)
                {
                    // For example, a channel byte of 0x81 reads as type 1 here and as state 128
                    // below.
                    value = (byte)(this.IOObjectUP.DataElement.Data[index] & OutputTypeMask);
                }
                else if (propDesc == this.OutputStateProp)
                {
                    value = (byte)(this.IOObjectUP.DataElement.Data[index] & OutputStateMask);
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
            if (value.PropDesc == this.OutputTypeProp)
            {
                // Writes into the channel's byte under the same mask that GetRawValue reads with.
                BitMath.MaskedCopy(ref this.IOObjectUP.DataElement.Data[value.Index], (byte)value.Value, OutputTypeMask);

                // Records the IO configuration as the changed CIP object.
                this.ChangedCIPObject = this.IOConfig;
            }
            else if (value.PropDesc == this.OutputStateProp)
            {
                BitMath.MaskedCopy(ref this.IOObjectUP.DataElement.Data[value.Index], (byte)value.Value, OutputStateMask);

                this.ChangedCIPObject = this.IOConfig;
            }

            // Runs for every value, including those handled above.
            base.ChangeValue(value, initiator);
        }
    }
}
