using System;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWInitAndValidate
{
    public static class CCWValidation
    {
        /// <summary>
        /// Returns the validation errors for the specified target based on the corresponding
        /// validation elements specified in the configuration file.
        /// </summary>
        public static ICollection<IValidationResult> Validate(object target)
        {
            ICollection<IValidationResult> results = null;
            // Passing null for member and no rule sets means the "Default" rule set is used; the
            // result is never null, and is empty when the target passes.
            Validate(target, null, ref results);
            return results;
        }

        /// <summary>
        /// Returns the validation errors for the specified target and member based on the corresponding
        /// validation elements specified in the configuration file.
        /// </summary>
        public static ICollection<IValidationResult> Validate(object target, string member)
        {
            ICollection<IValidationResult> results = null;
            Validate(target, member, ref results);
            return results;
        }

        /// <summary>
        /// Returns the validation errors for the specified target and rule set. The specified rule set
        /// is used when creating or looking up the Validators to use, and all validation is performed against the rules in that rule set.
        /// <remarks>
        /// Leave the ruleset parameter null to use the default rule set.
        /// </remarks>
        /// </summary>
        public static ICollection<IValidationResult> Validate(object target, string member, params string[] rulesets)
        {
            // An empty rulesets array falls back to the "Default" rule set, the same as passing
            // null.
            ICollection<IValidationResult> results = null;
            Validate(target, member, ref results, rulesets);
            return results;
        }

        /// <summary>
        /// Returns the validation errors for the specified target and member based on the corresponding
        /// validation element attached to the specified member.
        /// </summary>
        /// <remarks>
        /// The validation information is placed in the specified results parameter.
        /// A new collection is created when the results parameter is null.
        /// </remarks>
        public static void Validate(object target, string member, ref ICollection<IValidationResult> results, params string[] rulesets)
        {
            // A null target is rejected before anything is allocated, so the caller's results
            // reference is left unchanged on this failure.
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // initialize input output parameter if necessary
            if (results == null)
            {
                // A caller-supplied collection is appended to, not cleared, so results from
                // several calls can be gathered into one list.
                results = new List<IValidationResult>();
            }
            // get validation results
            ValidationResults valResults;
            if ((rulesets == null) || (rulesets.Length == 0))
            {
                // Both a null array and an empty array fall back to the rule set named "Default".
                rulesets = new string[] { "Default" };
            }
            // The member argument is not passed to the block here, so the whole target is
            // validated against every given rule set.
            valResults = Microsoft.Practices.EnterpriseLibrary.Validation.Validation.Validate(target, rulesets);
            // process validation results
            if (!valResults.IsValid)
            {
                // Results are copied only on failure; on success the collection keeps just what
                // the caller passed in.
                ValidationResult.AddValidationResults(valResults, ref results);
            }
        }
    }
}
