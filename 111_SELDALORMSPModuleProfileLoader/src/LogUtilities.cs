/*
 * Wrappers that tolerate a null logger. Each of the ten methods forwards to the ICCWLogger method
 * of the same name only when the logger is not null. Callers can therefore pass a null logger, and
 * the message is simply skipped. The methods come in pairs for each level: Debug, Error, Fatal,
 * Info and Warn. One method of each pair takes a message object, and the other takes a format
 * string plus params arguments.
 */
using SELDALOR.Logger;

namespace SELDALOR.MSP.ModuleProfileLoader
{
    internal static class LogUtilities
    {
        /// <summary>
        /// With a null logger this returns quietly instead of throwing NullReferenceException.
        /// </summary>
        internal static void Debug(ICCWLogger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Debug(message);
            }
        }

        /// <summary>
        /// The params array is passed on as it is, so all formatting happens inside the logger.
        /// With a null logger no formatting happens at all.
        /// </summary>
        internal static void DebugFormat(ICCWLogger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.DebugFormat(format, args);
            }
        }

        internal static void Error(ICCWLogger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Error(message);
            }
        }

        /// <summary>
        /// Error messages follow the same rule as the other levels: no logger means nothing is
        /// recorded and no exception is raised.
        /// </summary>
        internal static void ErrorFormat(ICCWLogger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.ErrorFormat(format, args);
            }
        }

        internal static void Fatal(ICCWLogger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Fatal(message);
            }
        }

        internal static void FatalFormat(ICCWLogger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.FatalFormat(format, args);
            }
        }

        internal static void Info(ICCWLogger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Info(message);
            }
        }

        internal static void InfoFormat(ICCWLogger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.InfoFormat(format, args);
            }
        }

        internal static void Warn(ICCWLogger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Warn(message);
            }
        }

        internal static void WarnFormat(ICCWLogger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.WarnFormat(format, args);
            }
        }
    }
}
