/*
 * Wraps one process-wide log4net logger behind ICCWLogger and picks the log file name per
 * operation: build, install or a default. Each factory method records the chosen name in static
 * state and then constructs an instance. The constructor configures log4net only if no earlier
 * instance has. It reads the config file location and the log folder from the local machine
 * registry, falling back to bare relative names. All instances share the static logger, so the
 * name in effect at the first construction decides LogPath for the rest of the process.
 */
using System.IO;
using SELDALOR.Logger;
using log4net;
using log4net.Config;


namespace SELDALOR.MSP.PackageToolBase
{
    public class MSPPkgLogger : ICCWLogger
    {
        #region Member

        static readonly string buildLoggerName = "PackageBuild.Log.txt";

        static readonly string installLoggerName = "PackageInstall.Log.txt";

        static readonly string defaultLoggerName = "PackageTool.Log.txt";

        /// <summary>
        /// Serves both as the log4net logger name and as the GlobalContext property key that marks
        /// configuration as done.
        /// </summary>
        static readonly string cfgLoggerObject = "CCWMSPPackageToolLog";

        static readonly string logConfigPath = "CCW.MSP.Logging.Config.xml";

        static readonly string sysRegistrySubKey = "SOFTWARE\\Fenlevio Automation\\CCW\\ACP\\1.1";

        static readonly string appDataFolderKey = "APPDATAFOLDER";

        static readonly string appLogPathKey = "LogPath";

        public static string LogPath { get; private set; }

        /// <summary>
        /// Shared by all instances; assigned only inside the first-time branch of InitializeLogger.
        /// </summary>
        static ILog logger_ = null;

        private static string CurrentLoggerName { get; set; }

        #endregion

        #region Method
        public static ICCWLogger GetBuildLogger()
        {
            // Takes effect only if called before the first logger in the process is created; after
            // that it changes CurrentLoggerName but not LogPath.
            CurrentLoggerName = buildLoggerName;

            return new MSPPkgLogger();
        }

        public static ICCWLogger GetInstallLogger()
        {
            CurrentLoggerName = installLoggerName;

            return new MSPPkgLogger();
        }

        public static ICCWLogger GetLogger()
        {
            // Keeps a name set earlier by GetBuildLogger or GetInstallLogger, so a later GetLogger
            // reuses that file name.
            if (string.IsNullOrWhiteSpace(CurrentLoggerName))
            {
                CurrentLoggerName = defaultLoggerName;
            }

            return new MSPPkgLogger();
        }

        private MSPPkgLogger()
        {
            InitializeLogger();
        }

        public void Debug(object message)
        {
            // Every logging method relies on logger_ having been set by an earlier construction;
            // the configured log4net levels decide what is written.
            if (logger_.IsDebugEnabled)
            {
                logger_.Debug(message);
            }
        }

        public void DebugFormat(string format, params object[] args)
        {
            if (logger_.IsDebugEnabled)
            {
                logger_.DebugFormat(format, args);
            }
        }

        public void Error(object message)
        {
            if (logger_.IsErrorEnabled)
            {
                logger_.Error(message);
            }
        }

        public void ErrorFormat(string format, params object[] args)
        {
            if (logger_.IsErrorEnabled)
            {
                logger_.ErrorFormat(format, args);
            }
        }

        public void Info(object message)
        {
            if (logger_.IsInfoEnabled)
            {
                logger_.Info(message);
            }
        }

        public void InfoFormat(string format, params object[] args)
        {
            if (logger_.IsInfoEnabled)
            {
                logger_.InfoFormat(format, args);
            }
        }

        public void Warn(object message)
        {
            if (logger_.IsWarnEnabled)
            {
                logger_.Warn(message);
            }
        }

        public void WarnFormat(string format, params object[] args)
        {
            if (logger_.IsWarnEnabled)
            {
                logger_.WarnFormat(format, args);
            }
        }

        public void Fatal(object message)
        {
            if (logger_.IsFatalEnabled)
            {
                logger_.Fatal(message);
            }
        }

        public void FatalFormat(string format, params object[] args)
        {
            if (logger_.IsFatalEnabled)
            {
                logger_.FatalFormat(format, args);
            }
        }

        #endregion

        #region Implementation

        private static void InitializeLogger()
        {
            //To avoid duplicate configuration.
            object logobj = log4net.GlobalContext.Properties[cfgLoggerObject];
            // The guard is the GlobalContext property, not logger_, so configuration happens once
            // per process across all instances.
            if (logobj == null)
            {
                logger_ = log4net.LogManager.GetLogger(cfgLoggerObject);

                // Stored before Configure runs, so the path is already available as a global
                // property while the configuration is applied.
                LogPath = GetLogFilePath();

                log4net.GlobalContext.Properties[cfgLoggerObject] = LogPath;

                FileInfo fileinfo = new FileInfo(GetLogConfigFilePath());

                log4net.Config.XmlConfigurator.Configure(fileinfo);
            }
        }

        private static string GetLogConfigFilePath()
        {
            object machineValue = null;

            IMSPRegisterSystem registerSys = new MSPRegisterSystem();

            machineValue =
                registerSys.GetLocalMachinekeyValue(sysRegistrySubKey,
                                                        appDataFolderKey);

            // A missing key or value comes back null, and a non-string value also fails this test.
            // In either case the bare file name is used, which is relative to the current
            // directory.
            if (machineValue is string)
            {
                return Path.Combine((string)machineValue, logConfigPath);
            }

            return logConfigPath;
        }
        private static string GetLogFilePath()
        {
            object machineValue = null;

            IMSPRegisterSystem registerSys = new MSPRegisterSystem();

            machineValue = registerSys.GetLocalMachinekeyValue(sysRegistrySubKey,
                appLogPathKey);

            if (machineValue is string)
            {
                // Example: a LogPath value of D:\Logs with the build logger gives
                // D:\Logs\PackageBuild.Log.txt.
                return Path.Combine((string)machineValue, CurrentLoggerName);
            }

            return CurrentLoggerName;
        }
        #endregion
    }
}
