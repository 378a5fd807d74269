/*
 * Checks an expansion IO auto-configuration record and logs every failure into the supplied
 * ValidationResults. The header size and object count are bounded first, and the declared count is
 * compared with the generic structure elements only when that array exists. Each expansion element
 * then has its packed ModuleNumber split into slot and module type, and its size and identity
 * fields range-checked. Unlike AutoConfigValidator, the expansion elements are not counted against
 * the generic elements.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.IOFramework;
using System.Collections.Specialized;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class ExpansionIOAutoConfigVaildator : CIPObjectValidator<ExpansionIOAutoConfig>
    {
        public ExpansionIOAutoConfigVaildator(string tag)
            : base(tag)
        {
        }

        public ExpansionIOAutoConfigVaildator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        protected override void DoValidate(ExpansionIOAutoConfig objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // A null record or results collection throws instead of returning quietly.
            if (objectToValidate == null || valResults == null)
            {
                throw new ArgumentNullException();
            }
            ValidateRange(valResults, currentTarget, "Size", objectToValidate.FileSize, 65535, 0);
            ValidateRange(valResults, currentTarget, "Number of Objects", objectToValidate.NumberOfObjects, UInt16.MaxValue, 0);
            // When the structure array is null, no mismatch is reported even if NumberOfObjects is
            // nonzero.
            if (objectToValidate.IOObjectAutoStructureElements != null)
            {
                if (objectToValidate.NumberOfObjects != objectToValidate.IOObjectAutoStructureElements.Length)
                {
                    string strErrorMessage = GetInconsistentMembersMessage("Number of Objects", objectToValidate.NumberOfObjects, "Number of Structure Elements", objectToValidate.IOObjectAutoStructureElements.Length);
                    LogValidationResult(valResults, strErrorMessage, currentTarget, ValUtils.JoinMembers("Number of Objects", "Number of Structure Elements"));
                }
            }

            if (objectToValidate.ExpansionIOAutoStructureElements != null)
            {
                // The slot sits in bits 0–4 and the module type in the following eight bits;
                // below, the type must be exactly 1 and the slot from 1 to 31. For example, 37
                // decodes to slot 5 and type 1.
                BitVector32.Section MSBitSlot = BitVector32.CreateSection(31);
                BitVector32.Section MSBitModType = BitVector32.CreateSection(255, MSBitSlot);

                foreach (ExpansionIOAutoConfigurationStructureElement ioStruElement in objectToValidate.ExpansionIOAutoStructureElements)
                {
                    BitVector32 bvElement = new BitVector32(ioStruElement.ModuleNumber);

                    ValidateRange(valResults, currentTarget, "Module Type of IO", bvElement[MSBitModType], 1, 1);
                    ValidateRange(valResults, currentTarget, "Slot ID of the Module", bvElement[MSBitSlot], 31, 1);
                    ValidateRange(valResults, currentTarget, "Number of Input Channel", ioStruElement.NumberOfInputChannel, byte.MaxValue, 0);
                    ValidateRange(valResults, currentTarget, "Number of Output Channel", ioStruElement.NumberOfOutputChannel, byte.MaxValue, 0);
                    // The word count is capped at Int16.MaxValue (32767), not at the unsigned
                    // 16-bit maximum used for the identity fields.
                    ValidateRange(valResults, currentTarget, "Number of  Words", ioStruElement.NumberOfWord, Int16.MaxValue, 0);
                    ValidateRange(valResults, currentTarget, "Vendor ID", ioStruElement.VendorID, UInt16.MaxValue, 0);
                    ValidateRange(valResults, currentTarget, "Product Type", ioStruElement.ProductType, UInt16.MaxValue, 0);
                    ValidateRange(valResults, currentTarget, "Product Code", ioStruElement.ProductCode, UInt16.MaxValue, 0);
                    ValidateRange(valResults, currentTarget, "Series Revision", ioStruElement.SeriesRevision, UInt16.MaxValue, 0);
                    ValidateRange(valResults, currentTarget, "Features Word 0", ioStruElement.FeaturesWord0, UInt16.MaxValue, 0);
                    ValidateRange(valResults, currentTarget, "Features Word 1", ioStruElement.FeaturesWord1, UInt16.MaxValue, 0);
                }
            }
        }
    }
}
