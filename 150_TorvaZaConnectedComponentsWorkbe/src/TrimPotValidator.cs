/*
 * Validates a trim-pot configuration. The count must be 0..42, and each record's packed ID, limits
 * and value are checked one record at a time. A null object or a null results collection throws
 * ArgumentNullException instead of being skipped.
 */
using System;
using System.Collections.Specialized;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// Validator for TrimPot type.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class TrimPotValidator : CIPObjectValidator<TrimPot>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tag">The tag for the validation.</param>
        public TrimPotValidator(string tag) : base(tag) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="attributes">The config attributes.</param>
        public TrimPotValidator(NameValueCollection attributes) : base(string.Empty) { }

        /// <summary>
        /// Do validate for TrimPot type.
        /// </summary>
        /// <param name="objectToValidate">The object to validate.</param>
        /// <param name="currentTarget">The target object to validate.</param>
        /// <param name="key">The lookup key.</param>
        /// <param name="valResults">The result of the validation.</param>
        protected override void DoValidate(TrimPot objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            if (objectToValidate == null || valResults == null)
            {
                throw new ArgumentNullException();
            }

            // The count is checked on its own; nothing compares it with the number of records in
            // TrimPots.
            this.ValidateRange(valResults, currentTarget, "NumberOfTrimPots", objectToValidate.NumberOfTrimPots, 42, 0);

            // The ID packs four fields: bits 13-15 hold the module type (mask 0x07), bits 8-12 the
            // slot (mask 0x1F), bits 4-7 the trim-pot type and bits 0-3 the ID inside the module
            // (mask 0x0F each). For ID 0x2312 this gives module type 1, slot 3, trim-pot type 1
            // and inside ID 2.
            ushort idMask = 0x07;
            ushort maxInsideModuleID = 0x1F;
            ushort maxTrimpotType = 0x0F;
            ushort maxInslotID = 0x0F;

            foreach (TrimPotData record in objectToValidate.TrimPots)
            {
                // The module type must not exceed the value of ContainsIO_UsesIDClass3.
                this.ValidateRange(valResults, currentTarget, "TrimPotID-ModuleType", (record.ID >> 13) & idMask, (long)TrimPot.eModuleType.ContainsIO_UsesIDClass3, 0);

                // Each module type sets its own slot and inside-module ranges. A type matching
                // none of the three cases gets neither check.
                switch ((TrimPot.eModuleType)((record.ID >> 13) & idMask))
                {
                    case TrimPot.eModuleType.BuiltInIO:
                        // Built-in I/O must sit in exactly the BuiltInIO slot and may use all 16
                        // inside IDs. The other two types use slots 1..31 or 1..5, with inside IDs
                        // 0..7.
                        this.ValidateRange(valResults, currentTarget, "TrimPotID-SlotID", (record.ID >> 8) & maxInsideModuleID, (long)TrimPot.eSlotIDBuiltInIO.BuiltInIO, (long)TrimPot.eSlotIDBuiltInIO.BuiltInIO);
                        this.ValidateRange(valResults, currentTarget, "TrimPotID-IDInsideModule", record.ID & maxInslotID, 15, 0);
                        break;
                    case TrimPot.eModuleType.NonIO_UsesIDClass0:
                        this.ValidateRange(valResults, currentTarget, "TrimPotID-SlotID", (record.ID >> 8) & maxInsideModuleID, 31, 1);
                        this.ValidateRange(valResults, currentTarget, "TrimPotID-IDInsideModule", record.ID & maxInslotID, 7, 0);
                        break;
                    case TrimPot.eModuleType.ContainsIO_UsesIDClass3:
                        this.ValidateRange(valResults, currentTarget, "TrimPotID-SlotID", (record.ID >> 8) & maxInsideModuleID, 5, 1);
                        this.ValidateRange(valResults, currentTarget, "TrimPotID-IDInsideModule", record.ID & maxInslotID, 7, 0);
                        break;
                }

                // The trim-pot type must be 1 or 2, whatever the module type.
                this.ValidateRange(valResults, currentTarget, "TrimPotID-TrimPotType", (record.ID >> 4) & maxTrimpotType, 2, 1);
                this.ValidateRange(valResults, currentTarget, "LowerLimit", record.LowerLimit, 0xFFFF, 0x0000);
                this.ValidateRange(valResults, currentTarget, "UpperLimit", record.UpperLimit, 0xFFFF, 0x0000);

                // The limits are first checked individually and then as a pair. Equal limits pass,
                // and an inverted pair is logged under both names joined.
                if (record.UpperLimit < record.LowerLimit)
                {
                    string msg = GetInvalidMinMaxValueMessage("LowerLimit", record.LowerLimit, "UpperLimit", record.UpperLimit);
                    this.LogValidationResult(valResults, msg, currentTarget, ValUtils.JoinMembers("LowerLimit", "UpperLimit"));
                }

                // The value is bounded only to 0..0xFFFF, not to the record's own
                // LowerLimit..UpperLimit.
                this.ValidateRange(valResults, currentTarget, "TrimPotValue", record.Value, 0xFFFF, 0x0000);
            }
        }
    }
}
