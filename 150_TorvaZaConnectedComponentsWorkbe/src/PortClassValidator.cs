/*
 * Checks a CIP port class record: the version and instance fields are bounded, the instance list
 * must hold exactly as many entries as NumInstances declares, and each instance's type and number
 * must fit in 16 bits.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using SELDALOR.Micro800.Globalization;
using System.Collections.Specialized;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class PortClassValidator : CIPObjectValidator<PortClass>
    {
        public PortClassValidator(string tag)
            : base(tag)
        {
        }

        public PortClassValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        protected override void DoValidate(PortClass objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            ValidateRange(valResults, currentTarget, "MinorVer", objectToValidate.MinorVer, byte.MaxValue, 0);
            ValidateRange(valResults, currentTarget, "MajorVer", objectToValidate.MajorVer, byte.MaxValue, 0);
            ValidateRange(valResults, currentTarget, "MaxInstance", objectToValidate.MaxInstance, UInt16.MaxValue, 0);
            ValidateRange(valResults, currentTarget, "NumInstances", objectToValidate.NumInstances, UInt16.MaxValue, 0);
            ValidateRange(valResults, currentTarget, "EntryPort", objectToValidate.EntryPort, UInt16.MaxValue, 0);

            // NumInstances is passed as both bounds, which makes this an exact-count check; with
            // NumInstances 2 and three instances listed, one result is logged.
            ValidateRange(valResults, currentTarget, "PortInstances.Count", objectToValidate.PortInstances.Count, objectToValidate.NumInstances, objectToValidate.NumInstances);
            // The instances are still checked one by one after a count mismatch.
            foreach (PortClass.PortInstance portInstance in objectToValidate.PortInstances)
            {
                ValidateRange(valResults, currentTarget, "PortType", portInstance.Type, UInt16.MaxValue, 0);
                ValidateRange(valResults, currentTarget, "PortNumber", portInstance.Number, UInt16.MaxValue, 0);
            }
        }
    }
}
