using System;
using System.Configuration;
using log4net;

namespace SELDALOR.Logger
{
    /// <summary>
    /// A log4net logger named after the type that asks for it.
    /// </summary>
    public class CCWLogger : ICCWLogger
    {
        private readonly ILog log_;

        /// <summary>
        /// Every instance forwards to exactly one log4net logger, set here and never replaced.
        /// </summary>
        private CCWLogger(ILog log)
        {
            log_ = log;
        }

        /// <summary>The logger named after type, for the loggers built on this one.</summary>
        protected CCWLogger(Type type) : this(LogManager.GetLogger(type))
        {
        }

        /// <summary>
        /// Each call wraps the log4net logger named after the type's full name in a new instance.
        /// </summary>
        public static CCWLogger GetLogger(Type type)
        {
            return new CCWLogger(LogManager.GetLogger(type));
        }

        /// <summary>
        /// These let callers skip building a message that the configured level would drop.
        /// </summary>
        public bool IsDebugEnabled { get { return log_.IsDebugEnabled; } }

        public bool IsInfoEnabled { get { return log_.IsInfoEnabled; } }

        public bool IsWarnEnabled { get { return log_.IsWarnEnabled; } }

        public bool IsErrorEnabled { get { return log_.IsErrorEnabled; } }

        public bool IsFatalEnabled { get { return log_.IsFatalEnabled; } }

        public void Debug(object message) { log_.Debug(message); }

        public void Debug(object message, Exception exception) { log_.Debug(message, exception); }

        public void DebugFormat(string format, params object[] args) { log_.DebugFormat(format, args); }

        /// <summary>
        /// Writes the message at Debug level only when the application setting appSettingKey is set.
        /// </summary>
        public void DebugIfAppKey(string message, string appSettingKey)
        {
            // Any non-empty value turns this on, even "false" or "0"; a missing key reads as null
            // and keeps it off. The log4net Debug level check still applies after this.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[appSettingKey]))
            {
                log_.Debug(message);
            }
        }

        public void Info(object message) { log_.Info(message); }

        public void Info(object message, Exception exception) { log_.Info(message, exception); }

        public void InfoFormat(string format, params object[] args) { log_.InfoFormat(format, args); }

        public void Warn(object message) { log_.Warn(message); }

        public void Warn(object message, Exception exception) { log_.Warn(message, exception); }

        public void WarnFormat(string format, params object[] args) { log_.WarnFormat(format, args); }

        public void Error(object message) { log_.Error(message); }

        public void Error(object message, Exception exception) { log_.Error(message, exception); }

        public void ErrorFormat(string format, params object[] args) { log_.ErrorFormat(format, args); }

        public void Fatal(object message) { log_.Fatal(message); }

        public void Fatal(object message, Exception exception) { log_.Fatal(message, exception); }

        public void FatalFormat(string format, params object[] args) { log_.FatalFormat(format, args); }
    }
}
