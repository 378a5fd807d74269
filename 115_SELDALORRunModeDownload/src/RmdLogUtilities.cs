/*
 * Wraps every ICCWLogger level (Debug, Info, Warn, Error, Fatal, each in a plain and a formatted
 * form) so that callers can pass a logger that may be null. Each method forwards to the logger
 * only when it is non-null and otherwise drops the message without throwing.
 */
namespace SELDALOR.RunModeDownload
{
    using Logger = SELDALOR.Logger.ICCWLogger;
    internal static class RmdLogUtilities
    {
        /// <summary>
        /// The message object is passed on unchanged; with a null logger the call has no effect.
        /// </summary>
        internal static void Debug(Logger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Debug(message);
            }
        }

        /// <summary>
        /// Format and args go to the logger's DebugFormat as given, so formatting happens inside
        /// the logger. When the logger is null, the format string is never applied and a bad format
        /// cannot raise an error here.
        /// </summary>
        internal static void DebugFormat(Logger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.DebugFormat(format, args);
            }
        }

        internal static void Error(Logger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Error(message);
            }
        }

        internal static void ErrorFormat(Logger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.ErrorFormat(format, args);
            }
        }

        internal static void Fatal(Logger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Fatal(message);
            }
        }

        internal static void FatalFormat(Logger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.FatalFormat(format, args);
            }
        }

        internal static void Info(Logger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Info(message);
            }
        }

        internal static void InfoFormat(Logger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.InfoFormat(format, args);
            }
        }

        internal static void Warn(Logger ccwLogger, object message)
        {
            if (ccwLogger != null)
            {
                ccwLogger.Warn(message);
            }
        }

        /// <summary>
        /// Same null rule as the other levels: a missing logger makes this a no-op.
        /// </summary>
        internal static void WarnFormat(Logger ccwLogger, string format, params object[] args)
        {
            if (ccwLogger != null)
            {
                ccwLogger.WarnFormat(format, args);
            }
        }
    }
}
