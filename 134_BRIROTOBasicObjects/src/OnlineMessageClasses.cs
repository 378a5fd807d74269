/*
 * Base type for messages sent with a priority and a timeout, plus a log4net renderer for them. The
 * static constructor registers the renderer in log4net's default repository, so logging an
 * OnlineMessage writes its type name, priority and timeout and then any extra LoggingMessage text
 * on indented lines. OnlineResponseMessage is a byte-array response that keeps the message that
 * was sent and the time it was sent.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using log4net;
using log4net.ObjectRenderer;
using log4net.Util;

namespace BRIROTO.BasicObjects
{
    [DebuggerStepThrough]
    public abstract class OnlineMessage
    {
        public MessagePriority Priority { get; set; }
        public uint Timeout { get; set; }

        public OnlineMessage()
        {
            // The default timeout is 10000, which the renderer reports in milliseconds.
            Timeout = 10000;
        }

        /// <summary>
        /// Subclasses override this to add detail lines to log output; empty text adds nothing.
        /// </summary>
        protected internal virtual string LoggingMessage
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Runs once before the type's first use, so the renderer is registered a single time.
        /// </summary>
        static OnlineMessage()
        {
            LogManager.GetRepository().RendererMap.Put(typeof(OnlineMessage), new OnlineMessageRenderer());
        }
    }

    public class OnlineResponseMessage : ResponseMessage<byte[]>
    {
        public DateTime SendTimeStamp { get; set; }
        public OnlineMessage OriginalMessage { get; set; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OnlineMessageRenderer : IObjectRenderer
    {
        public void RenderObject(RendererMap rendererMap, object obj, TextWriter writer)
        {
            var onlineMessage = obj as OnlineMessage;
            // A null or any other object is written as log4net's null text.
            if (ReferenceEquals(onlineMessage, null))
            {
                writer.Write(SystemInfo.NullText);
                return;
            }

            var result = new System.Text.StringBuilder();
            var indent = Environment.NewLine + "\t";

            result.Append(onlineMessage.GetType().Name);
            result.AppendFormat(" - {0} w/ timeout: {1}ms", onlineMessage.Priority, onlineMessage.Timeout);
            var addtlDetails = onlineMessage.LoggingMessage;
            if (!string.IsNullOrEmpty(addtlDetails))
            {
                result.Append(indent);
                // Each newline in the details gains a tab, so "a\r\nb" is written as "a\r\n\tb"
                // below the header line; Trim drops whitespace at the ends.
                result.Append(addtlDetails.Replace(Environment.NewLine, indent).Trim());
            }
            writer.Write(result.ToString());
        }
    }
}
