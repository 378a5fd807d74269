/*
 * Checks a technical-support fault log: the catalog number length, the firmware versions, the
 * hard-fault start index and count, each entry of the hard-fault array, and the single
 * non-hard-fault record. A null log or a null results collection throws ArgumentNullException
 * instead of being skipped.
 */
using System;
using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class TechnicalSupportFaultLogValidator : CIPObjectValidator<TechnicalSupportFaultLog>
    {
        public TechnicalSupportFaultLogValidator(string tag) : base(tag) { }

        /// <summary>
        /// This constructor ignores the configuration attributes and leaves the tag empty.
        /// </summary>
        public TechnicalSupportFaultLogValidator(NameValueCollection attributes) : base(string.Empty) { }

        protected override void DoValidate(TechnicalSupportFaultLog objectToValidate, object currentTarget, string key, Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults valResults)
        {
            if(null == objectToValidate || null == valResults)
            {
                throw new ArgumentNullException();
            }

            // A catalog number of up to 10 characters passes, including an empty one. A null
            // catalog number throws when its Length is read.
            ValidateRange(valResults, currentTarget, "Processor Catalog Number", objectToValidate.ProcessorCatalogNumber.Length, 10L, 0L);
            // Both firmware versions are bounded by the full UInt16 range.
            ValidateRange(valResults, currentTarget, "Boot FW version", objectToValidate.BootFWVersion, UInt16.MaxValue, UInt16.MinValue);
            ValidateRange(valResults, currentTarget, "OS FW version", objectToValidate.OSFWVersion, UInt16.MaxValue, UInt16.MinValue);
            // The start index runs from 0 to 9, while the count may reach 10.
            ValidateRange(valResults, currentTarget, "Start Index for Hard Fault", objectToValidate.StartIndexForHardFault, 9, UInt16.MinValue);
            ValidateRange(valResults, currentTarget, "Number of Hard Fault", objectToValidate.NumberOfHardFault, 10, UInt16.MinValue);

            // Every element of HardFaultInformationLogArray is checked using the same field names,
            // so results from different entries cannot be told apart by name alone.
            foreach(HardFaultInformation fault in objectToValidate.HardFaultInformationLogArray)
            {
                ValidateRange(valResults, currentTarget, "Controller Mode", fault.ControllerMode, UInt16.MaxValue, UInt16.MinValue);
                ValidateRange(valResults, currentTarget, "Index of Hard fault", fault.IndexOfHardFault, UInt16.MaxValue, UInt16.MinValue);
                ValidateRange(valResults, currentTarget, "Fault code", fault.FaultCode, UInt16.MaxValue, UInt16.MinValue);
                ValidateRange(valResults, currentTarget, "Test ID", fault.TestID, UInt16.MaxValue, UInt16.MinValue);
                ValidateRange(valResults, currentTarget, "Fault source", fault.FaultSource, byte.MaxValue, byte.MinValue);
                ValidateRange(valResults, currentTarget, "New Error flag", fault.NewErrorFlag, byte.MaxValue, byte.MinValue);
                ValidateRange(valResults, currentTarget, "Fault Address", fault.FaultAddress, UInt32.MaxValue, UInt32.MinValue);
                ValidateRange(valResults, currentTarget, "System stack pointer", fault.SystemStackPointer, UInt32.MaxValue, UInt32.MinValue);
                // The free-form area is the only field checked against UInt64 bounds.
                ValidateRange(valResults, currentTarget, "Free form area", fault.FreeFormArea, UInt64.MaxValue, UInt64.MinValue);
                ValidateRange(valResults, currentTarget, "Boot reset reason", fault.BootResetReason, byte.MaxValue, byte.MinValue);
                ValidateRange(valResults, currentTarget, "BootWatchDog reset occured", fault.BootWatchdogResetOccured, byte.MaxValue, byte.MinValue);
                ValidateRange(valResults, currentTarget, "CRC", fault.CRC, UInt16.MaxValue, UInt16.MinValue);
            }

            // The non-hard-fault record reuses the names Controller Mode, Fault code and CRC, so
            // its results share names with those from the hard-fault entries.
            ValidateRange(valResults, currentTarget, "Controller Mode", objectToValidate.NonHardFaultInformationLog.ControllerMode, UInt16.MaxValue, UInt16.MinValue);
            ValidateRange(valResults, currentTarget, "Fault code", objectToValidate.NonHardFaultInformationLog.FaultCode, UInt16.MaxValue, UInt16.MinValue);
            ValidateRange(valResults, currentTarget, "CRC", objectToValidate.NonHardFaultInformationLog.CRC, UInt16.MaxValue, UInt16.MinValue);
        }
    }
}
