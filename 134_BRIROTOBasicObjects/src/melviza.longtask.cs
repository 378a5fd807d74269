/*
 * Supports answering failed operations and logging results. A ReplyResponseMessage carries a Reply
 * that starts as a NonResult and is replaced by whoever handles the error. RetryResult and
 * NonResult mark their meaning by type. ResultInfoRenderer formats a result and its InnerResult
 * chain for log4net.
 */
using System;
using System.Linq;
using System.Text;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public class ReplyResponseMessage : ResponseMessage
    {
        ResultInfo m_reply;

        public ResultInfo Reply
        {
            get { return m_reply; }
            set { m_reply = value; }
        }

        public ReplyResponseMessage(object userToken, ResultInfo result, DateTime utcTimeStamp)
            : base(userToken, result, utcTimeStamp)
        {
            // The default reply wraps the original result in a NonResult, so until a handler sets
            // Reply it differs by type from an abort, which stores the error result itself.
            Reply = new NonResult(result);
        }

        /// <summary>
        /// Shared handler that aborts a reply: the error itself becomes the final result.
        /// </summary>
        public static Action<ReplyResponseMessage> AbortReply = delegate(ReplyResponseMessage r)
        {
            r.Reply = r.ResultInfo;
        };
    }

    /// <summary>
    /// Carries no data of its own; its type is what marks a retry.
    /// </summary>
    public sealed class RetryResult : ResultInfo
    {
        public RetryResult()
            : base(true)
        {
        }
    }

    public sealed class NonResult : ResultInfo
    {
        public NonResult(ResultInfo result)
            : base(result)
        {
        }
    }

    /// <summary>
    /// A log4net object renderer that writes a result and each InnerResult beneath it, one tab
    /// deeper per level; an AggregateResult clears its InnerResult, so its parts appear through its
    /// LoggingMessage instead.
    /// </summary>
    public class ResultInfoRenderer : log4net.ObjectRenderer.IObjectRenderer
    {
        public void RenderObject(log4net.ObjectRenderer.RendererMap rendererMap, object obj, System.IO.TextWriter writer)
        {
            // Reset variables...
            ResultInfo result = obj as ResultInfo;

            // No result found.
            if (ReferenceEquals(result, null))
            {
                // A null object, or one that is not a ResultInfo, prints log4net's null text.
                writer.Write(log4net.Util.SystemInfo.NullText);
                return;
            }

            // Setup the String Building...
            StringBuilder sb = new StringBuilder();
            // The first result's detail lines get one tab; after each step to an InnerResult the
            // indent grows by a tab and that result starts on a new line at the deeper indent.
            // Line breaks inside LoggingMessage are replaced with the current indent, so
            // multi-line messages stay aligned.
            string indentationString = Environment.NewLine + "\t";
            bool isIndented = false;

            // For each result in the enumeration, record its info.
            while (!ReferenceEquals(result, null))
            {
                // Indent
                if (isIndented)
                {
                    sb.Append(indentationString);
                }

                // Name
                sb.Append(result.GetType().Name + " - ");

                // Success
                if (result.IsSuccess)
                {
                    sb.Append("Successful Result");
                    // Error
                }
                else
                {
                    // Cancel
                    if (result.IsCanceled)
                    {
                        sb.Append("Canceled Result");
                    }
                    else
                    {
                        // Header
                        sb.Append(result.ErrorMessage.Header);
                        // Caption
                        sb.Append(indentationString);
                        // The caption line appears in parentheses only when the caption is
                        // non-empty.
                        if (!String.IsNullOrEmpty(result.ErrorMessage.Caption))
                        {
                            sb.Append("(" + result.ErrorMessage.Caption + ")");
                            sb.Append(indentationString);
                        }
                        // Message
                        sb.Append(result.LoggingMessage.Replace(Environment.NewLine, indentationString).Trim());
                    }
                }

                // Next
                result = result.InnerResult;
                // Indent
                if (!ReferenceEquals(result, null))
                {
                    // Increment indetation
                    indentationString += "\t";

                    // Mark as modified.
                    isIndented = true;
                }
            }

            // Write Log
            writer.Write(sb.ToString());
        }
    }
}
