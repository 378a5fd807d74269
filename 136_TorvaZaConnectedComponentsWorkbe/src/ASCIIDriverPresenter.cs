/*
 * Presents an ASCII serial driver's settings as editable properties: deletion mode, XON/XOFF,
 * echo, and two terminator and two append characters. The constructor creates one descriptor per
 * setting and registers each in SupportedProperties. GetRawValue reads the current driver object
 * into display values, turning the character bytes into "0xNN" text. ChangeValue parses edits back
 * into the driver and marks it as the changed object before handing off to the base class. The two
 * IsSecond properties flag a second character that is set while the first is still the reserved
 * value.
 */
using System;
using System.Globalization;

using SELDALOR.UI.Framework;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class ASCIIDriverPresenter : DriverPresenterBase
    {
        /// <summary>
        /// Index just past the "0x" prefix, so Substring(2) leaves only the hex digits.
        /// </summary>
        private const int CharsValueStartIndex = 2;
        /// <summary>
        /// The "0x" prefix plus at least one hex digit.
        /// </summary>
        private const int ASCIIValidValueMinLength = 3;

        public ASCIIDriverPresenter(ushort instance)
            : base(instance)
        {
            this.DeletionModeProp = new PropDescriptor<ASCIIComDriverObject.eDeletionMode>(this) {
                Text = PresentationAndUIRes.ASCIIDriverDeletionModeCaption,
                ValueRangeType = RangeType.Mapped,
            };

            // Maps each of the three deletion modes to its own resource caption for the mapped
            // range.
            DeletionModeProp.SetMappedValueRange(
                ASCIIComDriverObject.eDeletionMode.Character, PresentationAndUIRes.ASCIIDriverEDeletionModeCrtRangeValue,
                ASCIIComDriverObject.eDeletionMode.Cancel, PresentationAndUIRes.ASCIIDriverEDeletionModeIgnoreRangeValue,
                ASCIIComDriverObject.eDeletionMode.Printer, PresentationAndUIRes.ASCIIDriverEDeletionModePrinterRangeValue
            );
            SupportedProperties.Add(DeletionModeProp);

            this.XONXOFFEnableProp = new PropDescriptor<bool>(this) {
                Text = PresentationAndUIRes.ASCIIDriverXonXoffCaption,
            };
            SupportedProperties.Add(XONXOFFEnableProp);

            this.EchoModeProp = new PropDescriptor<bool>(this) {
                Text = PresentationAndUIRes.ASCIIDriverEchoModeCaption,
            };
            SupportedProperties.Add(EchoModeProp);

            this.TermCharsFirstProp = new PropDescriptor<string>(this) {
                Text = PresentationAndUIRes.ASCIIDriverTermCharsCaption,
            };
            SupportedProperties.Add(TermCharsFirstProp);

            // Unlike the first character, the second terminator descriptor gets no Text caption.
            this.TermCharsSecondProp = new PropDescriptor<string>(this);
            SupportedProperties.Add(TermCharsSecondProp);

            this.AppendCharsFirstProp = new PropDescriptor<string>(this) {
                Text = PresentationAndUIRes.ASCIIDriverAppendCharsCaption,
            };
            SupportedProperties.Add(AppendCharsFirstProp);

            this.AppendCharsSecondProp = new PropDescriptor<string>(this);
            SupportedProperties.Add(AppendCharsSecondProp);
        }

        protected override Guid DriverClassID { get { return SuperTDBConstants.GUID_ASCII; } }

        /// <summary>
        /// Null when there is no driver object or it is not an ASCIIComDriverObject, which makes
        /// GetRawValue fall back to the base class.
        /// </summary>
        private ASCIIComDriverObject ASCIIDriver { get { return DriverObject as ASCIIComDriverObject; } }

        public PropDescriptor<ASCIIComDriverObject.eDeletionMode> DeletionModeProp { get; private set; }

        public PropDescriptor<bool> XONXOFFEnableProp { get; private set; }

        public PropDescriptor<bool> EchoModeProp { get; private set; }

        public PropDescriptor<string> TermCharsFirstProp { get; private set; }

        public PropDescriptor<string> AppendCharsFirstProp { get; private set; }

        public PropDescriptor<string> TermCharsSecondProp { get; private set; }

        public PropDescriptor<string> AppendCharsSecondProp { get; private set; }

        /// <summary>
        /// True when there is no driver. Otherwise the result comes from IsSecondCharValid on the
        /// append bytes.
        /// </summary>
        public bool IsSecondAppendCharValid
        {
            get 
            {
                return (this.ASCIIDriver == null) || this.IsSecondCharValid(this.ASCIIDriver.AppendChars);
            } 
        }

        public bool IsSecondTermCharValid
        {
            get 
            {
                return (this.ASCIIDriver == null) || this.IsSecondCharValid(this.ASCIIDriver.TermiChars);
            }
        }

        /// <summary>
        /// Returns the descriptor's current value from the driver. The character bytes are
        /// formatted as two upper-case hex digits, so byte 13 reads "0x0D".
        /// </summary>
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            object rawValue = null;

            if (this.ASCIIDriver != null)
            {
                if (propDesc == this.DeletionModeProp)
                {
                    rawValue = this.ASCIIDriver.DeletionMode;
                }
                else if (propDesc == this.XONXOFFEnableProp)
                {
                    rawValue = this.ASCIIDriver.XONXOFFEnable;
                }
                else if (propDesc == this.EchoModeProp)
                {
                    rawValue = this.ASCIIDriver.EchoMode;
                }
                else if (propDesc == this.TermCharsFirstProp)
                {
                    rawValue = String.Format("0x{0:X2}", this.ASCIIDriver.TermiChars[0]);
                }
                else if (propDesc == this.TermCharsSecondProp)
                {
                    rawValue = String.Format("0x{0:X2}", this.ASCIIDriver.TermiChars[1]);
                }
                else if (propDesc == this.AppendCharsFirstProp)
                {
                    rawValue = String.Format("0x{0:X2}", this.ASCIIDriver.AppendChars[0]);
                }
                else if (propDesc == this.AppendCharsSecondProp)
                {
                    rawValue = String.Format("0x{0:X2}", this.ASCIIDriver.AppendChars[1]);
                }                
            }

            // Reached when there is no driver or the descriptor is not one of this class's seven.
            // Base descriptors are resolved there.
            if (rawValue == null)
            {
                rawValue = base.GetRawValue(propDesc);
            }

            return rawValue;
        }

        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            Utility.VerifyParamNotNull(value, "value");

            // Each branch writes one setting into the driver and then records the driver in
            // ChangedCIPObject. The base call still runs for descriptors that match no branch.
            if (value.PropDesc == DeletionModeProp)
            {
                this.ASCIIDriver.DeletionMode = (ASCIIComDriverObject.eDeletionMode)value.Value;
                this.ChangedCIPObject = this.ASCIIDriver;
            }
            else if (value.PropDesc == XONXOFFEnableProp)
            {
                this.ASCIIDriver.XONXOFFEnable = (bool)value.Value;
                this.ChangedCIPObject = this.ASCIIDriver;
            }
            else if (value.PropDesc == EchoModeProp)
            {
                this.ASCIIDriver.EchoMode = (bool)value.Value;
                this.ChangedCIPObject = this.ASCIIDriver;
            }
            else if (value.PropDesc == TermCharsFirstProp)
            {
                string tempValue = (string)value.Value;
                this.ASCIIDriver.TermiChars[0] = ConvertHexStringToByte(tempValue);
                this.ChangedCIPObject = this.ASCIIDriver;
            }
            else if (value.PropDesc == TermCharsSecondProp)
            {
                string tempValue = (string)value.Value;
                this.ASCIIDriver.TermiChars[1] = ConvertHexStringToByte(tempValue); 
                this.ChangedCIPObject = this.ASCIIDriver;
            }
            else if (value.PropDesc == AppendCharsFirstProp)
            {
                string tempValue = (string)value.Value;
                this.ASCIIDriver.AppendChars[0] = ConvertHexStringToByte(tempValue);
                this.ChangedCIPObject = this.ASCIIDriver;
            }
            else if (value.PropDesc == AppendCharsSecondProp)
            {
                string tempValue = (string)value.Value;
                this.ASCIIDriver.AppendChars[1] = ConvertHexStringToByte(tempValue);
                this.ChangedCIPObject = this.ASCIIDriver;
            }

            base.ChangeValue(value, initiator);
        }

        /// <summary>
        /// Returns the reserved character value unless the text has a "0x" prefix (any case)
        /// followed by at least one character. Then it parses the rest as hex: "0x0D" gives 13, and
        /// "0x" alone gives the reserved value.
        /// </summary>
        private byte ConvertHexStringToByte(string parm)
        {
            byte byteConvertedValue = PPICDConstants.ReservedAppendAndTermChars; // default value
            if (!string.IsNullOrEmpty(parm) && (parm.Length >= ASCIIValidValueMinLength) && parm.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                byteConvertedValue = Utility.ByteParse(parm.Substring(CharsValueStartIndex), NumberStyles.HexNumber, CultureInfo.CurrentCulture);
            }

            return byteConvertedValue;
        }

        /// <summary>
        /// False only when the array has the maximum character count, the first byte is reserved
        /// and the second is not. A null or shorter array counts as valid.
        /// </summary>
        private bool IsSecondCharValid(byte[] charsConfig)
        {
            return !((charsConfig != null) && (charsConfig.Length == PPICDConstants.ASCIICharsNumMaxValue)
                && (charsConfig[0] == PPICDConstants.ReservedAppendAndTermChars) && (charsConfig[1] != PPICDConstants.ReservedAppendAndTermChars));
        }
    }
}
