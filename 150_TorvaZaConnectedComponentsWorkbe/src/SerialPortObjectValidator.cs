/*
 * Checks a serial-port configuration object field by field. Each failed rule adds its own entry to
 * ValidationResults through the base class helpers, and validation continues after a failure. Enum
 * fields must hold declared values, and the three RTS and DCD delays must lie in 0..32767. One
 * driver value requires ASCII data bits, and the baud rate must appear in the
 * SerialPortObject.eBaudRate list.
 */
using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using Resources = SELDALOR.Micro800.Globalization.ValidationRes;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// Validator for SerialPortObject type.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class SerialPortObjectValidator : CIPObjectValidator<SerialPortObject>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public SerialPortObjectValidator(string tag) : base(tag) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="attributes">The config attributes.</param>
        public SerialPortObjectValidator(NameValueCollection attributes) : base(string.Empty) { }

        /// <summary>
        /// Do validate for SerialPortObject type.
        /// </summary>
        /// <param name="objectToValidate">The object to validate.</param>
        /// <param name="currentTarget">The target object to validate.</param>
        /// <param name="key">The lookup key.</param>
        /// <param name="valResults">The validation result.</param>
        protected override void DoValidate(SerialPortObject objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // The base helper uses Enum.IsDefined, so any number cast into the enum type that the
            // enum does not declare is reported. There is no null guard, so a null object throws
            // NullReferenceException on this first member access.
            this.ValidateEnumValue(valResults, currentTarget, "Parity", objectToValidate.Parity, typeof(SerialPortObject.eParity));
            this.ValidateEnumValue(valResults, currentTarget, "DataBits", objectToValidate.DataBits, typeof(SerialPortObject.eDataBits));
            this.ValidateEnumValue(valResults, currentTarget, "StopBits", objectToValidate.StopBits, typeof(SerialPortObject.eStopBits));
            this.ValidateEnumValue(valResults, currentTarget, "ComDriver", objectToValidate.ComDriver, typeof(SerialPortObject.eComDriver));
            // The three delays are checked independently, so if all three are out of range, all
            // three are reported.
            this.ValidateRange(valResults, currentTarget, "RTSOffDelay", objectToValidate.RTSOffDelay, 32767, 0);
            this.ValidateRange(valResults, currentTarget, "RTSSendDelay", objectToValidate.RTSSendDelay, 32767, 0);
            this.ValidateRange(valResults, currentTarget, "DCDDelay", objectToValidate.DCDDelay, 32767, 0);
            this.ValidateEnumValue(valResults, currentTarget, "ControlLine", objectToValidate.ControlLine, typeof(SerialPortObject.eControlLine));
            // The driver is compared by its integer value 0xA3, and only that driver is tied to
            // DataBits. The result is logged under both member names joined by
            // ValUtils.JoinMembers, so either field can be flagged.
            if ((int)(objectToValidate.ComDriver) == 0xA3 && objectToValidate.DataBits != SerialPortObject.eDataBits.ASCII)
            {
                string msg = this.GetInconsistentMembersMessage("ComDriver", objectToValidate.ComDriver, "DataBits", objectToValidate.DataBits);
                this.LogValidationResult(valResults, msg, currentTarget, ValUtils.JoinMembers("ComDriver", "DataBits"));
            }

            bool isValidBaudRate = false;
            // The scan keeps going after a match. A rate missing from the list leaves the flag
            // false; for example, 9600 passes only if 9600 is one of the listed values.
            foreach (uint availbaudateValue in SerialPortObject.eBaudRate)
            {
                if (objectToValidate.BaudRate == availbaudateValue)
                {
                    isValidBaudRate = true;
                }
            }

            if (!isValidBaudRate)
            {
                // Reuses the enum-value message template, with the literal "eBaudRate" as the type
                // name, and keys the result on "BaudRate".
                this.LogValidationResult(valResults, string.Format(Resources.CipObjectInvalidEnumValueMsgTemplateMessage, objectToValidate.BaudRate, "eBaudRate"), currentTarget, "BaudRate");
            }
        }
    }
}
