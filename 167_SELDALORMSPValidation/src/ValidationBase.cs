using System;
using System.Collections.Generic;

namespace SELDALOR.MSP.Validation.Base
{
    public enum ValidationIssueLevel
    {
        Warning,
        Error,
        Critical,
    }

    /// <summary>
    /// One finding of a validation rule, or of an install step, shown to the user as title,
    /// description and solution.
    /// </summary>
    public class ValidationIssue
    {
        public ValidationIssue(string title, string description, string solution)
            : this(title, description, solution, ValidationIssueLevel.Error)
        {
        }

        public ValidationIssue(string title, string description, string solution, ValidationIssueLevel level)
        {
            Title = title;
            Description = description;
            Solution = solution;
            Level = level;
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public string Solution { get; private set; }

        public ValidationIssueLevel Level { get; private set; }
    }

    /// <summary>
    /// A rule checks one aspect of a package; an empty result means the package passes it.
    /// </summary>
    public interface IValidationRule
    {
        Guid RuleID { get; }

        IEnumerable<ValidationIssue> Validate();
    }

    /// <summary>
    /// The rules that PackageValidator runs, in order.
    /// </summary>
    public interface IRuleSet
    {
        IList<IValidationRule> Rules { get; }
    }
}
