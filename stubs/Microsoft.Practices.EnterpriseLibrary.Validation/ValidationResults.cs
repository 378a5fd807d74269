// Stand-in for the Enterprise Library validation block's results (Microsoft.Practices.EnterpriseLibrary.Validation),
// which no package registry serves: the faults found, each with its message, target, member key and tag.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>One fault found by a validator.</summary>
    public class ValidationResult
    {
        private static readonly ValidationResult[] NoResults = new ValidationResult[0];

        public ValidationResult(string message, object target, string key, string tag, Validator validator)
            : this(message, target, key, tag, validator, NoResults)
        {
        }

        public ValidationResult(string message, object target, string key, string tag, Validator validator, IEnumerable<ValidationResult> nestedValidationResults)
        {
            Message = message;
            Target = target;
            Key = key;
            Tag = tag;
            Validator = validator;
            NestedValidationResults = nestedValidationResults ?? NoResults;
        }

        public string Message { get; private set; }

        public object Target { get; private set; }

        /// <summary>The member (or members) of the target that the fault is about.</summary>
        public string Key { get; private set; }

        public string Tag { get; private set; }

        public Validator Validator { get; private set; }

        public IEnumerable<ValidationResult> NestedValidationResults { get; private set; }
    }

    /// <summary>The results of one validation; valid when it holds none.</summary>
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> results = new List<ValidationResult>();

        public bool IsValid
        {
            get { return results.Count == 0; }
        }

        public int Count
        {
            get { return results.Count; }
        }

        public void AddResult(ValidationResult validationResult)
        {
            results.Add(validationResult);
        }

        public void AddAllResults(IEnumerable<ValidationResult> sourceValidationResults)
        {
            results.AddRange(sourceValidationResults);
        }

        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
