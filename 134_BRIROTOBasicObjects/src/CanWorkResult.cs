/*
 * A result telling whether an operation may run. IsSuccess holds for every CanWork value except
 * UnableToWork, and two shared instances cover the success cases.
 */
using System;

namespace BRIROTO.BasicObjects
{
    public class CanWorkResult : ResultInfo
    {
        /// <summary>
        /// Shorthand for an UnableToWork result that carries the given error.
        /// </summary>
        public CanWorkResult(ResultInfoErrorText errorMessage)
            : this(CanWork.UnableToWork, errorMessage)
        {
        }

        [Obsolete]
        public CanWorkResult(string errorText)
            : this(CanWork.UnableToWork, errorText)
        {
        }

        /// <summary>
        /// IsSuccess comes from canWork: it is true for every value except UnableToWork.
        /// </summary>
        public CanWorkResult(CanWork canWork, ResultInfoErrorText errorMessage)
            : base(canWork != CanWork.UnableToWork)
        {
            ErrorMessage = errorMessage;
            CanWork = canWork;
        }

        [Obsolete]
#pragma warning disable 414
        private string errorText = string.Empty;
#pragma warning restore 414

        [Obsolete]
        private CanWorkResult(CanWork canWork, string errorText)
            : base(canWork != CanWork.UnableToWork)
        {
            this.errorText = errorText;
            CanWork = canWork;
        }

        public CanWork CanWork { get; private set; }

        /// <summary>
        /// Shared instances with an empty error text, so the two success cases need no new
        /// allocation.
        /// </summary>
        public static CanWorkResult InternalOnly = new CanWorkResult(CanWork.InternalOnly, new ResultInfoErrorText());
        public static CanWorkResult DoWork = new CanWorkResult(CanWork.DoWork, new ResultInfoErrorText());
    }
}
