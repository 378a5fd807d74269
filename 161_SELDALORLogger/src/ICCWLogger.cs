namespace SELDALOR.Logger
{
    /// <summary>
    /// The logging calls the product's parts make; CCWLogger writes them through log4net.
    /// </summary>
    public interface ICCWLogger
    {
        void Debug(object message);

        void DebugFormat(string format, params object[] args);

        void Info(object message);

        void InfoFormat(string format, params object[] args);

        void Warn(object message);

        void WarnFormat(string format, params object[] args);

        void Error(object message);

        void ErrorFormat(string format, params object[] args);

        void Fatal(object message);

        void FatalFormat(string format, params object[] args);
    }
}
