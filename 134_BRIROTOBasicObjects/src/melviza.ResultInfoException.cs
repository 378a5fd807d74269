/*
 * Turns an exception into a failed ResultInfo. It keeps the exception, shows a standard localized
 * error with restart and support suggestions, and logs the whole chain of exception messages and
 * stack traces.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace BRIROTO.BasicObjects
{
    [DebuggerStepThrough]
    public class ExceptionResult : ResultInfo
    {
        public ExceptionResult(Exception e)
            : base(false)
        {
            // The outer exception is stored before e is replaced by its innermost cause, so
            // Exception keeps the full chain while only HelpFileName comes from the root cause; a
            // null e throws NullReferenceException at GetBaseException.
            Exception = e;
            // Get to Base Class.
            e = e.GetBaseException();

            HelpFileName = e.HelpLink;

            string msg = My.Resources.Resources.ExceptionMsg;

            // No causes and three solutions; the last is made by placing the UsTechSupport text
            // into the ContactTechSupport format string at {0}.
            ErrorMessage = new ResultInfoErrorText(
                My.Resources.Resources.ExceptionHeader,
                msg,
                null,
                new string[]{
                  My.Resources.Resources.RestartApp,
                  My.Resources.Resources.RestartComputer,
                  String.Format(My.Resources.Resources.ContactTechSupport, My.Resources.Resources.UsTechSupport) });

            ErrorMessage.ShowSaveLog = true;
        }

         public Exception Exception { get; protected set; }

        /// <summary>
        /// Walks from Exception through each InnerException, one tab deeper per level: the outer
        /// exception's lines start with one tab, its inner one's with two, and stack trace lines
        /// get the same indent by putting the prefix after each newline.
        /// </summary>
        protected internal override string LoggingMessage
        {
            get
            {
                // Setup
                StringBuilder sb = new StringBuilder();
                string prefix = "\t";

                // Start As needed.
                sb.AppendLine(base.LoggingMessage);

                // For each exception in stack, will work us back to original.
                Exception current = Exception;
                while (current != null)
                {
                    // Write the message if it exists.
                    if (current.Message != null)
                    {
                        sb.Append(prefix);
                        sb.AppendLine("Exception: " + current.GetType().Name + " - " + current.Message);
                    }

                    // Write the StackTrace if it exists.
                    if (current.StackTrace != null)
                    {
                        sb.AppendLine(prefix + "Stack Trace: ");
                        sb.Append(prefix);
                        sb.Append(current.StackTrace.Replace(Environment.NewLine, Environment.NewLine + prefix));
                    }

                    // Incrment structure and move to inner.
                    prefix += "\t";
                    current = current.InnerException;
                }

                return sb.ToString();
            }
        }
    }
}
