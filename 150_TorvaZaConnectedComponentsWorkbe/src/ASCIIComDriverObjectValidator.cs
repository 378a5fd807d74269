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
    /// Registered as a custom validator so Enterprise Library configuration can create it by type;
    /// the attribute constructor below is the one the configuration path uses.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class ASCIIComDriverObjectValidator : CIPObjectValidator<ASCIIComDriverObject>
    {
        public ASCIIComDriverObjectValidator(string tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Configuration attributes are ignored; the validator runs with an empty tag.
        /// </summary>
        public ASCIIComDriverObjectValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        /// <summary>
        /// The loops use NumTermiChars and NumAppendChars as counts, bounded by the array lengths,
        /// so the range checks above each loop report a bad count without the loop indexing past the array.
        /// </summary>
        protected override void DoValidate(ASCIIComDriverObject objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // DeletionMode
            ValidateEnumValue(valResults, currentTarget, "DeletionMode", objectToValidate.DeletionMode, typeof(ASCIIComDriverObject.eDeletionMode));

            // NumTermiChars
            ValidateRange(valResults, currentTarget, "NumTermiChars", objectToValidate.NumTermiChars, 2, 0);

            // TermiChars
            for (int index = 0; index < objectToValidate.NumTermiChars && index < objectToValidate.TermiChars.Length; index++)
            {
                // Runs once per declared terminator, so a count of 0 checks nothing and a count of
                // 2 checks entries 0 and 1.
                ValidateRange(valResults, currentTarget, String.Format("TermiChars[{0}]", index), objectToValidate.TermiChars[index], 255, 0);
            }

            // NumAppendChars
            ValidateRange(valResults, currentTarget, "NumAppendChars", objectToValidate.NumAppendChars, 2, 0);

            // AppendChars
            for (int index = 0; index < objectToValidate.NumAppendChars && index < objectToValidate.AppendChars.Length; index++)
            {
                // Same pattern as the terminator loop: only the first NumAppendChars entries are
                // checked, up to the array length.
                ValidateRange(valResults, currentTarget, String.Format("AppendChars[{0}]", index), objectToValidate.AppendChars[index], 255, 0);
            }

            // BufferSize
            ValidateRange(valResults, currentTarget, "BufferSize", objectToValidate.BufferSize, 1024, 0);
        }
    }
}
