using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// Validator for PHI type.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class PHIValidator : CIPObjectValidator<ProcessorHardwareInformation>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tag">The tag for the validation.</param>
        public PHIValidator(string tag) : base(tag) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="attributes">The config attributes.</param>
        public PHIValidator(NameValueCollection attributes) : base(string.Empty) { }

        /// <summary>
        /// Do validate for PHI type.
        /// </summary>
        /// <param name="objectToValidate">The object to validate.</param>
        /// <param name="currentTarget">The target object to validate.</param>
        /// <param name="key">The lookup key.</param>
        /// <param name="valResults">The validation results.</param>
        protected override void DoValidate(ProcessorHardwareInformation objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // The processor catalogue number may be at most 10 characters long, and an empty
            // string passes.
            this.ValidateRange(valResults, currentTarget, "ProcessorCatalogNumber.Length", objectToValidate.ProcessorCatalogNumber.Length, 10, 0);
            this.ValidateRange(valResults, currentTarget, "ProcessorSeries", objectToValidate.ProcessorSeries, 65535, 0);
            // The base hardware catalogue number may be at most 8 characters long.
            this.ValidateRange(valResults, currentTarget, "BaseHardwareCatalogNumber.Length", objectToValidate.BaseHardwareCatalogNumber.Length, 8, 0);
            // The base series and base revision are logged under the member names given here, and
            // each must fit in 0 to 65535.
            this.ValidateRange(valResults, currentTarget, "UTCMintue", objectToValidate.BaseSeries, 65535, 0);
            this.ValidateRange(valResults, currentTarget, "UTCSecond", objectToValidate.BaseRevision, 65535, 0);
        }
    }
}
