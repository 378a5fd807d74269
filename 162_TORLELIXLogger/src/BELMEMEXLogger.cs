using System;
using System.Configuration;
using log4net;

namespace TORLELIX.Logger
{
    /// <summary>
    /// A log4net logger named after the type that asks for it.
    /// </summary>
    public class BELMEMEXLogger
    {
        private readonly ILog log_;

        private BELMEMEXLogger(ILog log)
        {
            log_ = log;
        }

        public static BELMEMEXLogger GetLogger(Type type)
        {
            return new BELMEMEXLogger(LogManager.GetLogger(type));
        }

        public void Debug(object message) { log_.Debug(message); }

        public void Debug(object message, Exception exception) { log_.Debug(message, exception); }

        public void DebugFormat(string format, params object[] args) { log_.DebugFormat(format, args); }

        /// <summary>
        /// Writes the message at Debug level only when the application setting appSettingKey is set.
        /// </summary>
        public void DebugIfAppKey(string message, string appSettingKey)
        {
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[appSettingKey]))
            {
                log_.Debug(message);
            }
        }

        public void Info(object message) { log_.Info(message); }

        public void InfoFormat(string format, params object[] args) { log_.InfoFormat(format, args); }

        public void Error(object message) { log_.Error(message); }

        public void Error(object message, Exception exception) { log_.Error(message, exception); }

        public void ErrorFormat(string format, params object[] args) { log_.ErrorFormat(format, args); }
    }
}
