/*
 * Checks a Modbus serial link object: its link characteristics, unit-ID window, delays, unit
 * address, role and hybrid-mode timings. The control type is not a stored field. It is read as a
 * uint from the first four bytes of the LinkControl byte array with BitConverter, in the machine's
 * byte order, and must be 0 to 15. Every result goes into the shared ValidationResults, and no
 * check stops the others.
 */
using System;
using System.Collections.Specialized;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// The configuration attribute lets Enterprise Library build this validator through the
    /// NameValueCollection constructor.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class ModbusSerialLinkObjectValidator : CIPObjectValidator<ModbusSerialLinkObject>
    {
        /// <summary>
        /// The tag is forwarded to the base unchanged.
        /// </summary>
        public ModbusSerialLinkObjectValidator(string tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Configuration attributes are not used, and the tag is left empty.
        /// </summary>
        public ModbusSerialLinkObjectValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        /// <summary>
        /// ValidateRange arguments are maximum then minimum, so 247, 0 admits 0 through 247.
        /// </summary>
        protected override void DoValidate(ModbusSerialLinkObject objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // get sub characteristics values to validate
            uint controlType = BitConverter.ToUInt32((byte[])objectToValidate.Characteristics.LinkControl, 0);

            // validate SYSTEM-CHARACTERISTICS
            ValidateRange(valResults, currentTarget, "ControlType", controlType, 15u, 0u);
            // The serial framing settings (data rate, parity, data bits, stop bits, media and
            // protocol) are each compared with their own nested enum.
            ValidateEnumValue(valResults, currentTarget, "DataRates", objectToValidate.Characteristics.DataRates, typeof(ModbusSerialLinkObject.eDataRates));
            ValidateEnumValue(valResults, currentTarget, "Parity", objectToValidate.Characteristics.Parity, typeof(ModbusSerialLinkObject.eParity));
            ValidateEnumValue(valResults, currentTarget, "DataBits", objectToValidate.Characteristics.DataBits, typeof(ModbusSerialLinkObject.eDataBits));
            ValidateEnumValue(valResults, currentTarget, "StopBits", objectToValidate.Characteristics.StopBits, typeof(ModbusSerialLinkObject.eStopBits));
            ValidateEnumValue(valResults, currentTarget, "Media", objectToValidate.Characteristics.Media, typeof(ModbusSerialLinkObject.eMedia));
            ValidateEnumValue(valResults, currentTarget, "Protocol", objectToValidate.Characteristics.ModBusSerialProtocol, typeof(ModbusSerialLinkObject.eProtocol));

            // validate UNIT-ID-RANGE
            ValidateRange(valResults, currentTarget, "MinUnitId", objectToValidate.UnitIdRange.MinUnitId, 247, 0);
            // MaxUnitId starts at 1 while MinUnitId starts at 0, and MaxUnitId may reach 255 while
            // MinUnitId stops at 247.
            ValidateRange(valResults, currentTarget, "MaxUnitId", objectToValidate.UnitIdRange.MaxUnitId, 255, 1);
            // Order check after the two bounds: Min 10 with Max 5 is reported, while Min 5 with
            // Max 5 passes.
            if ( objectToValidate.UnitIdRange.MaxUnitId < objectToValidate.UnitIdRange.MinUnitId )
            {
                // The message names both members and gives both values, minimum first.
                string errMsg = GetInvalidMinMaxValueMessage("MinUnitId", objectToValidate.UnitIdRange.MinUnitId,
                                                             "MaxUnitId", objectToValidate.UnitIdRange.MaxUnitId );
                // The single result is keyed by both member names joined by ValUtils.JoinMembers.
                base.LogValidationResult(valResults, errMsg, currentTarget, ValUtils.JoinMembers("MinUnitId", "MaxUnitId"));
            }
            // validate DELAY-INFO
            ValidateRange(valResults, currentTarget, "ResponseTimer", objectToValidate.ResponseTimer, uint.MaxValue, 0u);
            // The delay fields share the full 0 to uint.MaxValue span, with no narrower bound.
            ValidateRange(valResults, currentTarget, "InterFrameDelay", objectToValidate.Delay.InterFrameDelay, uint.MaxValue, 0u);
            ValidateRange(valResults, currentTarget, "RTSPreDelay", objectToValidate.Delay.RTSPreDelay, uint.MaxValue, 0u);
            ValidateRange(valResults, currentTarget, "RTSPostDelay", objectToValidate.Delay.RTSPostDelay, uint.MaxValue, 0u);
            ValidateRange(valResults, currentTarget, "BroadcastPause", objectToValidate.Delay.BroadcastPause, uint.MaxValue, 0u);
            ValidateRange(valResults, currentTarget, "Gap", objectToValidate.Delay.Gap, uint.MaxValue, 0u);

            // validate UnitAddress
            ValidateRange(valResults, currentTarget, "UnitAddress", objectToValidate.UnitAddress, 247, 0);

            // validate ModbusRole
            ValidateEnumValue(valResults, currentTarget, "ModbusRole", objectToValidate.ModbusRole, typeof(ModbusSerialLinkObject.eModbusRole));
 
            // validate HYBRID-MODE-PARMS
            ValidateRange(valResults, currentTarget, "MediaSenseDuration", objectToValidate.HybridModeParameters.MediaSenseDuration, 65535, 0);
            // Each hybrid-mode timing allows 0 through 65535.
            ValidateRange(valResults, currentTarget, "MaximumBackoffPeriod", objectToValidate.HybridModeParameters.MaximumBackoffPeriod, 65535, 0);
            ValidateRange(valResults, currentTarget, "NetworkTurnaroundDelay", objectToValidate.HybridModeParameters.NetworkTurnaroundDelay, 65535, 0);
        }
    }
}
