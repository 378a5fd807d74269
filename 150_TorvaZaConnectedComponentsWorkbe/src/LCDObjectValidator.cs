using System.Collections.Specialized;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// Validator for LCDObject type.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class LCDObjectValidator : CIPObjectValidator<LCDObject>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tag">The tag of the validator.</param>
        public LCDObjectValidator(string tag) : base(tag) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="attributes">The config attributes.</param>
        public LCDObjectValidator(NameValueCollection attributes) : base(string.Empty) { }

        /// <summary>
        /// Do validate for LCDObject type.
        /// </summary>
        /// <param name="objectToValidate">The object to validate.</param>
        /// <param name="currentTarget">The current target to validate.</param>
        /// <param name="key">The lookup key.</param>
        /// <param name="valResults">The validation result.</param>
        protected override void DoValidate(LCDObject objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // A null LCD object is skipped without reporting anything.
            if (objectToValidate == null)
            {
                return;
            }

            this.ValidateRange(valResults, currentTarget, "LCD.TO", objectToValidate.TO, 65535, 0);
            // Contrast must be between 15 and 35 inclusive.
            this.ValidateRange(valResults, currentTarget, "LCD.CNST", objectToValidate.CNST, 35, 15);
            // The BKTM value must be between 10 and 120 inclusive.
            this.ValidateRange(valResults, currentTarget, "LCD.BKTM", objectToValidate.BKTM, 120, 10);
        }
    }
}
