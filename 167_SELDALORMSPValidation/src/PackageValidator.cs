using System;
using System.Collections.Generic;
using System.Linq;
using SELDALOR.MSP.Validation.Base;

namespace SELDALOR.MSP.Validation
{
    /// <summary>
    /// Identifiers of the rules whose issues the installer reports to the user.
    /// </summary>
    public static class ValidationRuleGUIDConst
    {
        public static readonly Guid PKG_RESOURCE_CCW_COMPATIBILITY = new Guid("6f1d2a40-3b7e-4c59-9a62-0c51d8e4a101");

        public static readonly Guid PKG_SDK_VERSION_CCW_COMPATIBILITY = new Guid("6f1d2a40-3b7e-4c59-9a62-0c51d8e4a102");

        public static readonly Guid PACKAGE_USERMANUALS_GLOABALIZATION = new Guid("6f1d2a40-3b7e-4c59-9a62-0c51d8e4a103");
    }

    public static class PackageValidator
    {
        /// <summary>
        /// Runs every rule of the set and returns the issues of the failing rules, keyed by rule id;
        /// an empty dictionary means the package passed. The progress callback gets the percentage
        /// of rules done after each rule.
        /// </summary>
        public static IDictionary<Guid, IEnumerable<ValidationIssue>> Validate(IRuleSet ruleSet, Action<int> progress)
        {
            var result = new Dictionary<Guid, IEnumerable<ValidationIssue>>();
            IList<IValidationRule> rules = ruleSet.Rules;
            for (int i = 0; i < rules.Count; i++)
            {
                List<ValidationIssue> issues = rules[i].Validate().ToList();
                if (issues.Count != 0)
                {
                    result[rules[i].RuleID] = issues;
                }

                if (progress != null)
                {
                    progress((i + 1) * 100 / rules.Count);
                }
            }

            return result;
        }
    }
}
