/*
 * Contract for trace output, with per-severity write methods and an enum that selects severity for
 * WriteMessage.
 */
namespace SELDALOR.PipeBase
{
    public interface ITraceProvider
    {
        void Clear();
        void WriteError(string error);
        void WriteInfo(string info);
        void WriteMessage(MessageType type, string message);
        void WriteWarning(string warning);
    }

    public enum MessageType
    {
        INFO,
        WARN,
        ERROR
    }
}
