#define CODE_ANALYSIS

namespace SELDALOR.CommsUtility
{
    using System;
    using System.Security;

    using SELDALOR.Logger;
    using SELDALOR.PipeClient;
    using SELDALOR.PipeServer;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

    using System.Reflection;
    using System.IO;
    using System.Threading;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Threading;

    /// <summary>
    /// CCWControllerConnectionManager Class - A sealed and thread safe singleton class used to control the state 
    /// of the PPIC connection into Micro800 controller driver.
    /// </summary>
    public class CCWControllerConnectionManager : IConnectionManager, IDisposable
    {
        #region Private Constants

        /// <summary>
        /// The Global prefix makes the mutex visible across all sessions on the machine, so only
        /// one process at a time can hold the connection.
        /// </summary>
        private const string ConnectionMutexName = "Global\\SELDALOR.Controller.Micro.Connection.Mutex";
        private const int    WaitOneTimeout = 10;//(ms) Wait a short time. It gives a chance for the mutex request to 
                                                // be processed on the UI thread.

        #endregion

        #region Private Static Fields

        private static volatile CCWControllerConnectionManager instance;     //The singleton instance.
        /// <summary>
        /// Static, so it guards all instances; it is also the monitor used for singleton creation.
        /// </summary>
        private static ReaderWriterLockSlim connectionLock = new ReaderWriterLockSlim();
        private static CCWLogger logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Private Fields

        private Mutex                 connectionMutex;
        private bool                  _disposed;

        private Server                pipeServer;
        private Thread                UIThread;
        private IXLClient             pipeClient;
        private bool                  hasConnPermission;
        /// <summary>
        /// Captured when the singleton is built, so the first Instance access must happen on the UI
        /// thread or later Send calls have no UI context.
        /// </summary>
        private SynchronizationContext uiContext = SynchronizationContext.Current;

        #endregion

        #region Public Properities

        /// <summary>
        /// Provides a thread safe object of IXLClient
        /// </summary>
        public IXLClient PipeClient
        {
            get
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException("CCWControllerConnectionManager was disposed.");
                }

                IXLClient tmp = null;
                connectionLock.EnterReadLock();
                // The read lock keeps the field from changing during the read while a write-locked
                // start or stop is in progress.
                Interlocked.Exchange(ref tmp, pipeClient);
                connectionLock.ExitReadLock();
                return tmp;
            }
        }

        /// <summary>
        /// Indicate if we are connected to the target or not. True if connected and false if not.
        /// </summary>
        public bool Connected
        {
            get
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException("CCWControllerConnectionManager was disposed.");
                }

                connectionLock.EnterReadLock();
                // Permission alone is not enough; the pipe client must also exist and report
                // connected.
                bool isConnected = hasConnPermission && (this.pipeClient != null && this.pipeClient.Connected);
                connectionLock.ExitReadLock();
                return isConnected;
            }
        }


        /// <summary>
        /// Provides the ability to get info if we have the instance control of the 
        /// connection to the target. This is not used to prevent busy situations but
        /// only to prevent multiple owners of the connection. True if we 
        /// hold the connection mutex and false if not.
        /// </summary>
        public bool HasConnPermission
        {
            get
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException("CCWControllerConnectionManager was disposed.");
                }

                connectionLock.EnterReadLock();
                bool isHasConnPemission = hasConnPermission;
                connectionLock.ExitReadLock();
                return isHasConnPemission;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Private singleton instance constructor. Prevent other direct instance creators.
        /// </summary>
        private CCWControllerConnectionManager()
        {
            _disposed = false;
            // The mutex is only opened or created here, never acquired; acquiring happens in
            // RequestConnPermission.
            GetMutex();
        }

        #endregion

        #region Public Static Method

        /// <summary>
        /// our singleton re-entrant and thread safe accessor 
        /// for use with memory barriers.
        /// </summary>
        public static CCWControllerConnectionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // Double-checked creation; the volatile field makes the outer unlocked check
                    // see a fully built instance.
                    lock (connectionLock)
                    {
                        if (instance == null)
                        {
                            instance = new CCWControllerConnectionManager();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Acquires the machine wide connection mutex on the UI thread and, if successful,
        /// starts the pipe communication server and client.
        /// </summary>
        /// <returns>True if the connection permission is held.</returns>
        [SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", 
            Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        [SecurityCritical]
        public bool RequestConnPermission()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("CCWControllerConnectionManager was disposed.");
            }

            // Checked before taking the write lock, since the property takes a read lock itself
            // and the lock does not allow recursion.
            if (HasConnPermission)
            {
                return true;
            }
            bool acquired = false;
            try
            {
                // The mutex is acquired on the UI thread because a mutex can only be released by
                // the thread that owns it, and release is routed back to that thread.
                uiContext.Send(
                    o =>
                    {
                        this.UIThread = Thread.CurrentThread;
                        // Waits at most 10 ms; if another process holds the mutex the request
                        // fails quickly instead of blocking the UI.
                        try
                        {
                            acquired = connectionMutex.WaitOne(WaitOneTimeout);
                        }
                        catch (AbandonedMutexException)
                        {
                            // The wait still gave this thread ownership of the mutex.
                            logger.Debug("Mutex " + ConnectionMutexName + " - The wait completed because a thread exited without releasing a mutex.");
                            acquired = true;
                        }
                    },
                    null);
                connectionLock.EnterWriteLock();
                hasConnPermission = acquired;
                if (hasConnPermission)
                {
                    // Runs under the write lock, so readers wait until the server start and client
                    // creation finish, which can take up to about 10 seconds.
                    StartPipeServerAndClient();
                }
            }
            catch (AbandonedMutexException)
            {
                // Perhaps not a severe issue since we will call ReleaseMutex on the UIthread only.
                logger.Debug("Mutex " + ConnectionMutexName + " - The wait completed because a thread exited without releasing a mutex.");
            }
            finally
            {
                if (connectionLock.IsWriteLockHeld)
                {
                    connectionLock.ExitWriteLock();
                }
            }
            // Read after the write lock is released; taking the read lock while still holding the
            // write lock would throw.
            return HasConnPermission;
        }

        /// <summary>
        /// Stops the pipe client and releases the connection mutex on the thread that acquired it.
        /// </summary>
        public void ReleaseConnPermission()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("CCWControllerConnectionManager was disposed.");
            }

            if (!HasConnPermission)
            {
                return;
            }

            try
            {
                connectionLock.EnterWriteLock();
                // Cleared first so readers that get the lock after this release already see no
                // permission.
                this.hasConnPermission = false;
                StopPipeServerAndClient();
                // No dispatcher for the saved thread means the release is skipped and the mutex
                // stays owned until that thread exits.
                Dispatcher dispatcher = Dispatcher.FromThread(UIThread);
                // The mutex must be released by the thread that owns it.
                if (dispatcher != null)
                {
                    if (dispatcher.CheckAccess())
                    {
                        connectionMutex.ReleaseMutex();
                    }
                    else
                    {
                        uiContext.Send(
                        o =>
                        {
                            connectionMutex.ReleaseMutex();
                        },
                        null);
                    }
                }
            }
            finally
            {
                connectionLock.ExitWriteLock();
            }
          }

        /// <summary>
        /// Send stop singal to running Pipe Communication Server when device tear down occurs.
        /// There is only one instance of Pipe Communication Server in a machine.
        /// Pipe Communication Server is running background when CCW is first launched with add Device, Connect button clicked.
        /// Only when CCW is about to closed or uninstalled, or target device is updated by User, or IXL is accumulating big memory, 
        /// Pipe Communication Server shall be stopped.
        /// </summary>
        [SecurityCritical]
        [SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", 
            Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        public void StopCommServerProcess()
        {
            //StopCommunicationServer IPC event will be signaled in both cases:
            //  1) If user clicks on "Connect" button and CCW CommServer is already running. In this case
            //  in-proc IXL client disconnects from CCW CommServer.
            //  2) If user clicks on "Target Device Configuration" within DPI dialog. 
            //CCW Application will be informed on both events but needs to shutdown CCW CommServer in case#2 only. 
            Process[] CCWProcesses = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            // The stop signal is sent only when this is the sole running instance, so another open
            // workbench keeps its shared server.
            if (CCWProcesses != null && CCWProcesses.Length == 1)
            {
                try
                {
                    // A named event created by the server; if it does not exist the server is
                    // taken as not running.
                    EventWaitHandle signalFromClient = EventWaitHandle.OpenExisting("_SELDALOR.CommunicationServer.Stop");
                    if (signalFromClient != null)
                    {
                        signalFromClient.Set();
                        signalFromClient.Close();
                        signalFromClient = null;
                    }
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    logger.Info("StopCommServerProcess exception for SELDALOR.CommunicationServer may not be running!");
                }
            }//end of Process.Length == 1
        }

        [SecurityCritical]
        [SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", 
            Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        public void RestartPipeCommunicationServer()
        {
            try
            {
                EventWaitHandle signalFromClient = EventWaitHandle.OpenExisting("_SELDALOR.CommunicationServer.Stop");
                if (signalFromClient != null)
                {
                    signalFromClient.Set();
                    signalFromClient.Close();
                    signalFromClient = null;
                }
                // Polls up to 200 times at 10 ms, about 2 seconds, for the old server to exit; the
                // new one starts even if it is still running.
                for (int i = 0; i < 200; i++)
                {
                    Process[] p = Process.GetProcessesByName("SELDALOR.CommServer");
                    if ((p == null) || (p.Length == 0))
                    {
                        break; //Pipe Communication Server is in shutdown and closed.
                    }
                    Thread.Sleep(WaitOneTimeout);
                }
                logger.Info("Restart CCW Pipe Communication Server Process...");
                string path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                Process.Start(Path.Combine(path, "SELDALOR.CommServer.exe"), "");
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                logger.Info("Fail to restart pipe communication server: SendStopSignal event cannot be opened!");
            }
        }//end of RestartPipeCommunicationServer

        /// <summary>
        /// Opens the existing machine-wide mutex or creates it unowned; a second open covers
        /// another process creating it between the two calls.
        /// </summary>
        private void GetMutex()
        {
            try
            {
                connectionMutex = Mutex.OpenExisting(ConnectionMutexName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                try
                {
                    connectionMutex = new Mutex(false, ConnectionMutexName);
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    logger.Debug("Mutex " + ConnectionMutexName + " cannot be created, perhaps because it has been created already.");
                    connectionMutex = Mutex.OpenExisting(ConnectionMutexName);
                }
            }
        }

        [SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", 
            Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        [SecurityCritical]
        private void StartPipeServerAndClient()
        {

            // The server's ready event marks that a server already runs, so a second server
            // process is not started.
            bool serverRunning = false;
            try
            {
                EventWaitHandle testHandle = EventWaitHandle.OpenExisting(Server.CCWServerReadyEvent);
                if (testHandle != null)
                {
                    serverRunning = true;
                    testHandle.Close();
                    testHandle = null;
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                serverRunning = false;
            }
            if (!serverRunning)
            {
                logger.Info("Start CCW Pipe Communication Server Process...");
                string path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                Process.Start(Path.Combine(path, "SELDALOR.CommServer.exe"), "");
            }
            // Wait up to 10 second to connect to network server.
            int timeout = 20;
            while (timeout > 0)
            {
                timeout--;
                try
                {
                    EventWaitHandle testHandle = EventWaitHandle.OpenExisting(Server.CCWServerReadyEvent);
                    if (testHandle != null)
                    {
                        // The client is created only once the server signals ready; if it never
                        // does, pipeClient stays null and Connected reports false.
                        pipeClient = new IXLClient();
                        testHandle.Close();
                        testHandle = null;
                        break;
                    }
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    logger.Error("Attempt to start pipe communication server:" + timeout);
                }
                Thread.Sleep(500);
            }
            if (pipeClient == null)
            {
               logger.Error("Fail to start pipe communication server!");
            }
        }//end of StartPipeServerAndClient

 
        private void StopPipeServerAndClient()
        {
            if (pipeClient != null)
            {
                // Only the client is disconnected; the shared server process keeps running for
                // other users.
                pipeClient.Disconnect();
                pipeClient = null;
            }
        }

        #endregion

        #region IDispose interface implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    //release un-managed
                    StopPipeServerAndClient();
                    //release managed
                    if (connectionLock != null)
                    {
                        // The lock is static, so disposing clears it for the whole process; later
                        // static use of it would fail.
                        connectionLock.Dispose();
                        connectionLock = null;
                    }
                }
                // Clearing the singleton lets the next Instance access build a fresh manager, but
                // with the static lock already gone.
                instance = null;
                _disposed = true;
            }
        }
        #endregion
    }
}
