/*
 * Bounds an expansion IO input data record: the module count and every address offset must fit in
 * the unsigned 16-bit range.
 */
using System;
using System.Collections.Specialized;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using SELDALOR.IOFramework;

namespace Micro800DeviceDetailsValidators
{
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class ExpansionIOInputDataVaildator : CIPObjectValidator<ExpansionIOInputData>
    {
        public ExpansionIOInputDataVaildator(string tag)
            : base(tag)
        {
        }

        public ExpansionIOInputDataVaildator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        protected override void DoValidate(ExpansionIOInputData objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            ValidateRange(valResults, currentTarget, "Number of module ", objectToValidate.NumberOfModules, UInt16.MaxValue, 0);
            // Each offset is logged under its own member name, such as "AddressOffset 0" or
            // "AddressOffset 1", so a failure points to its index. An empty array leaves only the
            // module count checked.
            for (int i = 0; i < objectToValidate.AddressOffset.Length; i++)
            {
                ValidateRange(valResults, currentTarget, "AddressOffset " + i, objectToValidate.AddressOffset[i], UInt16.MaxValue, 0);
            }
        }
    }
}
