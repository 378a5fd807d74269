using System.Collections.Generic;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWInitAndValidate
{
    /// <summary>
    /// Interface that defines validation results.
    /// </summary>
    public interface IValidationResult
    {
        /// <summary>
        /// Gets the target that is validated when this validation result was created.
        /// </summary>
        object Target { get; }
        /// <summary>
        /// Gets the list of member keys. This list identifies the logical instance of the target
        /// that generated the validation result.
        /// </summary>
        IList<string> Members { get; }
        /// <summary>
        /// Gets a message explaining why the target instance failed validation. 
        /// </summary>
        string Message { get; }
        /// <summary>
        /// Gets the tag value applied to this result.
        /// </summary>
        string Tag { get; }
        /// <summary>
        /// Gets the collection of nested validation results.
        /// </summary>
        ICollection<IValidationResult> NestedResults { get; }
    }

    /// <summary>
    /// Class that holds a validation result.
    /// </summary>
    internal class ValidationResult : IValidationResult
    {
        /// <summary>
        /// The backing field exists so the block-based constructor can pass it by ref when filling
        /// nested results.
        /// </summary>
        private ICollection<IValidationResult> nestedResults;

        /// <summary>
        /// Creates an instance of the validation result class.
        /// </summary>
        public ValidationResult(
            object target,
            IEnumerable<string> members,
            string message,
            string tag,
            ICollection<IValidationResult> nestedResults)
        {
            if (members != null)
            {
                // The member keys are copied into a new list, so later changes to the source
                // sequence do not affect this result.
                Members = new List<string>(members);
            }
            else
            {
                // Members is never null; a null input gives an empty list.
                Members = new List<string>();
            }
            Message = message;
            Target = target;
            Tag = tag;
            // The block-based constructor passes null here and replaces it right after, so for
            // those results NestedResults is always a list, possibly empty.
            NestedResults = nestedResults;
        }

        /// <summary>
        /// Creates an instance of the validation result class.
        /// </summary>
        public ValidationResult() : this(null, null, null, null, null)
        {
        }

        /// <summary>
        /// Creates a ValidationResult object based on the data from the validation block object.
        /// </summary>
        public ValidationResult(Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult valResult) :
            this(valResult.Target, ValUtils.SplitMembers(valResult.Key), valResult.Message, valResult.Tag, null)
        {
            // This recursion converts nested block results at every depth. It assigns a new list
            // through the field because NestedResults is null at this point.
            AddValidationResults(valResult.NestedValidationResults, ref nestedResults);
        }

        /// <summary>
        /// Gets the target that is validated when this validation result was created.
        /// </summary>
        public object Target { get; set; }

        /// <summary>
        /// Gets the list of member keys. This list identifies the logical instance of the target
        /// that generated the validation result.
        /// </summary>
        public IList<string> Members { get; set; }

        /// <summary>
        /// Gets a message explaining why the target instance failed validation. 
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets the tag value applied to this result.
        /// </summary>
        /// <remarks>
        /// This Tag property is an identifier defined by the user in the validation schema
        /// to help identify additional information about the failed validation.  This tag can be used
        /// in conjunction with the Message property and the Key property to identify localized error messages
        /// associated with failed validations.
        /// </remarks>
        public string Tag { get; set; }

        /// <summary>
        /// Gets the collection of nested validation results.
        /// </summary>
        public ICollection<IValidationResult> NestedResults 
        {
            get { return nestedResults; }
            set { nestedResults = value; }
        }

        /// <summary>
        /// Creates an instance of ValidationResult from each validation block result 
        /// and adds them to the ref parameter results.
        /// </summary>
        public static void AddValidationResults(IEnumerable<Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult> valResults,
                                                ref ICollection<IValidationResult> results)
        {
            // A null results reference is replaced with a new list, so after this call results is
            // never null, even when valResults is null.
            if (results == null)
            {
                results = new List<IValidationResult>();
            }
            if (valResults != null)
            {
                foreach (Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult valResult in valResults)
                {
                    // Each entry is converted together with its whole nested tree. Entries are
                    // appended in the order the block enumerates them.
                    results.Add(new ValidationResult(valResult));
                }
            }
        }
    }
}
