/*
 * Entry point that picks a mode from the first argument. It either runs the pipe server until a
 * stop request arrives or, with -kill, sends that request to a running server. Stopping goes
 * through a system-wide named manual-reset event: the serving process opens or creates it in
 * InitializeService and polls it every 10 ms, while a second process opens it in SendStopSignal
 * and sets it. log4net is set up first from an XML file under the common application data folder,
 * which is written from StaticResource if missing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using SELDALOR.PipeServer;
using SELDALOR.PipeBase;
using SELDALOR.PipeClient;
using System.Windows.Forms;
using log4net;
using log4net.Config;

namespace SELDALOR.CommServer
{
    /// <summary>
    /// Modes chosen by GetCommandOption: KILLALL signals a running server, NO_UI runs with log-only
    /// tracing, UI runs with the MainWindow form, and CONSOLE runs with a console window.
    /// </summary>
    enum CommandOption
    {
        SERVICE_KILLALL,
        SERVICE_NO_UI,
        SERVICE_UI,
        SERVICE_CONSOLE
    };

    /// <summary>
    /// Main function hosted in a console program
    /// </summary>
    static class Program
    {       
        /// <summary>
        /// The serving process and a -kill process must use this same name for the stop request to
        /// reach the server.
        /// </summary>
        private const string CCWCommunicationServiceStopEventName = "_SELDALOR.CommunicationServer.Stop";
        /// <summary>
        /// Only a serving process holds this, from InitializeService until UnInitializeService.
        /// While it is null, WaitStopSignal returns false.
        /// </summary>
        private static EventWaitHandle CCWCommunicationServiceStopEvent;

        #region debug console
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern Boolean AllocConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern Boolean FreeConsole();

        [DllImport("kernel32", SetLastError = true)]
        static extern bool AttachConsole(int dwProcessId);

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out Int32 lpdwProcessId);

        // The console calls above exist on Windows only; elsewhere the process keeps the console
        // it was started from.
        static readonly bool HasWin32Console = Environment.OSVersion.Platform == PlatformID.Win32NT;
        #endregion

        #region Log
        /// <summary>
        /// This stays null when InitLogger skips configuration, and Log then discards every
        /// message.
        /// </summary>
        private static ILog _log4netService = null;
        #endregion

        /// <summary>
        /// program start point
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        static void Main(string[] args)
        {
            InitLogger();
            Log(SELDALOR.PipeBase.MessageType.INFO, "Start pipe communication server");

            CommandOption option = GetCommandOption(args);
            switch (option)
            {
                case CommandOption.SERVICE_NO_UI:
                case CommandOption.SERVICE_UI:
                case CommandOption.SERVICE_CONSOLE:
                    ServiceStartup(option);
                    break;

                case CommandOption.SERVICE_KILLALL:
                    ServiceControl(option);
                    break;
            }

            Log(SELDALOR.PipeBase.MessageType.INFO, "Pipe communication server exit!");
        }

        /// <summary>
        /// Start the pipe server
        /// </summary>
        /// <returns></returns>
        public static int ServiceStartup(CommandOption option)
        {
            // Returns 1 before any mode runs when the named event can't be created or opened, for
            // example when a different kind of wait handle already uses the name. Returns 0 after
            // the chosen mode finishes.
            if (InitializeService() == false)
            {
                return 1;
            }

            switch (option)
            {
                case CommandOption.SERVICE_UI:
                    Service_GUI();
                    break;

                case CommandOption.SERVICE_CONSOLE:
                    Service_Console();
                    break;

                case CommandOption.SERVICE_NO_UI:
                    Service_Headerless();
                    break;
            }

            // Reached only after the mode function returns, so the event stays open for the whole
            // run.
            UnInitializeService();
            return 0;
        }

        public static void ServiceControl(CommandOption option)
        {
            int processid = 0;
            bool isForeground = false;
            // Off Windows the handle stays zero, so no console is attached and isForeground stays
            // false.
            IntPtr windows = HasWin32Console ? GetForegroundWindow() : IntPtr.Zero;
            if (windows != IntPtr.Zero)
            {
                GetWindowThreadProcessId(windows, out processid);
                if (processid != 0)
                {
                    // Attaches to the console of the process that owns the foreground window, so
                    // the failure line below can appear there.
                    AttachConsole(processid);
                    isForeground = true;
                }
            }

            // Returns false when no serving process has created the event, since OpenExisting then
            // throws.
            bool ret = SendStopSignal();
            if (ret == false)
            {
                Console.WriteLine("Fail to kill communication service!");
            }

            if (isForeground == true)
            {
                FreeConsole();
            }
        }

        private static bool InitializeService()
        {
            try
            {
                // Created non-signaled and manual-reset, so once a -kill process sets it, it stays
                // signaled and a poll can't miss it. If the event already exists, the constructor
                // opens it rather than creating a second one.
                CCWCommunicationServiceStopEvent = new EventWaitHandle(false, EventResetMode.ManualReset, CCWCommunicationServiceStopEventName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return false;
            }

            return true;
        }

        private static void UnInitializeService()
        {
            if (CCWCommunicationServiceStopEvent != null)
            {
                CCWCommunicationServiceStopEvent.Close();
                CCWCommunicationServiceStopEvent = null;
            }
        }

        private static bool WaitStopSignal()
        {
            if (CCWCommunicationServiceStopEvent != null)
            {
                // A timeout of 0 tests the state without blocking; the callers supply the 10 ms
                // sleep between polls.
                if (CCWCommunicationServiceStopEvent.WaitOne(0))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool SendStopSignal()
        {
            try
            {
                // Throws WaitHandleCannotBeOpenedException when no event with this name exists.
                EventWaitHandle processHandle = EventWaitHandle.OpenExisting(CCWCommunicationServiceStopEventName);
                if (processHandle != null)
                {
                    // Setting a manual-reset event releases every process that polls it. Close
                    // releases only this process's handle.
                    processHandle.Set();
                    processHandle.Close();
                    return true;
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                Log(SELDALOR.PipeBase.MessageType.ERROR, "SendStopSignal exception for event cannot be opened!");
            }

            return false;
        }

        private static void Service_GUI()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Blocks until the MainWindow form closes; only then does ServiceStartup close the
            // stop event.
            Application.Run(new MainWindow());
        }        

        public static void Service_Console()
        {
            if (HasWin32Console) AllocConsole();

            Console.WriteLine("Startup CCW Communication Server...");
            Console.WriteLine("------------------------------------------\n");

            ConsoleTraceProvider traceprovider = new ConsoleTraceProvider(Console.Out);
            PipeServerHost pipeserverhost = new PipeServerHost(traceprovider);
            // Start's return value is ignored. Stop runs only after the poll loop has seen the
            // event set.
            pipeserverhost.Start();

            while (WaitStopSignal() == false)
            {
                Thread.Sleep(10);
            }

            // Stop returns without waiting for the pipe thread, so the shutdown lines can print
            // before the loop has ended.
            pipeserverhost.Stop();

            Console.WriteLine("\n------------------------------------------");
            Console.WriteLine("CCW Communication Server shutdown!\n\n\n\n");

            if (HasWin32Console) FreeConsole();
        }

        public static void Service_Headerless()
        {
            // With no console or window, trace messages reach only log4net through
            // DebugTraceProvider.
            DebugTraceProvider traceprovider = new DebugTraceProvider();
            PipeServerHost pipeserverhost = new PipeServerHost(traceprovider);
            pipeserverhost.Start();

            while (WaitStopSignal() == false)
            {
                Thread.Sleep(10);
            }

            pipeserverhost.Stop();
        }

        private static void InitLogger()
        {
            object logpath = log4net.GlobalContext.Properties["LogPath"];
            // Configuration is skipped when the LogPath global property is already set, which
            // leaves _log4netService null.
            if (logpath == null)
            {
                string configFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                configFile = Path.Combine(configFile, @"Fenlevio\CCW\SELDALOR.CommServer.Config.xml");

                // if config if not existed, create one
                FileInfo fileInfo = new FileInfo(configFile);
                // When the file is missing, the directory is created and the file is written from
                // the StaticResource text. An existing file is kept as it is, so edits to it
                // survive restarts.
                if (!fileInfo.Exists)
                {
                    fileInfo.Directory.Create();
                    string logConfig = StaticResource.Log4netConfigFile;
                    StreamWriter writer = File.CreateText(configFile);
                    writer.Write(logConfig);
                    writer.Close();
                }

                // Reads the file that now exists, whether it was just written or was already
                // there.
                XmlConfigurator.Configure(fileInfo);

                _log4netService = log4net.LogManager.GetLogger(typeof(Program));
            }
        }

        public static void Log(SELDALOR.PipeBase.MessageType type, string message)
        {
            if (_log4netService != null)
            {
                // Each level maps to the log4net method of the same severity; any other value logs
                // as Info.
                switch (type)
                {
                    case SELDALOR.PipeBase.MessageType.INFO: _log4netService.Info(message);
                        break;
                    case SELDALOR.PipeBase.MessageType.WARN: _log4netService.Warn(message);
                        break;
                    case SELDALOR.PipeBase.MessageType.ERROR: _log4netService.Error(message);
                        break;
                    default: _log4netService.Info(message);
                        break;
                }
            }            
        }        

        private static CommandOption GetCommandOption(string[] args)
        {
            // Defaults to the windowless mode for no arguments, null, or an unknown first argument
            // such as "-x". Only args[0] counts, and the match is ordinal and case-sensitive, so
            // "-Diag" also gives SERVICE_NO_UI.
            CommandOption option = CommandOption.SERVICE_NO_UI;
            if (args != null && args.Length >= 1)
            {
                if (string.Equals(args[0], "-kill"))
                {
                    option = CommandOption.SERVICE_KILLALL;
                }
                else if (string.Equals(args[0], "-diag"))
                {
                    option = CommandOption.SERVICE_CONSOLE;
                }
                else if (string.Equals(args[0], "-diagui"))
                {
                    option = CommandOption.SERVICE_UI;
                }
            }

            return option;
        }
    }
}
