// Stand-in for the Enterprise Library validation block's validators (Microsoft.Practices.EnterpriseLibrary.Validation),
// which no package registry serves: a validator checks one object and logs a result for each fault it finds.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>Checks an object and adds a result to the given results for each fault.</summary>
    public abstract class Validator
    {
        protected Validator(string messageTemplate, string tag)
        {
            MessageTemplate = messageTemplate;
            Tag = tag;
        }

        /// <summary>The message of a result logged without a message of its own; the default template when empty.</summary>
        public string MessageTemplate { get; set; }

        /// <summary>The tag given to every result this validator logs.</summary>
        public string Tag { get; set; }

        protected abstract string DefaultMessageTemplate { get; }

        public ValidationResults Validate(object target)
        {
            ValidationResults results = new ValidationResults();
            Validate(target, results);
            return results;
        }

        public void Validate(object target, ValidationResults validationResults)
        {
            if (validationResults == null)
            {
                throw new ArgumentNullException("validationResults");
            }

            DoValidate(target, target, null, validationResults);
        }

        public abstract void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults);

        protected void LogValidationResult(ValidationResults validationResults, string message, object target, string key)
        {
            if (string.IsNullOrEmpty(message))
            {
                message = string.IsNullOrEmpty(MessageTemplate) ? DefaultMessageTemplate : MessageTemplate;
            }

            validationResults.AddResult(new ValidationResult(message, target, key, Tag, this));
        }
    }

    /// <summary>A validator for objects of type T; an object of another type is a fault.</summary>
    public abstract class Validator<T> : Validator
    {
        protected Validator(string messageTemplate, string tag) : base(messageTemplate, tag)
        {
        }

        public ValidationResults Validate(T target)
        {
            return base.Validate(target);
        }

        public override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            if (objectToValidate != null && !(objectToValidate is T))
            {
                LogValidationResult(validationResults,
                    string.Format("The object of type {0} is not a {1}.", objectToValidate.GetType().FullName, typeof(T).FullName),
                    currentTarget, key);
                return;
            }

            DoValidate((T)objectToValidate, currentTarget, key, validationResults);
        }

        protected abstract void DoValidate(T objectToValidate, object currentTarget, string key, ValidationResults validationResults);
    }
}
