using System;
using System.Collections.Generic;
using System.Text;
using SELDALOR.MSP.Validation.Base;
using SELDALOR.MSP.Globalization;

namespace SELDALOR.MSP.PackageToolBase
{
    /// <summary>
    /// When issues are given, Message is built from them and the base message is ignored.
    /// </summary>
    public class MSPPackageException : System.Exception
    {
        public MSPPackageException() { }

        public MSPPackageException(string message) : base(message) { }

        public MSPPackageException(string message, System.Exception innerException) : base(message, innerException) { }

        /// <summary> 
        ///  Creates a new MSP package exception with a collection of issues. 
        /// </summary> 
        /// <param name="issues">The issues to be included with the exception.</param> 
        public MSPPackageException(IList<ValidationIssue> issues)
        {
            Issues = issues;
        }

        /// <summary> 
        /// Gets the message that describes the current exception. 
        /// </summary> 
        /// <value> 
        /// Returns a message describing PackageException.
        /// </value> 
        public override string Message
        {
            get
            {
                // Each issue is formatted as "Title ------ Description", then a new line and
                // "[label]  Solution". AppendLine adds another line break, so issues are separated
                // by a blank line.
                if (Issues != null)
                {
                    StringBuilder builder = new StringBuilder();
                    string issueInfo;
                    foreach (ValidationIssue v in Issues)
                    {
                        issueInfo = string.Format("{0} ------ {1}\r\n[{2}]  {3}\r\n",
                            v.Title, v.Description, MSPPackageToolBaseRes.SolutionInMSPException, v.Solution);
                        builder.AppendLine(issueInfo);
                    }
                    return builder.ToString();
                }
                return base.Message;
            }
        }

        /// <summary> 
        /// Gets the issues for the exception. 
        /// </summary> 
        /// <value> 
        /// Returns the issues for the current exception. 
        ///  Returns null (Nothing in Visual Basic) if there are no issues for the current exception. 
        /// </value> 
        public IList<ValidationIssue> Issues { get; private set; }
    }
}
