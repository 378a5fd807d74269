/*
 * Trace sink that forwards every message, with its level, to Program.Log and so to the log4net
 * logger; Program uses it for the windowless mode. Clear does nothing.
 */
using SELDALOR.PipeBase;

namespace SELDALOR.CommServer
{
    class DebugTraceProvider : ITraceProvider
    {
        public DebugTraceProvider()
        {
        }

        public void Clear()
        {
        }

        public void WriteInfo(string info)
        {
            WriteMessage(SELDALOR.PipeBase.MessageType.INFO, info);
        }

        public void WriteWarning(string warning)
        {
            WriteMessage(SELDALOR.PipeBase.MessageType.WARN, warning);
        }

        public void WriteError(string error)
        {
            WriteMessage(SELDALOR.PipeBase.MessageType.ERROR, error);
        }

        public void WriteMessage(SELDALOR.PipeBase.MessageType type, string message)
        {
            // The message is dropped when Program's logger was never configured, because Log then
            // does nothing.
            Program.Log(type, message);
        }
    }
}
