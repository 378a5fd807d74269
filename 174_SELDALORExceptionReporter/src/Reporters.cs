// The product's reporters: messages and exceptions written to the workbench's output pane of the given title,
// through the shell utilities' output pane code (004).
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.ExceptionReporter
{
    public class MessageReporter : IMessageReporter
    {
        public static readonly MessageReporter Instance = new MessageReporter();

        public void Report(string title, IEnumerable<OutputMessage> msgs)
        {
            // The messages are copied into a new list, so the sequence is enumerated once, here.
            CCWShellUtilities.CCWShellUtilities.Instance.GenerateOutput(title, new List<OutputMessage>(msgs), false, string.Empty, false);
        }

        public void Report(string title, string msg, MessageType type)
        {
            Report(title, new[] { new OutputMessage(msg, type) });
        }

        public void ClearWindow(string title)
        {
            CCWShellUtilities.CCWShellUtilities.Instance.ClearOutputPane(title);
        }
    }

    public class MSPExceptionReporter : IExceptionReporter
    {
        public static readonly MSPExceptionReporter Instance = new MSPExceptionReporter();

        public void Report(string paneTitle, CCWException exception)
        {
            // Only one level of inner exception is written, and it takes the outer exception's
            // message type.
            MessageReporter.Instance.Report(paneTitle, exception.Message, exception.Type);
            if (exception.InnerException != null)
            {
                MessageReporter.Instance.Report(paneTitle, exception.InnerException.Message, exception.Type);
            }
        }

        public void Report(string paneTitle, IEnumerable<CCWException> exceptions)
        {
            // Each exception is written in order, each followed by its inner message.
            foreach (CCWException exception in exceptions)
            {
                Report(paneTitle, exception);
            }
        }
    }
}
