/*
 * Holds two validators. The first checks a USB driver object. It throws on null input and reports
 * logical addresses from 128 to 254. It compares state, status, bus speed, mode and the
 * counter-block size with nested enums, and checks that the declared media-counter length agrees
 * with the diagnostic counter array. The second checks a memory module's catalog-number length,
 * series and revision against fixed bounds. Both register as Enterprise Library custom validators
 * and collect every failure into the ValidationResults passed in.
 */
using System;
using System.Collections.Specialized;

using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
	/// <summary>
	/// Lets Enterprise Library configuration build this validator through the NameValueCollection
	/// constructor.
	/// </summary>
	[ConfigurationElementType(typeof(CustomValidatorData))]
    public class USBComDriverObjectValidator : CIPObjectValidator<USBComDriverObject>
    {
		/// <summary>
		/// The tag passes unchanged to CIPObjectValidator.
		/// </summary>
		public USBComDriverObjectValidator(string tag)
			: base(tag)
		{
		}

        /// <summary>
        /// The attribute collection is ignored, and the tag is left empty.
        /// </summary>
        public USBComDriverObjectValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

		/// <summary>
		/// After the null guard, the checks run in order with no early return. The
		/// CIPInterfaceCounters size is checked against the eCIPIntf_Len enum rather than a numeric
		/// range. The six transfer counters get the full uint range, and the media-counter length
		/// must be 0 to 65535 and must also match the diagnostic array.
		/// </summary>
		protected override void DoValidate(USBComDriverObject objectToValidate, 
											object currentTarget,
											string key,
											ValidationResults valResults)
        {
            // A null object or null results collection throws instead of producing a result, and
            // the exception carries no parameter name.
            if (objectToValidate == null || valResults == null)
            {
                throw new ArgumentNullException();
            }

            // Only 128 through 254 are reported. Values 0 to 127 pass and so does 255, so 200 logs
            // an entry while 255 does not.
            if (objectToValidate.LogicalAddress > 127 &&
                objectToValidate.LogicalAddress < 255)
            {
                    // The message uses the localized min/max template with bounds 0 and 127, and
                    // the key is the display name rather than a property name.
                    LogValidationResult(valResults, 
                                        string.Format(ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, 
                                        "Logical address", 
                                        objectToValidate.LogicalAddress, 
                                        0, 127), 
                                        currentTarget, 
                                        "Logical address");
            }

            //State
            ValidateEnumValue(valResults,
                      currentTarget,
                      "State",
                      objectToValidate.State,
                      typeof(USBComDriverObject.eState));
            //Status
            ValidateEnumValue(valResults,
                      currentTarget,
                      "Status",
                      objectToValidate.Status,
                      typeof(USBComDriverObject.eStatus));

            //BusSpeed
            ValidateEnumValue(valResults,
                      currentTarget,
                      "USB bus speed",
                      objectToValidate.BusSpeed,
                      typeof(USBComDriverObject.eBus_Speed));

            //Mode
            ValidateEnumValue(valResults,
                      currentTarget,
                      "Current mode",
                      objectToValidate.Mode,
                      typeof(USBComDriverObject.eMode));

            //Length
            ValidateEnumValue(valResults,
                      currentTarget,
                      "Size of the Interface Counters",
                      objectToValidate.CIPInterfaceCounters.Length,
                      typeof(USBComDriverObject.eCIPIntf_Len));

            //Rx_Good_Counter
            ValidateRange(valResults,
                          currentTarget,
                          "Total number of good USBCIP transfers received",
                          objectToValidate.CIPInterfaceCounters.Rx_Good_Counter,
                          uint.MaxValue, 
                          0u);

            //Rx_Bad_Counter
            ValidateRange(valResults,
                          currentTarget,
                          "Total number of bad USBCIP transfers received",
                          objectToValidate.CIPInterfaceCounters.Rx_Bad_Counter,
                          uint.MaxValue, 
                          0u);

            //Rx_Dropped_Counter
            ValidateRange(valResults,
                          currentTarget,
                          "Total number of dropped USBCIP transfers",
                          objectToValidate.CIPInterfaceCounters.Rx_Dropped_Counter,
                          uint.MaxValue, 
                          0u);

            //Tx_Good_Counter
            ValidateRange(valResults,
                          currentTarget,
                          "Total number of USBCIP transfers sent",
                          objectToValidate.CIPInterfaceCounters.Tx_Good_Counter,
                          uint.MaxValue, 
                          0u);

            //Tx_Retry_Counter
            ValidateRange(valResults,
                          currentTarget,
                          "Total number of USBCIP transfers retried",
                          objectToValidate.CIPInterfaceCounters.Tx_Retry_Counter,
                          uint.MaxValue, 
                          0u);

            //Tx_Dropped_Counter
            ValidateRange(valResults,
                          currentTarget,
                          "Total number of USBCIP transfers dropped",
                          objectToValidate.CIPInterfaceCounters.Tx_Dropped_Counter,
                          uint.MaxValue, 
                          0u);

            //USB_Media_Counters.Type
            ValidateEnumValue(valResults,
                      currentTarget,
                      "Type of Media Counters",
                      objectToValidate.USBMediaCounters.Type,
                      typeof(USBComDriverObject.eUSBMedia_cnt_Type));
                

            //USB_Media_Counters.Length
            ValidateRange(valResults,
                          currentTarget,
                          "Size of the Media Counters",
                          objectToValidate.USBMediaCounters.Length,
                          65535,
                          0);
            //USB_Media_Counters.DiagnosticCounters
            if (objectToValidate.USBMediaCounters.DiagnosticCounters == null)
            {
                // With no diagnostic array, the declared length must be 0. Length 4 with a null
                // array is reported as 4 against 0.
                if (objectToValidate.USBMediaCounters.Length != 0)
                {
                    // The compared length is passed as 0 because there is no array to measure.
                    string errorMessage = GetInconsistentMembersMessage("Size of Media Counters",
                                                                        objectToValidate.USBMediaCounters.Length, "Length of Dianostic Counters",
                                                                        0);
                    // Keyed by both display names, so the result points at the pair.
                    LogValidationResult(valResults, errorMessage, currentTarget, ValUtils.JoinMembers("Size of Media Counters", 
                                                            "Length of Dianostic Counters"));
                }
            }
            else
            {
                // With an array present, the declared length must equal its element count. Length
                // 4 with three counters is reported as 4 against 3, and Length 0 with an empty
                // array passes.
                if (objectToValidate.USBMediaCounters.Length != objectToValidate.USBMediaCounters.DiagnosticCounters.Length)
                {
                    // The message carries the declared length first and the actual array length
                    // second.
                    string errorMessage = GetInconsistentMembersMessage("Size of Media Counters", 
                                                                        objectToValidate.USBMediaCounters.Length, "Length of Dianostic Counters", 
                                                                        objectToValidate.USBMediaCounters.DiagnosticCounters.Length);
                    // Uses the same joined key as the null case, so both inconsistency paths
                    // report under one name pair.
                    LogValidationResult(valResults, errorMessage, currentTarget, ValUtils.JoinMembers("Size of Media Counters", 
                                                            "Length of Dianostic Counters"));
                }
            }
        }
    }

    /// <summary>
    /// Second validator in this file, for MemoryModule objects. It uses the same
    /// CustomValidatorData registration and the same pair of constructors.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class MemoryModuleValidator : CIPObjectValidator<MemoryModule>
    {
        /// <summary>
        /// The tag passes to the base unchanged.
        /// </summary>
        public MemoryModuleValidator(string tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Configured instances ignore their attributes and get an empty tag.
        /// </summary>
        public MemoryModuleValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        /// <summary>
        /// The catalog number is checked by its string length, 0 through 16 characters, with long
        /// bounds; series and revision are each checked for 0 through 65535.
        /// </summary>
        protected override void DoValidate(MemoryModule objectToValidate,
            object currentTarget,
            string key,
            ValidationResults valResults)
        {
            //Catalog Number
            ValidateRange(valResults,
                          currentTarget,
                          "CatalogNum.Length",
                          objectToValidate.CatalogNum.Length,
                          16L, 0L);
            //Series
            ValidateRange(valResults,
                          currentTarget,
                          "Series",
                          objectToValidate.Series,
                          65535,
                          0);
            //Revision
            ValidateRange(valResults,
                          currentTarget,
                          "Revision",
                          objectToValidate.Revision,
                          65535,
                          0);
        }
    }
}
