/*
 * A validation result that is a success exactly when ValidationResult is Valid, carrying the error
 * text it is given.
 */
namespace BRIROTO.BasicObjects
{
    public class ValidateResultInfo : ResultInfo
    {
        /// <summary>
        /// Valid with an empty error text; each call returns a new instance.
        /// </summary>
        public static ValidateResultInfo GetSuccessResult()
        {
            return new ValidateResultInfo(ValidateResult.Valid, new ResultInfoErrorText());
        }

        public ValidateResult ValidationResult { get; private set; }

        public ValidateResultInfo(ValidateResult validateResult, ResultInfoErrorText errorMessage)
            : base(validateResult == ValidateResult.Valid)
        {
            ValidationResult = validateResult;
            ErrorMessage = errorMessage;
        }
    }
}
