/*
 * Holds the user-facing text of an error: header, message, caption, lists of causes and solutions,
 * a save-log flag and an append-only log buffer. The constructors either take the parts directly
 * or start from another instance and override its header and message when new non-empty ones are
 * given. WholeMessage joins the parts into one display text with localized Cause and Solution
 * headings, and Clone makes a copy with separate lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ElnoVan;
using System.Diagnostics;

namespace BRIROTO.BasicObjects
{
    [DebuggerDisplay("{Header}")]
    public class ResultInfoErrorText : ICloneable
    {
        /// <summary>
        /// These lists are handed out live through Causes and Solutions, so callers add to them
        /// directly.
        /// </summary>
        List<string> m_causes = new List<string>();
        List<string> m_solutions = new List<string>();

        /// <summary>
        /// The three strings are never null: each setter turns null into an empty string.
        /// </summary>
        string m_message = string.Empty; 
         string m_header = string.Empty; 
        string m_caption = string.Empty;

        /// <summary>
        /// Only touched under a lock on itself, through AppendLogInfo and LogInfo.
        /// </summary>
        StringBuilder m_logInfo = new StringBuilder();

        public ResultInfoErrorText()
        {
        }

        public ResultInfoErrorText(
             string header, 
             string message)
        {
            Header = header;
            Message = message;
        }

        /// <summary>
        /// Null causes or solutions mean none; the items are copied into this instance's own lists.
        /// </summary>
        public ResultInfoErrorText(
             string header,
             string message,
             IEnumerable<string> causes,
             IEnumerable<string> solutions)
        {
            Header = header;
            Message = message;
            if (!ReferenceEquals(causes, null))
            {
                m_causes.AddRange(causes);
            }
            if (!ReferenceEquals(solutions, null))
            {
                m_solutions.AddRange(solutions);
            }
        }

        /// <summary>
        /// Copies header, message, caption, lists and save-log flag from baseErrorText, then
        /// replaces the header or message only where the new one is non-empty, so passing null
        /// keeps the base header. A null baseErrorText throws NullReferenceException at the first
        /// line; UserInformedOfError and the log text are not copied.
        /// </summary>
        public ResultInfoErrorText(
            string header,
             string message,
             ResultInfoErrorText baseErrorText)
        {
            Caption = baseErrorText.Caption;
            Header = baseErrorText.Header;
            Message = baseErrorText.Message;
            Causes.AddRange(baseErrorText.Causes);
            Solutions.AddRange(baseErrorText.Solutions);
            ShowSaveLog = baseErrorText.ShowSaveLog;

            if (!String.IsNullOrEmpty(header))
            {
                Header = header;
            }
            if (!String.IsNullOrEmpty(message))
            {
                Message = message;
            }
        }

        /// <summary>
        /// Like the constructor above, but the given causes and solutions come first and the base
        /// ones after: causes A with base causes B give A then B.
        /// </summary>
        public ResultInfoErrorText(
             string header,
             string message,
             IEnumerable<string> causes,
             IEnumerable<string> solutions,
             ResultInfoErrorText baseErrorText)
        {
            Caption = baseErrorText.Caption;
            Header = baseErrorText.Header;
            Message = baseErrorText.Message;
            ShowSaveLog = baseErrorText.ShowSaveLog;

            if (!String.IsNullOrEmpty(header))
            {
                Header = header;
            }
            if (!String.IsNullOrEmpty(message))
            {
                Message = message;
            }
            if (!ReferenceEquals(causes, null))
            {
                m_causes.AddRange(causes);
            }
            if (!ReferenceEquals(solutions, null))
            {
                m_solutions.AddRange(solutions);
            }
            Causes.AddRange(baseErrorText.Causes);
            Solutions.AddRange(baseErrorText.Solutions);
        }

        public bool UserInformedOfError { get; set; }

        public string Header
        {
            [DebuggerStepThrough]
            get { return m_header; }
            [DebuggerStepThrough]
            set 
            {
                if (ReferenceEquals(value, null))
                {
                    value = string.Empty;
                }
                m_header = value;
            }
        }

        public string Message
        {
            [DebuggerStepThrough]
            get
            {
                return m_message;
            }
            [DebuggerStepThrough]
            set
            {
                if (ReferenceEquals(value, null))
                {
                    value = string.Empty;
                }
                m_message = value;
            }
        }

        public string Caption
        {
            [DebuggerStepThrough]
            get 
            {
                return m_caption;
            }
            [DebuggerStepThrough]
            set 
            {
                if (ReferenceEquals(value, null))
                {
                    value = string.Empty;
                }
                m_caption = value;
            }
        }

        public bool ShowSaveLog { get; set; }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<string> Causes
        {
            [DebuggerStepThrough]
            get { return m_causes; }
        }

        public List<string> Solutions
        {
            [DebuggerStepThrough]
            get { return m_solutions; }
        }

        /// <summary>
        /// Writes header, message, causes and solutions in that order with blank lines between
        /// sections, skipping empty ones. Empty or null list items are dropped, and a heading
        /// appears only when at least one item remains: header H, an empty message and causes ""
        /// and C give H, a blank line, the Cause heading, then " - C".
        /// </summary>
        public string WholeMessage
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                string str = Header;
                if (!String.IsNullOrEmpty(str))
                {
                    sb.AppendLine(str);
                    sb.AppendLine();
                }
                str = Message;
                if (!String.IsNullOrEmpty(str))
                {
                    sb.AppendLine(str);
                    sb.AppendLine();
                }

                // Causes
                List<string> causeList = new List<string>(Causes);
                causeList.RemoveAll((String s) => { return String.IsNullOrEmpty(s); });
                if (causeList.Count > 0)
                {
                    sb.AppendLine(My.Resources.Resources.Cause);
                    foreach (string item in causeList)
                    {
                        sb.Append(" - ");
                        sb.AppendLine(item);
                    }
                    sb.AppendLine();
                }

                // Solutions
                List<string> solutionsList = new List<string>(Solutions);
                solutionsList.RemoveAll((String s) => { return String.IsNullOrEmpty(s); });
                if (solutionsList.Count > 0)
                {
                    sb.AppendLine(My.Resources.Resources.Solution);
                    foreach (string item in solutionsList)
                    {
                        sb.Append(" - ");
                        sb.AppendLine(item);
                    }
                }

                // Remove Line endings.
                sb.TrimEnd(Environment.NewLine.ToCharArray());

                // Return
                return sb.ToString();
            }
        }

        #region ICloneable Members

        /// <summary>
        /// An explicit implementation, so it is reachable only through ICloneable. The copy has its
        /// own cause and solution lists holding the same strings. It does not carry
        /// UserInformedOfError or the log text.
        /// </summary>
        object ICloneable.Clone()
        {
            ResultInfoErrorText clone = new ResultInfoErrorText();

            // These are immutable.
            clone.Caption = Caption;
            clone.Header = Header;
            clone.Message = Message;
            clone.ShowSaveLog = ShowSaveLog;

            // Need to Clone
            clone.Causes.AddRange(Causes);
            clone.Solutions.AddRange(Solutions);

            return clone;
        }

        #endregion

        /// <summary>
        /// Null or empty info is ignored; each call adds one line.
        /// </summary>
        public void AppendLogInfo(string info)
        {
            if (String.IsNullOrEmpty(info))
            {
                return;
            }

            lock (m_logInfo)
            {
                m_logInfo.AppendLine(info);
            }
        }

        /// <summary>
        /// Returns a snapshot string taken under the same lock.
        /// </summary>
        public string LogInfo
        {
            get
            {
                string val;

                lock (m_logInfo)
                {
                    val = m_logInfo.ToString();
                }

                return val;
            }
        }
    }
}
