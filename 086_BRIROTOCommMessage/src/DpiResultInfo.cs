/*
 * Turns a one-byte DPI error code into a result object. The byte constructor passes success (code
 * zero) to the ResultInfo base and stores the code as a DpiError. For failures it then fills the
 * inherited ErrorMessage with a caption, a resource text, and any known causes and solutions.
 * HelpTopic and LoggingMessage are computed on demand from the same stored ErrorCode. The bool
 * constructor fills nothing in ErrorMessage.
 */
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message.Properties;
using System.Text;

namespace BRIROTO.Comm.Message
{
    public sealed class DpiResultInfo : ResultInfo
    {
        /// <summary>
        /// Set only by the byte constructor; the bool constructor leaves it at the enum's default,
        /// numeric zero.
        /// </summary>
        public DpiError ErrorCode { get; private set; }

        public override string HelpFileName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Picks a page name from ErrorCode. Success or cancel give an empty string, and any code
        /// not listed, including bytes with no DpiError member, falls to UnknownError.htm. Keep
        /// this mapping in step with GetErrorText when adding codes.
        /// </summary>
        public override string HelpTopic
        {
            get
            {
                if (IsSuccess || IsCanceled) { return string.Empty; }

                switch (ErrorCode)
                {
                    case DpiError.ServiceFailed: return "ServiceFailed.htm";
                    case DpiError.ServiceNotValid: return "ServiceNotValid.htm";
                    case DpiError.ClassNotSupported: return "ClassNotSupported.htm";
                    case DpiError.InstanceNotSupported: return "InstanceNotSupported.htm";
                    case DpiError.AttributeNotSupported: return "AttributeNotSupported.htm";
                    case DpiError.DataValueOutOfRange: return "DataOutOfRange.htm";
                    case DpiError.ObjectStateConflict: return "ObjectStateConflict.htm";
                    case DpiError.NotEnoughData: return "NotEnoughData.htm";
                    case DpiError.TooMuchData: return "TooMuchData.htm";
                    case DpiError.RouterMessageError: return "RouterMessageError.htm";
                    case DpiError.ResourceUnavailable: return "ResourceUnavailable.htm";
                    case DpiError.TransportError: return "TransportError.htm";
                    case DpiError.NoHeader: return "NoHeader.htm";
                    case DpiError.ShorterThanExpected: return "ShorterThanExpected.htm";
                    default: return "UnknownError.htm";
                }
            }
        }

        /// <summary>
        /// Failures start from the base logging text and append the code twice, as two hex digits
        /// and as the enum name; an undefined code such as 0xFF logs as "0xFF - 255" because
        /// Enum.ToString falls back to the number.
        /// </summary>
        protected override string LoggingMessage
        {
            get
            {
                if (IsSuccess) { return "DPI Message Success"; }

                var builder = new StringBuilder(base.LoggingMessage);

                builder.AppendFormat("DPI Error: 0x{0:X2} - {1}", (int)ErrorCode, ErrorCode);

                return builder.ToString();
            }
        }

        /// <summary>
        /// Used when only an outcome is known; the second base argument is the negation of success,
        /// and no caption, text, causes or solutions are set.
        /// </summary>
        public DpiResultInfo(bool success)
            : base(success, !success)
        { }

        public DpiResultInfo(byte errorCode)
            : this(errorCode, null)
        { }

        /// <summary>
        /// Only a zero byte counts as success for the base; any other byte, known to DpiError or
        /// not, is a failure.
        /// </summary>
        public DpiResultInfo(byte errorCode, DpiMessage originalMessage)
            : base(errorCode == 0)
        {
            // Must come before the helpers below, which all switch on ErrorCode.
            ErrorCode = (DpiError)errorCode;

            // On success, ErrorMessage stays as the base created it.
            if (ErrorCode == DpiError.Success) { return; }

            ErrorMessage.Caption = Resources.DpiErrorCaption;
            ErrorMessage.Message = GetErrorText(originalMessage);

            ErrorMessage.Causes.AddRange(GetPotentialCauses());
            ErrorMessage.Solutions.AddRange(GetPotentialSolutions());
        }

        /// <summary>
        /// Builds the message from one resource string per known code, or UnknownError for the
        /// rest. If a request was supplied, it adds a new line and that request rendered through
        /// the OriginalMessage format string.
        /// </summary>
        private string GetErrorText(DpiMessage originalMessage)
        {
            if (IsSuccess || IsCanceled) { return string.Empty; }

            var errorText = new StringBuilder();

            switch (ErrorCode)
            {
                case DpiError.ServiceFailed: errorText.Append(Resources.DpiError_ServiceFailed); break;
                case DpiError.ServiceNotValid: errorText.Append(Resources.DpiError_ServiceNotValid); break;
                case DpiError.ClassNotSupported: errorText.Append(Resources.DpiError_ClassNotSupported); break;
                case DpiError.InstanceNotSupported: errorText.Append(Resources.DpiError_InstanceNotSupported); break;
                case DpiError.AttributeNotSupported: errorText.Append(Resources.DpiError_AttributeNotSupported); break;
                case DpiError.DataValueOutOfRange: errorText.Append(Resources.DpiError_DataOutOfRange); break;
                case DpiError.ObjectStateConflict: errorText.Append(Resources.DpiError_ObjectStateConflict); break;
                case DpiError.NotEnoughData: errorText.Append(Resources.DpiError_NotEnoughData); break;
                case DpiError.TooMuchData: errorText.Append(Resources.DpiError_TooMuchData); break;
                case DpiError.RouterMessageError: errorText.Append(Resources.DpiError_RouterMessageError); break;
                case DpiError.ResourceUnavailable: errorText.Append(Resources.DpiError_ResourceUnavailable); break;
                case DpiError.TransportError: errorText.Append(Resources.DpiError_TransportError); break;
                case DpiError.NoHeader: errorText.Append(Resources.DpiError_NoHeader); break;
                case DpiError.ShorterThanExpected: errorText.Append(Resources.DpiError_ShorterThanExpected); break;
                default: errorText.Append(Resources.DpiError_UnknownError); break;
            }

            // ReferenceEquals tests for null without invoking any == overload the message type may
            // define.
            if (!ReferenceEquals(originalMessage, null))
            {
                errorText.AppendLine();
                errorText.AppendFormat(Resources.OriginalMessage, originalMessage);
            }

            return errorText.ToString();
        }

        /// <summary>
        /// Returns a new list, empty for success, cancel and every code but ObjectStateConflict,
        /// which yields three resource strings in fixed order.
        /// </summary>
        private List<string> GetPotentialCauses()
        {
            if (IsSuccess || IsCanceled) { return new List<string>(); }

            var causes = new List<string>();

            switch (ErrorCode)
            {
                case DpiError.ObjectStateConflict:
                    causes.Add(Resources.DpiErrorCauses_ObjectStateConflict_Running);
                    causes.Add(Resources.DpiErrorCauses_ObjectStateConflict_DlxEnabled);
                    causes.Add(Resources.DpiErrorCauses_ObjectStateConflict_DatalinksLocked);
                    break;

                default:
                    break;
            }

            return causes;
        }

        /// <summary>
        /// Mirrors GetPotentialCauses: three ordered entries for ObjectStateConflict, an empty list
        /// otherwise.
        /// </summary>
        private List<string> GetPotentialSolutions()
        {
            if (IsSuccess || IsCanceled) { return new List<string>(); }

            var solutions = new List<string>();

            switch (ErrorCode)
            {
                case DpiError.ObjectStateConflict:
                    solutions.Add(Resources.DpiErrorSolutions_ObjectStateConflict_StopDevice);
                    solutions.Add(Resources.DpiErrorSolutions_ObjectStateConflict_DlxDisable);
                    solutions.Add(Resources.DpiErrorSolutions_ObjectStateConflict_DisableIO);
                    break;

                default:
                    break;
            }

            return solutions;
        }
    }
}
