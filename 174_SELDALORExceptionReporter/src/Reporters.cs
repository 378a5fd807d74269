// The product's reporters write to the Visual Studio output pane of the given title; that pane is
// part of the shell, which does not run here, so each pane line goes to the product log instead.
using System.Collections.Generic;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.ExceptionReporter
{
    public class MessageReporter : IMessageReporter
    {
        private static readonly CCWLogger Logger = CCWLogger.GetLogger(typeof(MessageReporter));

        public static readonly MessageReporter Instance = new MessageReporter();

        public void Report(string title, IEnumerable<OutputMessage> msgs)
        {
            foreach (OutputMessage msg in msgs)
            {
                Report(title, msg.GetMessage(), msg.GetMessageType());
            }
        }

        public void Report(string title, string msg, MessageType type)
        {
            if (type == MessageType.Error)
            {
                Logger.ErrorFormat("[{0}] {1}", title, msg);
            }
            else if (type == MessageType.Warning)
            {
                Logger.WarnFormat("[{0}] {1}", title, msg);
            }
            else
            {
                Logger.InfoFormat("[{0}] {1}", title, msg);
            }
        }

        public void ClearWindow(string title)
        {
            Logger.InfoFormat("[{0}] ----", title);
        }
    }

    public class MSPExceptionReporter : IExceptionReporter
    {
        public static readonly MSPExceptionReporter Instance = new MSPExceptionReporter();

        public void Report(string paneTitle, CCWException exception)
        {
            MessageReporter.Instance.Report(paneTitle, exception.Message, exception.Type);
            if (exception.InnerException != null)
            {
                MessageReporter.Instance.Report(paneTitle, exception.InnerException.Message, exception.Type);
            }
        }

        public void Report(string paneTitle, IEnumerable<CCWException> exceptions)
        {
            foreach (CCWException exception in exceptions)
            {
                Report(paneTitle, exception);
            }
        }
    }
}
