// Stand-in for the Enterprise Library validation block's composite validator (Microsoft.Practices.EnterpriseLibrary
// .Validation.Validators), which no package registry serves: runs every validator of a rule set on the object.
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>Valid when each of its validators finds the object valid; the results of all are kept.</summary>
    public class AndCompositeValidator : Validator
    {
        private readonly List<Validator> validators;

        public AndCompositeValidator(IEnumerable<Validator> validators) : base(null, null)
        {
            this.validators = new List<Validator>(validators);
        }

        protected override string DefaultMessageTemplate
        {
            get { return null; }
        }

        public override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            foreach (Validator validator in validators)
            {
                validator.DoValidate(objectToValidate, currentTarget, key, validationResults);
            }
        }
    }
}
