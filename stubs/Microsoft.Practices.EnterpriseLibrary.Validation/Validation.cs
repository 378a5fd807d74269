// Stand-in for the Enterprise Library validation block's entry point (Microsoft.Practices.EnterpriseLibrary.Validation),
// which no package registry serves: validates an object with the validators that the program's configuration
// file names for its type in each rule set.
using System;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public static class Validation
    {
        /// <summary>
        /// Validates the target with the validators configured for its type in each given rule set (the type's
        /// default rule set when none is given); a type with none configured is valid.
        /// </summary>
        public static ValidationResults Validate<T>(T target, params string[] rulesets)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            ValidationResults results = new ValidationResults();
            string[] names = (rulesets == null || rulesets.Length == 0) ? new[] { string.Empty } : rulesets;
            foreach (string ruleset in names)
            {
                new AndCompositeValidator(ValidationSettings.Current.CreateValidators(target.GetType(), ruleset)).Validate(target, results);
            }

            return results;
        }
    }
}
