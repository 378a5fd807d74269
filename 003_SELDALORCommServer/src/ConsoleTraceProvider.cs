/*
 * Trace sink that writes each message as one text line to the TextWriter given at construction.
 * All three level methods funnel into WriteMessage, and Clear does nothing.
 */
using System;
using SELDALOR.PipeBase;
using System.IO;

namespace SELDALOR.CommServer
{
    class ConsoleTraceProvider : ITraceProvider
    {
        private TextWriter Output;

        public ConsoleTraceProvider(TextWriter output)
        {
            Output = output;
        }

        public void WriteInfo(string info)
        {
            WriteMessage(MessageType.INFO, info);
        }

        public void WriteWarning(string warning)
        {
            WriteMessage(MessageType.WARN, warning);
        }

        public void WriteError(string error)
        {
            WriteMessage(MessageType.ERROR, error);
        }

        public void WriteMessage(MessageType type, string message)
        {
            // Fields are local long time, level name, then message, separated by spaces; for
            // example an ERROR with "pipe broken" gives "<time> ERROR pipe broken", with the time
            // formatted by the current culture.
            Output.WriteLine(string.Format("{0} {1} {2}", System.DateTime.Now.ToLongTimeString(), type.ToString(), message));
        }

        void ITraceProvider.Clear()
        {
        }
    }
}
