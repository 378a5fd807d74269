/*
 * Exchanges CIP, PCCC and DPI request messages with remote nodes through the native DTL library,
 * and can optionally hold a CIP connected-messaging connection. Open posts DTSA creation to the
 * FenleRo thread and blocks until that thread reports back. SendMessage hands each request to that
 * thread, which puts it in a priority queue; SendNextMessage then issues it through a native send
 * call tagged with a numeric context that keys the active dictionary. Native completion callbacks
 * look up that context, decode the reply or error into the response message, pass it to the
 * caller's delegate through ThreadInvoker, and start the next send. ThreadData and
 * m_lockObjectForMessages are the state shared between callers, callbacks, the keep-alive timer
 * and the thread, and Dispose ends the thread so its exit path can release whatever native state
 * remains.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Resources;
using log4net;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using Props = BRIROTO.Comm.FenleRo.Properties;
using BRIROTO.GUI.Utilities;
#endregion Using Directives

namespace BRIROTO.Comm.FenleRo
{
    /// <summary>
    /// Adapter over the FenleRo DTL API. All native sends and connect/disconnect work run on one
    /// dedicated STA thread. Requests wait in three priority queues, and at most
    /// MaximumActiveMessages of them are outstanding at a time.
    /// </summary>
    public class FenleRoCommConnection : CommConnection, ICipConnectedMessaging, IConnectionDisplay
    {
        #region Data Members
        /// <summary>
        /// Cap on entries in m_activeMessageDictionary. SendNextMessage stops dequeuing once four
        /// sends await their native callbacks, and each completion calls it again to refill the
        /// freed slot.
        /// </summary>
        private const int MaximumActiveMessages = 4;
        /// <summary>
        /// Keep-alive timer. The constructor creates it stopped, Open starts it at half of
        /// MessageTimeout, and Close stops it again.
        /// </summary>
        private System.Threading.Timer m_statusTimer;
        /// <summary>
        /// Path exactly as passed to Open. Open tests it for the CIP prefix, and error logs print
        /// it.
        /// </summary>
        private String m_connectionPath;
        /// <summary>
        /// For prefixed CIP paths this holds the text from ConvertCipToRswhoPath, which is empty
        /// when that method meets a segment it does not handle. For any other path it equals
        /// m_connectionPath.
        /// </summary>
        private String m_displayPath;
        /// <summary>
        /// Built on the first read of SupportedConnectionTypes and returned unchanged afterwards.
        /// </summary>
        private ReadOnlyCollection<Guid> m_supportedConnections;
        /// <summary>
        /// Next context number that AddActiveMessage hands out. It starts at a random value below
        /// int.MaxValue and rises by one per send, wrapping from uint.MaxValue to zero in the
        /// default unchecked context.
        /// </summary>
        private uint m_uNextContext;
        /// <summary>
        /// Counts critical sends issued in a row. After two, SendNextMessage lets a high message
        /// through. Sending a high or normal message resets the count.
        /// </summary>
        private byte m_criticalMessagesSent = 0;
        /// <summary>
        /// Counts high sends issued since the last normal one. After two, a normal message gets the
        /// next turn, and sending it resets both counters.
        /// </summary>
        private byte m_highMessagesSent = 0;
        /// <summary>
        /// The STA thread that runs the PostableContext. SendMessage and FenleRoCallback compare
        /// the current thread against it to choose between running inline and posting.
        /// </summary>
        private Thread m_fenleroThread;
        /// <summary>
        /// Shared with the static FenleRoThread procedure. Most connection properties below forward
        /// to it, so the thread's exit path sees the same flags and pointers as the instance.
        /// </summary>
        private ThreadData m_threadData;
        /// <summary>
        /// Bridge object whose function pointers are given to every native send and to
        /// DTL_CIP_CONNECTION_OPEN.
        /// </summary>
        private FenleRoCallbackClass m_callbackClass;
        /// <summary>
        /// Two GCHandles that keep the completion and status delegates reachable while native code
        /// may still call them. Dispose frees both when m_gchandle is allocated.
        /// </summary>
        private GCHandle statusCallbackgchandle;
        private GCHandle m_gchandle;
        /// <summary>
        /// Delegate from the last Connect call. ConnectedStatusProcessing posts every status change
        /// to it when it is not null.
        /// </summary>
        private OnlineConnStatusCallBack m_connectionStatusMessageHandler;
        /// <summary>
        /// Kept from Connect so that each status callback can copy its UserToken into the
        /// ConnectionStatusMessage it builds.
        /// </summary>
        private ConnectedMessagingParameters m_connectionParameters;

        /// <summary>
        /// True while CIP connected messaging is up. SendNextMessage and SendCipMessage then route
        /// requests through ConnectedDtsa instead of the unconnected DTSAs. The flag lives in
        /// ThreadData so the thread's exit path can clear it.
        /// </summary>
        public Boolean IsCipConnected
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.IsCipConnected;
            }
            [DebuggerStepThrough]
            protected set
            {
                this.m_threadData.IsCipConnected = value;
            }
        }

        /// <summary>
        /// Records who owns DtsaPccc and DtsaCip. True means DTL created them and they go back
        /// through DTL_DestroyDtsa; false means they are AllocHGlobal blocks released with
        /// Marshal.FreeHGlobal. Only the string-path branch of OpenThread sets it.
        /// </summary>
        internal Boolean DtsaCreatedByFenleRo
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.DtsaCreatedByFenleRo;
            }
            [DebuggerStepThrough]
            set
            {
                this.m_threadData.DtsaCreatedByFenleRo = value;
            }
        }

        /// <summary>
        /// Unconnected DTSA used for PCCC and DPI sends, and for CIP requests wrapped in PCCC. It
        /// is zero while not open.
        /// </summary>
        internal IntPtr DtsaPccc
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.DtsaPccc;
            }
            [DebuggerStepThrough]
            set
            {
                this.m_threadData.DtsaPccc = value;
            }
        }

        /// <summary>
        /// DTSA for unconnected CIP sends and the base that Connect opens a connection on.
        /// SendCipMessage uses it directly only when its first 32-bit value is 0x6e.
        /// </summary>
        internal IntPtr DtsaCip
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.DtsaCip;
            }
            [DebuggerStepThrough]
            set
            {
                this.m_threadData.DtsaCip = value;
            }
        }

        /// <summary>
        /// Shared by every instance. Each debug message is built only after IsDebugEnabled is
        /// checked, so no strings are formatted while debug logging is off.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(typeof(FenleRoCommConnection));

        /// <summary>
        /// Guards the three pending queues, the active dictionary and the connected-messaging
        /// setup. Callbacks, the timer and the FenleRo thread all take it.
        /// </summary>
        private Object m_lockObjectForMessages = new Object();
        /// <summary>
        /// Sends that await a native callback, keyed by the context passed to the DTL call.
        /// FenleRoCallback removes an entry when its reply arrives, and ErrorSendingMessage removes
        /// it when the call is rejected.
        /// </summary>
        private Dictionary<uint, MessageHandler> m_activeMessageDictionary = new Dictionary<uint, MessageHandler>();
        /// <summary>
        /// Pending requests, one queue per priority. SendMessage_Thread fills the queues and
        /// SendNextMessage drains them, both under m_lockObjectForMessages.
        /// </summary>
        private Queue<MessageHandler> m_pendingCriticalMessageQueue = new Queue<MessageHandler>();
        private Queue<MessageHandler> m_pendingHighMessageQueue = new Queue<MessageHandler>();
        private Queue<MessageHandler> m_pendingNormalMessageQueue = new Queue<MessageHandler>();

        #endregion Data Members

        #region Constructor
        /// <summary>
        /// Initialises DTL, pins the callback delegates and starts the FenleRo thread. The
        /// constructor returns only after that thread has created its PostableContext, so later
        /// Post calls have a target. It throws CommException if DTL initialisation fails or if the
        /// thread does not signal within 15 s.
        /// </summary>
        public FenleRoCommConnection()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("FenleRoCommConnection created");
            }
            m_threadData = new ThreadData();
            // Created with Timeout.Infinite for both the due time and the period, so it is
            // disabled. It holds only a WeakReference, so a pending tick does not keep this
            // connection alive.
            m_statusTimer = new System.Threading.Timer(StatusTimer_Tick, new WeakReference(this), Timeout.Infinite, Timeout.Infinite);
            // Defaults exposed through the three CipConnection properties. Nothing else in this
            // class reads them; Connect takes its values from the ConnectedMessagingParameters
            // passed in.
            m_threadData.CipConnectionTimeoutDefaultValue = 5000;
            m_threadData.CipConnectionRpiDefaultValue = 7500;
            m_threadData.CipConnectionMaxPacketSize = 504;
            // Captured so the FenleRo thread and the callbacks format text with the creating
            // thread's cultures.
            m_threadData.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            m_threadData.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // Created here so Connect can assign their ResetEvent fields.
            // DisconnectedVP.ResetEvent stays null until a Connect succeeds, which is why the
            // status callback tests it before setting it.
            this.ConnectedVP = new ValuePairClass();
            this.DisconnectedVP = new ValuePairClass();
            Random randomNumber = new Random();
            // Random first context. For example, if Next returns 1000, the first send uses context
            // 1000 and the next one uses 1001.
            m_uNextContext = (uint)randomNumber.Next(int.MaxValue);
            // Must succeed before any callback exists or the thread starts. Any result other than
            // DTL_SUCCESS aborts construction with an exception.
            int result = NativeMethods.DTL_INIT_RSI(10, 0x38110905);
            if (result != (int)FenleRoError.DTL_SUCCESS)
            {
                throw new CommException("Could not initialize FenleRo.");
            }

            // Pins both callback delegates. The handles come back through out parameters so
            // Dispose can free them later.
            m_callbackClass = FenleRoCallbackClass.Create(this, out m_gchandle, out statusCallbackgchandle);

            m_fenleroThread = new Thread(FenleRoThread);
            m_fenleroThread.Name = "FenleRo (ThreadId = " + m_fenleroThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture) + ")";
            m_fenleroThread.IsBackground = true;
            // Apartment state must be set before Start. Application.Run on this thread then
            // processes the work posted to it.
            m_fenleroThread.SetApartmentState(ApartmentState.STA);
            m_fenleroThread.Start(m_threadData);
            // Signalled by FenleRoThread right after it assigns threadData.Context. Without this
            // wait, an immediate Open could call Post on a null context.
            if (!m_threadData.ResetEvent.WaitOne(15000))
            {
                throw new CommException("Could not start FenleRoThread");
            }
        }

        //
        // Using the IDisposable pattern
        //
        protected override void Dispose(bool disposing)
        {
            // IsDisposed makes a second call skip all cleanup and go straight to base.Dispose.
            if (!this.IsDisposed)
            {
                //stop processing messages
                if (m_threadData.Context.IsNotNull())
                {
                    // Makes Application.Run return on the FenleRo thread. That thread then closes
                    // any CIP connection, destroys the DTSAs and uninitialises DTL.
                    // Mono ends a context's loop only when ExitThread runs on the thread that runs it: there it is posted to that thread.
                    if (Type.GetType("Mono.Runtime") != null) m_threadData.Context.Post(new Action(m_threadData.Context.ExitThread));
                    m_threadData.Context.ExitThread();
                }


                // FenleRoCallbackClass.Create allocated both handles together, so one check covers
                // both.
                if (m_gchandle.IsAllocated)
                {
                    m_gchandle.Free();
                    statusCallbackgchandle.Free();
                }

                if (disposing)
                {
                    // Dispose inside this if but outside DisposeStarted if so we are not hanging on m_lockObjectForMessages
                    // if we are already disposed.
                    m_statusTimer.Dispose();
                    // Let managed resources have an opportunity to cleanup
                    m_threadData.Dispose();
                    // Gives the FenleRo thread up to 1.5 s to finish its cleanup. It is a
                    // background thread, so it does not block process exit if it overruns.
                    m_fenleroThread.Join(1500);
                    // Cleared after Join, once the thread has had its chance to finish cleanup.
                    m_fenleroThread = null;
                    m_threadData.ResetEvent.Close();
                    m_threadData.ResetEvent = null;
                }
                this.IsDisposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion Constructor

        #region Properties
        /// <summary>
        /// Null until Open stores the path.
        /// </summary>
        public override String ConnectionPath
        {
            get
            {
                return m_connectionPath;
            }
        }

        /// <summary>
        /// Text for display. It is the converted form for prefixed CIP paths and identical to
        /// ConnectionPath for any other path.
        /// </summary>
        public String ConnectionPathDisplay
        {
            get
            {
                return m_displayPath;
            }
        }

        /// <summary>
        /// Becomes true once OpenThread has created the unconnected DTSAs. While it is false,
        /// SendMessage answers every request with an error and SendNextMessage issues nothing.
        /// Close and the thread's exit path clear it.
        /// </summary>
        public override Boolean IsConnected
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.IsConnected;
            }
            [DebuggerStepThrough]
            protected set
            {
                this.m_threadData.IsConnected = value;
            }
        }

        /// <summary>
        /// Fixed at 2. The number of sends actually in flight is limited separately by
        /// MaximumActiveMessages in SendNextMessage.
        /// </summary>
        public override UInt32 MaximumOutstandingMessages
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Gets the name of this comm adapter.
        /// </summary>
        /// <value>Name of this comm adapter.</value>
        public override String Name
        {
            get
            {
                return Props.Resources.MenuText;
            }
        }

        /// <summary>
        /// Validates the given FenleRo path.  CIP paths can be passed.
        /// Normal rswho paths will be checked for valid syntax.
        /// </summary>
        /// <param name="path">FenleRo path</param>
        public override ValidateResponse<String> ValidatePath(String path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            // Prefixed CIP paths are accepted unchanged, with no syntax check.
            if (path.StartsWith("!!!CIPPATH!!!"))
                return new ValidateResponse<String>(path);

            String currentHostName = Environment.MachineName;
            // A path must have text before its first '!'. A missing '!' (index −1) or one at index
            // 0 fails validation.
            int indexOfExclamation = path.IndexOf('!');
            if (indexOfExclamation <= 0)
            {
                return new ValidateResponse<String>(new ValidateResultInfo(ValidateResult.Failed, new ResultInfoErrorText(Props.Resources.PathNotValid, String.Format(Props.Resources.ThePathIsNotAValidPathX0, path))));
            }

            // Example: on a machine named MYPC, "OTHER!\x" gives the driverName "OTHER" and is
            // returned as "MYPC!\x", while "MYPC!\x" is returned unchanged.
            var driverName = path.Substring(0, indexOfExclamation);
            if (driverName == currentHostName)
                return new ValidateResponse<String>(path);
            //Note: This replaces the host name in front of the path with the name of this computer.
            path = path.Replace(driverName + '!', Environment.MachineName + '!');
            return new ValidateResponse<String>(path);
        }



        #endregion Properties

        #region Methods

        /// <summary>
        /// A null or empty path throws. Otherwise Open stores the path, has the FenleRo thread
        /// create the DTSAs, starts the keep-alive timer, reports Online and returns the ResultInfo
        /// that the thread produced.
        /// </summary>
        public override BRIROTO.BasicObjects.ResultInfo Open(String path)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Entering Open() method");
            }
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentException("path must be a valid FenleRo path.  It cannot be blank.", "path");
            }
            m_connectionPath = path;
            //It is possible for the EDS framework to give us a weird path for CIP paths, so for CIP paths we will 
            //display the new TELVEVIO specific format that RnaTray uses.
            //The FenleRo hardware configuration tool is still using the weird path.
            if (path.StartsWith("!!!CIPPATH!!!"))
            {
                // Empty when the conversion meets a segment it does not handle.
                m_displayPath = ConvertCipToRswhoPath(path);
            }
            else
            {
                m_displayPath = path;
            }

            // OpenThread runs on the FenleRo thread, and ConnectComplete stores the result and
            // signals this event.
            ValuePairClass vp = new ValuePairClass();
            vp.ResetEvent = new ManualResetEvent(false);
            m_threadData.Context.Post(new Action<object, String, Response<CommConnection>>(OpenThread), vp, path, new Response<CommConnection>(ConnectComplete));
            // Blocks with no timeout until the FenleRo thread has tried to create the DTSAs.
            vp.ResetEvent.WaitOne();

            // The first delay and the period are both half of MessageTimeout; for example, a 10 s
            // timeout sends an idle probe every 5 s. The timer start and the Online report happen
            // whatever the outcome, so callers read success from the returned ResultInfo.
            m_statusTimer.Change((int)MessageTimeout.TotalMilliseconds / 2, (int)MessageTimeout.TotalMilliseconds / 2);
            OnCommStatusChange(StatusConnection.Online, DateTime.UtcNow);
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Exiting Open() method");
            }
            return vp.Response.ResultInfo;
        }

        /// <summary>
        /// Stops the keep-alive timer, clears both connection flags, and cancels queued and active
        /// work. It then releases the unconnected DTSAs on the calling thread and raises Offline.
        /// </summary>
        public override void Close()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Entering FenleRoCommConnection.Close()");
            }

            m_statusTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // Both flags are cleared first so SendNextMessage, which returns at once when
            // IsConnected is false, issues nothing more while teardown proceeds.
            IsCipConnected = false;
            IsConnected = false;

            // When a connected DTSA exists, Disconnect posts the same two removals and also closes
            // the CIP connection; otherwise the removals are posted here. In both cases they run
            // later on the FenleRo thread.
            if (ConnectedDtsa != IntPtr.Zero)
            {
                this.Disconnect();
            }
            else
            {
                m_threadData.Context.Post(new Action(RemoveAllPendingMessages), null);
                m_threadData.Context.Post(new Action(RemoveAllActiveMessages), null);
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("FenleRoCommConnection.Close() - Removed Messages from Message Dictionaries");
                }
            }
            try
            {
                if (DtsaPccc != IntPtr.Zero)
                {
                    // DTSAs from CreateDtsaUsingFenleRo belong to DTL and must be destroyed through
                    // it. CreateDtsaInMemory allocates them with AllocHGlobal, so they are freed
                    // that way.
                    if (DtsaCreatedByFenleRo)
                    {
                        NativeMethods.DTL_DestroyDtsa(DtsaPccc);
                        DtsaPccc = IntPtr.Zero;
                    }
                    else
                    {
                        Marshal.FreeHGlobal(DtsaPccc);
                        DtsaPccc = IntPtr.Zero;
                    }
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("FenleRoCommConnection.Close() - Unconnected Messaging DTSA destroyed");
                    }
                }

                if (DtsaCip != IntPtr.Zero)
                {
                    if (DtsaCreatedByFenleRo)
                    {
                        NativeMethods.DTL_DestroyDtsa(DtsaCip);
                        DtsaCip = IntPtr.Zero;
                    }
                    else
                    {
                        Marshal.FreeHGlobal(DtsaCip);
                        DtsaCip = IntPtr.Zero;
                    }
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("FenleRoCommConnection.Close() - Unconnected Messaging DTSA destroyed");
                    }
                }
                OnCommStatusChange(StatusConnection.Offline, DateTime.UtcNow);
            }
            finally
            {
                // Zeroed again so a throw in the destroy calls cannot leave a stale pointer for
                // the FenleRo thread's own cleanup.
                DtsaPccc = IntPtr.Zero;
                DtsaCip = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Decodes the hex text after the driver name into port segments and renders them as a
        /// backslash path prefixed by the driver name. It returns an empty string for a segment
        /// whose upper three bits are set or whose port nibble is 0xF.
        /// </summary>
        private String ConvertCipToRswhoPath(String cipPath)
        {
            // The driver name sits between the 13-character prefix and the next '!'. For example,
            // "!!!CIPPATH!!!DRV!01 00 " gives "DRV", and the hex text starts at index 17.
            var driverName = cipPath.Substring(13, (cipPath.IndexOf('!', 13) - 13));
            var path = TextToHex(cipPath.Substring(13 + driverName.Count() + 1));

            var i = 0;
            var j = 0;
            var tmp = String.Empty;

            //Below is a state machine that walks the port segments of the path.
            for (i = 0; i < path.Length; i = j)
            {
                // Only the port nibble and bit 0x10 may be set in a segment's first byte. Any
                // other bit ends the conversion with an empty result.
                if ((path[i] & 0xE0) != 0)
                {
                    return String.Empty;
                }

                // Port 0 renders as a single backslash and port 1 as \Backplane\. Ports 2 to 14
                // render as a letter between backslashes, 'A' + port − 2, so port 2 gives A and
                // port 3 gives B.
                switch ((path[i] & 0xF))
                {
                    case 0x00:
                        tmp += '\\';
                        break;
                    case 0x01:
                        tmp += @"\Backplane\";
                        break;
                    case 0x0F:
                        return String.Empty;
                    default:
                        tmp += @"\";
                        tmp += (char)('A' + (path[i] & 0xF) - 2);
                        tmp += @"\";
                        break;
                }




                // j now points at the byte after the segment header. That byte is either the
                // address length (bit 0x10 set) or a one-byte link address.
                j = j + 1;
                // Extended link address: path[i + 1] is its length in bytes, and each byte is
                // copied as a character. An odd length is followed by one pad byte, which is
                // skipped. Example: 12 03 31 2E 32 00 yields \A\1.2 and moves j to 6.
                if (Convert.ToBoolean(path[i] & 0x10))
                {
                    for (int k = 0; k < path[i + 1]; k++)
                    {
                        ++j;
                        tmp += (char)path[j];
                    }


                    if (Convert.ToBoolean(path[i + 1] & 0x01))
                    {
                        ++j;
                    }

                }
                else
                {
                    // A one-byte address is written as its decimal value; for example, segment 01
                    // 00 yields \Backplane\0.
                    tmp += path[j].ToString();
                }
                // Steps past the last byte consumed, so the loop's next i is the header of the
                // following segment.
                ++j;

            }

            //For backplane paths keep the pathway to the backplane defined and all.
            //The driver name is included at the end of the process.  It makes things easier to read:
            //RIO-NetWORX64-2-2689A!\1765A-A!\RIO_SIM!\5678+3456          
            if (tmp.StartsWith(@"\Backplane"))
                tmp = tmp.Substring(10);        //Reads "\1!\1234\1" so we have to take out "\Backplane"

            // Example: bytes 01 00 with driver DRV produce \Backplane\0, which is trimmed to \0
            // and returned as DRV\0.
            tmp = tmp.Insert(0, driverName);   //Reads "RIO-SIM64-2-5358!\1!\1234\1"


            return tmp;
        }

        /// <summary>
        /// Identified by the GUIDs of the three message types that SendMessage_Thread accepts.
        /// </summary>
        public override IList<Guid> SupportedConnectionTypes
        {
            get
            {
                if (m_supportedConnections == null)
                {
                    var supportedConnections = new List<Guid>();
                    supportedConnections.Add(typeof(Comm.Message.CipMessage).GUID);
                    supportedConnections.Add(typeof(Comm.Message.PcccMessage).GUID);
                    supportedConnections.Add(typeof(Comm.Message.DpiMessage).GUID);
                    m_supportedConnections = new ReadOnlyCollection<Guid>(supportedConnections);
                }
                return m_supportedConnections;
            }
        }

        /// <summary>
        /// Only pending messages are checked; requests already handed to DTL complete normally. A
        /// queued request is cancelled when its OriginalMessage is contained in the given set.
        /// </summary>
        public override void Cancel(IEnumerable<OnlineMessage> messages)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Cancelling a list of messages");
            }
            //find the pending messages to remove
            lock (m_lockObjectForMessages)
            {
                // Each queue is drained and then refilled with the requests that were not
                // cancelled, in their original order, so the remaining requests keep their
                // priority and sequence.
                var pendingCriticalMessages = m_pendingCriticalMessageQueue.ToList();
                m_pendingCriticalMessageQueue.Clear();
                var pendingHighMessages = m_pendingHighMessageQueue.ToList();
                m_pendingHighMessageQueue.Clear();
                var pendingNormalMessages = m_pendingNormalMessageQueue.ToList();
                m_pendingNormalMessageQueue.Clear();

                foreach (var messageHandler in pendingCriticalMessages)
                {
                    if (messages.Contains(messageHandler.Message.OriginalMessage))
                    {
                        // A cancelled entry gets a cancelled result and its callback is queued
                        // through ThreadInvoker. The handler is then disposed, because no queue
                        // holds it any more.
                        messageHandler.Message.ResultInfo = ResultInfo.GetCanceledResult();
                        ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);
                        messageHandler.Dispose();
                    }
                    else
                    {
                        m_pendingCriticalMessageQueue.Enqueue(messageHandler);
                    }
                }

                foreach (var messageHandler in pendingHighMessages)
                {
                    if (messages.Contains(messageHandler.Message.OriginalMessage))
                    {
                        messageHandler.Message.ResultInfo = ResultInfo.GetCanceledResult();
                        ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);
                        messageHandler.Dispose();
                    }
                    else
                    {
                        m_pendingHighMessageQueue.Enqueue(messageHandler);
                    }
                }

                foreach (var messageHandler in pendingNormalMessages)
                {
                    if (messages.Contains(messageHandler.Message.OriginalMessage))
                    {
                        messageHandler.Message.ResultInfo = ResultInfo.GetCanceledResult();
                        ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);
                        messageHandler.Dispose();
                    }
                    else
                    {
                        m_pendingNormalMessageQueue.Enqueue(messageHandler);
                    }
                }
            }
        }


        /// <summary>
        /// Runs synchronously on the calling thread, unlike Close and Disconnect, which post the
        /// same two removals to the FenleRo thread.
        /// </summary>
        public override void CancelAllMessages()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Cancelling all messages");
            }

            lock (m_lockObjectForMessages)
            {
                // Pending handlers are cancelled and disposed. Active ones get a cancelled result
                // now but keep their dictionary entry, and their slot, until the native callback
                // arrives.
                RemoveAllPendingMessages();
                RemoveAllActiveMessages();
            }
        }

        /// <summary>
        /// A null message throws. When not connected, the callback receives an error result
        /// asynchronously. Otherwise the request reaches SendMessage_Thread on the FenleRo thread,
        /// and the callback later gets a response that carries the same UserToken.
        /// </summary>
        public override void SendMessage(OnlineMessage message, Object userToken, OnlineResponse callback)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Entering SendMessage() to send a " + message.GetType().Name);
            }
            // The response object travels through queueing, sending and the native callback,
            // carrying the original message and the user token back to the caller.
            OnlineResponseMessage responseMessage = new OnlineResponseMessage();
            responseMessage.OriginalMessage = message;
            responseMessage.UserToken = userToken;
            if (!this.IsConnected)
            {
                responseMessage.ResultInfo = new ResultInfo(new ResultInfoErrorText(Comm.Properties.Resources.CommunicationsErrorCaption, Props.Resources.NotConnected));
                ThreadInvoker.BeginInvoke(callback, responseMessage);
                return;
            }
            // Already on the FenleRo thread, for example from a completion callback. Running inline
            // avoids posting work to our own queue.
            if (Thread.CurrentThread == m_fenleroThread)
            {
                this.SendMessage_Thread(responseMessage, callback);
            }
            else
            {
                m_threadData.Context.Post(new Action<OnlineResponseMessage, OnlineResponse>(SendMessage_Thread), responseMessage, callback);
            }
        }



        /// <summary>
        /// Sends one probe with a 3000 timeout and blocks until its callback fires, whatever the
        /// outcome. When not connected, the immediate error callback from SendMessage releases the
        /// wait.
        /// </summary>
        public override void TestConnection()
        {
            ManualResetEvent mre = new ManualResetEvent(false);

            // The probe uses whichever protocol is primary. With any other primary type nothing is
            // sent and the method returns without waiting.
            if (this.PrimaryConnectionType == typeof(PcccMessage).GUID || this.PrimaryConnectionType == typeof(DpiMessage).GUID)
            {
                PcccMessage pm = new PcccMessage();
                pm.MakeIdentifyHostMessage();
                pm.Timeout = 3000;
                this.SendMessage(pm, mre, TestConnectionCallback);
            }
            else if (this.PrimaryConnectionType == typeof(CipMessage).GUID)
            {
                CipMessage cm = new CipMessage();
                cm.ServiceNumber = (byte)CipServices.GetAttributeSingle;
                cm.IOI = CipMessage.CreateIoi((uint)MainClasses.Identity, 1, (uint)IdentityAttributes.VendorId, true);		//this is to read the module's vendor ID
                cm.Timeout = 3000;
                this.SendMessage(cm, mre, TestConnectionCallback);
            }
            else
            {
                return;
            }
            // This wait has no timeout. It ends only when the probe's callback reaches
            // TestConnectionCallback.
            mre.WaitOne();
        }

        /// <summary>
        /// The ManualResetEvent travels as the message's UserToken.
        /// </summary>
        private void TestConnectionCallback(OnlineResponseMessage message)
        {
            ManualResetEvent mre = (ManualResetEvent)message.UserToken;
            mre.Set();
        }

        /// <summary>
        /// Runs on a thread-pool thread. It returns when the connection has been collected or when
        /// any request is queued or active, so probes go out only while the link is idle.
        /// </summary>
        private static void StatusTimer_Tick(Object o)
        {
            FenleRoCommConnection fenleRoComm = ((WeakReference)o).Target as FenleRoCommConnection;

            if (ReferenceEquals(fenleRoComm, null)) return;

            lock (fenleRoComm.m_lockObjectForMessages)
            {
                if (fenleRoComm.m_pendingCriticalMessageQueue.Count > 0 || fenleRoComm.m_pendingHighMessageQueue.Count > 0 || fenleRoComm.m_pendingNormalMessageQueue.Count > 0 || fenleRoComm.m_activeMessageDictionary.Count > 0)
                {
                    return;
                }
            }


            // The probe's reply passes through FenleRoCallback like any other, so it calls
            // OnMessageReceived or OnCommStatusChange even though CommStatusResponse discards the
            // result.
            if (fenleRoComm.PrimaryConnectionType == typeof(PcccMessage).GUID || fenleRoComm.PrimaryConnectionType == typeof(DpiMessage).GUID)
            {
                PcccMessage pm = new PcccMessage();
                pm.MakeIdentifyHostMessage();
                fenleRoComm.SendMessage(pm, 0, fenleRoComm.CommStatusResponse);
            }
            else if (fenleRoComm.PrimaryConnectionType == typeof(CipMessage).GUID)
            {
                CipMessage cm = new CipMessage();
                cm.ServiceNumber = (byte)CipServices.GetAttributeSingle;
                cm.IOI = CipMessage.CreateIoi((uint)MainClasses.Identity, 1, (uint)IdentityAttributes.VendorId, true);		//this is to read the module's vendor ID
                fenleRoComm.SendMessage(cm, 0, fenleRoComm.CommStatusResponse);
            }
        }

        private void CommStatusResponse(BRIROTO.BasicObjects.OnlineResponseMessage message)
        {
            //we just leave this function empty since we don't really need the result.  This is to keep our communication
            //link alive with periodic messaging.
        }

        #endregion Methods

        #region Connected Messaging


        /// <summary>
        /// Resource that has the connection pointer for any connected messaging.  We don't
        /// need to read the DTSA that also gets returned since it is always the same
        /// as the DTSA that we used to setup the connection.
        /// </summary>
        internal IntPtr ConnectedDtsa
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.ConnectedDtsa;
            }
            [DebuggerStepThrough]
            set
            {
                this.m_threadData.ConnectedDtsa = value;
            }
        }

        ///<summary>
        ///This is the structure used by the Cip_conn_close.
        ///A general connection pointer to the attributes applied to our connection, needed to destroy the connection.
        ///</summary>
        internal IntPtr Cip_connPtr
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.CipConnectionPointer;
            }
            [DebuggerStepThrough]
            set
            {
                this.m_threadData.CipConnectionPointer = value;
            }
        }

        /// <summary>
        /// Connect creates its ResetEvent, and the DTL_CONN_ESTABLISHED status callback sets it to
        /// release the wait in Connect.
        /// </summary>
        private ValuePairClass ConnectedVP
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.ConnectedVP;
            }
            [DebuggerStepThrough]
            set
            {
                this.m_threadData.ConnectedVP = value;
            }
        }

        /// <summary>
        /// Its ResetEvent is created after a successful Connect and set by every closing status
        /// callback. Disconnect and the thread's exit path wait on it for up to 5 s.
        /// </summary>
        private ValuePairClass DisconnectedVP
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.DisconnectedVP;
            }
            [DebuggerStepThrough]
            set
            {
                this.m_threadData.DisconnectedVP = value;
            }
        }


        /// <summary>
        /// Property to access the connection timeout value (used when creating a
        /// connected messaging connection).
        /// </summary>
        public UInt32 CipConnectionTimeoutDefaultValue
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.CipConnectionTimeoutDefaultValue;
            }
        }

        /// <summary>
        /// Property to access the RPI default value (used when creating a
        /// connected messaging connection).
        /// </summary>
        public UInt32 CipConnectionRpiDefaultValue
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.CipConnectionRpiDefaultValue;
            }
        }

        /// <summary>
        /// Property to access the Max packet size value (used when creating a
        /// connected messaging connection).
        /// </summary>
        public UInt32 CipConnectionMaxPacketSize
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.CipConnectionMaxPacketSize;
            }
        }

        /// <summary>
        /// Identifier of the currently open connected messaging connection.
        /// </summary>
        public UInt32 ConnectionId
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_threadData.ConnectionId;
            }
        }

        /// <summary>
        /// Method to open a connection to a CIP device so Connected Messaging may be utilized
        /// for future communications.  Connected Messaging can be faster than Unconnected Messaging
        /// due to fewer packets being required for each CIP message sent and received.
        /// Requires that the CommConnection path is valid for openeing an Unconnected Messaging DTSA.
        /// </summary>
        /// <param name="connectionParameters">Parameters of the connection to open</param>
        /// <returns>ResultInfo of the operation, Success or failure with failure information</returns>
        /// <remarks>Path must be formatted properly.  Path string formats can be found on the web in the "ControlLogix Communications using EtherNet/IP"
        /// as well as other PDF's or the wireshark dissector text documentation.
        /// Example Path -
        ///                 "AB_ETH-2\\0.0.0.1\\AB_ETHIP-1\\192.168.61.101"  This path only includes the PI (Private IP) address.  
        ///                 "AB_ETH-2\\0.0.0.1\\AB_ETHIP-1\\192.168.61.101\\5.16" This path includes both PI and MSG (usually the Logix slot) address
        ///Common slots -  ControlLogix chassis located within a ControlLogix Chassis Slot 1     "MSG (backplane)\\1"
        ///                ControlLogix chassis located within an expansion chassis Slot 2         "MSG (backplane)\\2"
        ///</remarks>
        public ResultInfo Connect(ConnectedMessagingParameters connectionParameters)
        {
            // Holds m_lockObjectForMessages while opening the connection and while waiting for the
            // ESTABLISHED callback, so sends, completions and the keep-alive check stall until
            // Connect returns. The status callback does not take the lock, which lets the wait
            // end.
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Entering Connect(ConnectedMessagingParameters) method");
            }
            ResultInfo requestor;
            NativeMethods.DTSA_AB_CIP_CONN cipConnDTSA = new NativeMethods.DTSA_AB_CIP_CONN();
            NativeMethods.DTL_CIP_TRANSPORT_CONNECTION cipConn = new NativeMethods.DTL_CIP_TRANSPORT_CONNECTION();

            lock (m_lockObjectForMessages)
            {
                this.m_connectionParameters = connectionParameters;
                m_connectionStatusMessageHandler = connectionParameters.ConnectionStatusDelegate;
                // All transport settings are constants except packet size and RPI. Those two come
                // from the parameters and are applied to both directions alike.
                cipConn.ctype = 0x100;   // dtl_CIP_TRANSPORT_CONNECTION.
                cipConn.mode = 1;
                cipConn.trigger = 2;
                cipConn.transport = 3;
                cipConn.tmo_mult = 1;
                cipConn.OT.conn_type = 2;
                cipConn.OT.priority = 0;
                cipConn.OT.pkt_type = 1;
                cipConn.OT.pkt_size = (ushort)connectionParameters.PacketSize;
                cipConn.OT.rpi = connectionParameters.RPI * 1000;  //This makes the clock in microseconds
                cipConn.OT.api = 0;
                cipConn.TO.conn_type = 2;
                cipConn.TO.priority = 0;
                cipConn.TO.pkt_type = 1;
                cipConn.TO.pkt_size = (ushort)connectionParameters.PacketSize;
                cipConn.TO.rpi = connectionParameters.RPI * 1000;   //This makes the clock in microseconds
                cipConn.TO.api = 0;

                // Unmanaged copy of the transport description handed to DTL. Disconnect or
                // ConnectionClosed frees it.
                this.Cip_connPtr = Marshal.AllocHGlobal(Marshal.SizeOf(cipConn));
                Marshal.StructureToPtr(cipConn, this.Cip_connPtr, false);

                // Created before the open call, so an ESTABLISHED callback that arrives at once
                // has an event to set.
                this.ConnectedVP.ResetEvent = new ManualResetEvent(false);

                List<Byte> ioiPath = new List<byte>();
                // The IOI is prefixed with its length in 16-bit words: a 6-byte IOI gives 3. An
                // odd byte count rounds down, so 5 bytes give 2.
                ioiPath.Add((byte)(connectionParameters.IOI.Count<Byte>() / 2)); //IOI word size is this byte size divided by 2
                ioiPath.AddRange(connectionParameters.IOI);
                // Returns once the request is accepted. Establishment is reported later through
                // the status callback pointer, and dwConnection receives the connection
                // identifier.
                uint result = NativeMethods.DTL_CIP_CONNECTION_OPEN(DtsaCip, ioiPath.ToArray(), ref cipConnDTSA.dwConnection, connectionParameters.UserToken, Cip_connPtr, IntPtr.Zero, m_callbackClass.StatusCallbackDelegatePointer, connectionParameters.ConnectionTimeout);

                if (result == (int)FenleRoError.DTL_SUCCESS)
                {
                    // Waits up to ConnectionTimeout milliseconds. A timeout yields an error result
                    // and no ConnectedDtsa.
                    if (!this.ConnectedVP.ResetEvent.WaitOne((int)connectionParameters.ConnectionTimeout, true))
                    {
                        requestor = new ResultInfo(new ResultInfoErrorText(Comm.Properties.Resources.CommunicationsErrorCaption, Props.Resources.ConnectTimeout));
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("CIP Connection Failed - " + Props.Resources.ConnectTimeout);
                        }
                    }
                    else
                    {
                        // Allocated only after the ESTABLISHED callback. PCCC, DPI and CIP sends
                        // use it while IsCipConnected is true.
                        this.ConnectedDtsa = Marshal.AllocHGlobal(Marshal.SizeOf(cipConnDTSA));

                        cipConnDTSA.atype = 111;
                        // Copies the 32-bit value at offset 4 of DtsaCip. The BitConverter round
                        // trip only reinterprets its bits as unsigned.
                        cipConnDTSA.driver_id = BitConverter.ToUInt32(BitConverter.GetBytes(Marshal.ReadInt32(DtsaCip, 0x04)), 0);

                        m_threadData.ConnectionId = cipConnDTSA.dwConnection;
                        Marshal.StructureToPtr(cipConnDTSA, this.ConnectedDtsa, false);

                        // Armed for the close notification that Disconnect and the FenleRo thread
                        // wait on.
                        DisconnectedVP.ResetEvent = new ManualResetEvent(false);
                        requestor = ResultInfo.GetSuccessResult();
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("CIP Connection Success");
                        }
                    }
                }
                else
                {
                    StringBuilder error = new StringBuilder(1024);
                    NativeMethods.DTL_ERROR_S(result, error, error.Capacity);
                    requestor = new ResultInfo(new ResultInfoErrorText(Comm.Properties.Resources.CommunicationsErrorCaption, error.ToString()));
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug(requestor);
                    }
                }
            }
            {
                // The flag follows the open result. A timeout or failure leaves it false.
                this.IsCipConnected = requestor.IsSuccess;
                return requestor;
            }
        }

        /// <summary>
        /// This function is the function that the FenleRo status returns to for connected messaging status.
        /// </summary>
        /// <param name="conn_id">ConnectionId</param>
        /// <param name="conn_param">Connection Parameter</param>
        /// <param name="status">The status that has been returned. This can be one of the DTL_DEFINES_CONNECTION_STATE
        ///                     values or an Ethernet/IP response.</param>
        /// <param name="info">Needed for a few responses, typeically Error.
        ///                     Example return of an 4 bytes representing a number for a timeout.</param>
        /// <param name="info_size">Size of memory pointer.  For the scenario tested we do not know the 
        ///                         size of the memmory pointer.</param>
        private UInt32 ConnectedStatusProcessing(UInt32 conn_id, UInt32 conn_param, UInt32 status, IntPtr info, UInt32 info_size)
        {
            // Starts as Open with a MinValue timestamp. States other than the five handled below
            // keep those values and are still passed to the status delegate.
            var connectionStatusReceived = new ConnectionStatusMessage(new ConnectionStatusResult(ConnectionStatus.Open, String.Empty), DateTime.MinValue)
                                            {UserToken = m_connectionParameters.UserToken};
            // status is cast directly to the state enum. A value with no matching member falls to
            // the default branch.
            NativeMethods.DTL_DEFINES_CONNECTION_STATE connectionStatus = (NativeMethods.DTL_DEFINES_CONNECTION_STATE)status;
            switch (connectionStatus)
            {
                case NativeMethods.DTL_DEFINES_CONNECTION_STATE.DTL_CONN_ESTABLISHED:
                    // When no connected DTSA exists yet, this is still zero, because Connect
                    // allocates it only after this callback releases its wait. In that case the
                    // flag is set from Connect's own result.
                    if (this.ConnectedDtsa != IntPtr.Zero)
                    {
                        this.IsCipConnected = true;
                    }
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Connection Established");
                    }
                    // Releases the wait in Connect.
                    ConnectedVP.ResetEvent.Set();
                    m_threadData.ConnectionId = conn_id;
                    connectionStatusReceived.ResultInfo = new ConnectionStatusResult(ConnectionStatus.Open, String.Empty);
                    connectionStatusReceived.ReceiveTimeStamp = DateTime.UtcNow;
                    break;
                case NativeMethods.DTL_DEFINES_CONNECTION_STATE.DTL_CONN_ERROR:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Connection Closed with Error");
                    }
                    this.IsCipConnected = false;
                    // For this state, info points to a 32-bit DTL error code, which DTL_ERROR_S
                    // turns into text.
                    UInt32 error = (UInt32)Marshal.ReadInt32(info);
                    StringBuilder errorByte = new StringBuilder(256);
                    NativeMethods.DTL_ERROR_S(error, errorByte, errorByte.Capacity);
                    connectionStatusReceived.ResultInfo = new ConnectionStatusResult(ConnectionStatus.Error, errorByte.ToString());
                    // Null until a Connect succeeds. Setting it releases any wait in Disconnect or
                    // in the thread's exit path.
                    if (this.DisconnectedVP.ResetEvent != null)
                    {
                        DisconnectedVP.ResetEvent.Set();
                    }
                    break;
                case NativeMethods.DTL_DEFINES_CONNECTION_STATE.DTL_CONN_FAILED:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Connection Failed");
                    }
                    this.IsCipConnected = false;
                    connectionStatusReceived.ResultInfo = new ConnectionStatusResult(ConnectionStatus.FailedToOpen, String.Empty);
                    if (this.DisconnectedVP.ResetEvent != null)
                    {
                        DisconnectedVP.ResetEvent.Set();
                    }
                    break;
                case NativeMethods.DTL_DEFINES_CONNECTION_STATE.DTL_CONN_TIMEOUT:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Connection Closed by Timeout");
                    }
                    // Called before the flag is cleared, because ConnectionClosed frees the
                    // connected DTSA and the transport buffer only while IsCipConnected is true.
                    // After that, Disconnect finds ConnectedDtsa zero and skips its close.
                    ConnectionClosed();
                    this.IsCipConnected = false;
                    connectionStatusReceived.ResultInfo = new ConnectionStatusResult(ConnectionStatus.TimedOut, String.Empty);
                    if (this.DisconnectedVP.ResetEvent != null)
                    {
                        DisconnectedVP.ResetEvent.Set();
                    }
                    break;
                case NativeMethods.DTL_DEFINES_CONNECTION_STATE.DTL_CONN_CLOSED:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Connection Closed Manually");
                    }
                    this.IsCipConnected = false;
                    connectionStatusReceived.ResultInfo = new ConnectionStatusResult(ConnectionStatus.ClosedByApplication, String.Empty);
                    if (this.DisconnectedVP.ResetEvent != null)
                    {
                        DisconnectedVP.ResetEvent.Set();
                    }
                    break;
                default:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Unknown Connection Event");
                    }
                    break;
            }
            // Delivered asynchronously through ThreadInvoker for every state, including unknown
            // ones.
            if (m_connectionStatusMessageHandler != null)
            {
                ThreadInvoker.BeginInvoke(this.m_connectionStatusMessageHandler, connectionStatusReceived);
            }
            // DTL always receives success from this callback.
            return (UInt32)FenleRoError.DTL_SUCCESS;
        }

        /// <summary>
        /// Method called only if the function passed EXITED or was closed.
        /// </summary>
        private void ConnectionClosed()
        {
            // Acts only while IsCipConnected is true, so a second call does nothing. It frees both
            // unmanaged blocks that Connect allocated and zeroes their pointers, so Disconnect and
            // the thread's exit path skip them.
            if (this.IsCipConnected)
            {
                this.IsCipConnected = false;
                m_threadData.ConnectionId = 0;

                if (this.ConnectedDtsa != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.ConnectedDtsa);
                    Marshal.FreeHGlobal(this.Cip_connPtr);
                    this.ConnectedDtsa = IntPtr.Zero;
                    this.Cip_connPtr = IntPtr.Zero;
                }
            }
        }
        #endregion Connected Messaging

        #region Private Methods

        /// <summary>
        /// Signature of the completion callback passed to the DTL send calls. userData is the
        /// context from AddActiveMessage and ioStatus is the outcome code.
        /// </summary>
        delegate void CallbackDelegate(uint userData, uint ioStatus);
        /// <summary>
        /// Signature of the connected-messaging status callback passed to DTL_CIP_CONNECTION_OPEN.
        /// </summary>
        delegate uint StatusDelegate(uint conn_id, uint conn_param, uint status, IntPtr info, uint info_size);


        /// <summary>
        /// This class is used just to create a static class pointer for the status call back and callback SEND function class
        /// </summary>
        private class FenleRoCallbackClass
        {
            /// <summary>
            /// The delegate instances stay referenced by this object and by the GCHandles, so the
            /// function pointers given to native code stay valid until Dispose frees the handles.
            /// </summary>
            CallbackDelegate callbackDelegate;
            StatusDelegate connectedStatusCallbackDelegate;
            public IntPtr CallbackPointer { get; private set; }
            public IntPtr StatusCallbackDelegatePointer { get; private set; }

            /// <summary>
            /// A weak reference, so the handles held for native callbacks do not keep the
            /// connection alive. Once Target is null, callbacks are ignored.
            /// </summary>
            ElnoVan.WeakReference<FenleRoCommConnection> m_owner;
            /// <summary>
            /// Creates the bridge and pins its delegates. The caller stores both handles and frees
            /// them in Dispose.
            /// </summary>
            public static FenleRoCallbackClass Create(FenleRoCommConnection owner, out GCHandle gcHandle, out GCHandle statusCallbackgchandle)
            {
                FenleRoCallbackClass rc = new FenleRoCallbackClass();
                rc.m_owner = new ElnoVan.WeakReference<FenleRoCommConnection>(owner);
                rc.callbackDelegate = rc.FenleRoCallback;
                gcHandle = GCHandle.Alloc(rc.callbackDelegate);
                rc.CallbackPointer = Marshal.GetFunctionPointerForDelegate(rc.callbackDelegate);

                rc.connectedStatusCallbackDelegate = rc.ConnectedStatusProcessing;
                statusCallbackgchandle = GCHandle.Alloc(rc.connectedStatusCallbackDelegate);
                rc.StatusCallbackDelegatePointer = Marshal.GetFunctionPointerForDelegate(rc.connectedStatusCallbackDelegate);

                return rc;
            }
            /// <summary>
            /// Forwards a send completion to the owner, or drops it when the owner has been
            /// collected.
            /// </summary>
            void FenleRoCallback(uint userData, uint ioStatus)
            {
                FenleRoCommConnection owner = m_owner.Target;
                if (owner.IsNull()) return;
                owner.FenleRoCallback(userData, ioStatus);
            }

            /// <summary>
            /// Forwards a status change. It returns 0 without notifying anyone when the owner has
            /// been collected.
            /// </summary>
            uint ConnectedStatusProcessing(uint conn_id, uint conn_param, uint status, IntPtr info, uint info_size)
            {
                FenleRoCommConnection owner = m_owner.Target;
                if (owner.IsNull()) return 0;
                return owner.ConnectedStatusProcessing(conn_id, conn_param, status, info, info_size);
            }
        }

        /// <summary>
        /// This class is being used to hold object values 
        /// </summary>
        private class ValuePairClass
        {
            /// <summary>
            /// ManualResetEvent to stop processing until completion
            /// </summary>
            public ManualResetEvent ResetEvent { get; set; }

            /// <summary>
            /// ResultInfo for finish or failed connection state for Open and Close events
            /// </summary>
            public ResponseMessage<CommConnection> Response { get; set; }

        }

        /// <summary>
        /// State shared between the connection and the static FenleRo thread procedure. The thread
        /// can clean up through it without touching the connection object.
        /// </summary>
        private class ThreadData : IDisposable
        {

            /// <summary>
            /// ResetEvent starts unsignalled; FenleRoThread sets it once Context is ready.
            /// </summary>
            public ThreadData()
            {
                ResetEvent = new AutoResetEvent(false);
            }

            #region IDisposable Members
            private bool m_disposed;
            /// <summary>
            /// Closes ResetEvent the first time; later calls do nothing.
            /// </summary>
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
            protected virtual void Dispose(bool disposing)
            {
                if (!this.m_disposed)
                {
                    if (disposing)
                    {
                        ResetEvent.Close();
                    }
                    m_disposed = true;
                }
            }
            #endregion

            /// <summary>
            /// Created and disposed by FenleRoThread. Work posted to it runs on the FenleRo thread,
            /// and ExitThread ends its Application.Run loop.
            /// </summary>
            public PostableContext Context { get; set; }
            public AutoResetEvent ResetEvent { get; set; }


            public Boolean IsCipConnected
            {
                get
                {
                    return m_isCipConnected;
                }
                set
                {
                    m_isCipConnected = value;
                }
            }
            public Boolean DtsaCreatedByFenleRo { get; set; }
            public IntPtr DtsaPccc { get; set; }
            public IntPtr DtsaCip { get; set; }
            public Boolean IsConnected
            {
                get
                {
                    return m_isConnected;
                }
                set
                {
                    m_isConnected = value;
                }
            }
            public UInt32 CipConnectionTimeoutDefaultValue { get; set; }
            public UInt32 CipConnectionRpiDefaultValue { get; set; }
            public UInt32 CipConnectionMaxPacketSize { get; set; }

            /// <summary>
            /// Volatile because the flags are written from callback threads and read on the FenleRo
            /// thread and by callers.
            /// </summary>
            private volatile bool m_isCipConnected;
            private volatile bool m_isConnected;
            /// <summary>
            /// For referencing the Connection Ptr within the Callback function
            /// </summary>
            public IntPtr ConnectedDtsa { get; set; }
            /// <summary>
            /// Structure for the CIP Connection Open
            /// </summary>
            public IntPtr CipConnectionPointer { get; set; }

            public ValuePairClass ConnectedVP { get; set; }
            public ValuePairClass DisconnectedVP { get; set; }

            /// <summary>
            /// Cultures captured in the constructor. They are applied to the FenleRo thread and to
            /// each native completion callback.
            /// </summary>
            public CultureInfo CurrentCulture { get; set; }
            public CultureInfo CurrentUICulture { get; set; }

            /// <summary>
            /// Identifier passed to DTL_CIP_CONNECTION_CLOSE by Disconnect and by the thread's exit
            /// path.
            /// </summary>
            public UInt32 ConnectionId { get; set; }
        }
        #endregion Private Methods

        #region Internal Methods



        /// <summary>
        /// Completion for every native send, reached through the callback pointer on whatever
        /// thread DTL uses. It removes the active entry, decodes the result and hands the response
        /// to the caller's delegate. It then raises a status event and tries to send the next
        /// queued request.
        /// </summary>
        private void FenleRoCallback(uint userData, uint iostatus)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Entering FenleRoCallback()");
            }
            // The cultures captured at construction are applied to this thread before any text is
            // formatted.
            Thread.CurrentThread.CurrentCulture = m_threadData.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = m_threadData.CurrentUICulture;
            MessageHandler messageHandler;
            bool isErrorResult;

            //Remove the message handle since it is done being processed, this should be the only location that the message is being removed.
            lock (m_lockObjectForMessages)
            {
                // A null result means the context is no longer active, for example one already
                // removed by ErrorSendingMessage, so there is nothing to deliver.
                messageHandler = RemoveActiveMessage(userData);
                if (messageHandler == null)
                {
                    return;
                }
                // Handler is null only for messages cancelled by RemoveAllActiveMessages, whose
                // callers have already received a cancelled result.
                if (messageHandler.Handler == null)
                {
                    messageHandler.Dispose();
                    return;
                }
            }

            // This test of iostatus is to see if we have a successful a communication result.
            if (iostatus != (uint)FenleRoError.DTL_SUCCESS)
            {
                // Any nonzero ioStatus is decoded as an error, even for CIP sent through PCCC.
                // Only successful replies reach the two branches below.
                isErrorResult = ProcessIOStatusError(userData, iostatus, messageHandler);
            }
            else if (messageHandler.CipSentViaPccc && messageHandler.Message.OriginalMessage.GetType() == typeof(CipMessage))
            {
                // SendCipMessage sets this flag before a PCCC-wrapped send. The envelope is
                // stripped here so the result matches a direct CIP reply.
                isErrorResult = ProcessCipByPcccResponse(userData, messageHandler);
            }
            else
            {
                isErrorResult = ProcessResponse(userData, messageHandler);
            }

            // True only when ProcessIOStatusError flags one of its retry cases. Every other
            // outcome, including most errors, calls OnMessageReceived.
            if (isErrorResult)
            {
                OnCommStatusChange(StatusConnection.Error, messageHandler.Message.ReceiveTimeStamp);
            }
            else
            {
                OnMessageReceived(messageHandler.Message.ReceiveTimeStamp); //don't need to delayed receive notification
            }
            if (messageHandler.Message.ResultInfo.IsSuccess && logger.IsDebugEnabled)
            {
                logger.Debug("\tContext = 0x" + userData.ToString("X8", CultureInfo.InvariantCulture) + " - " + ConnectionPath);
                String responseData = "Success Response =";
                foreach (byte b in messageHandler.Message.ResponseData)
                {
                    responseData += " 0x" + b.ToString("X2", CultureInfo.InvariantCulture);
                }
                logger.Debug(responseData);
            }
            ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);

            messageHandler.Dispose();
            // A slot has been freed, so the next pending request is sent. From a foreign thread
            // this is posted so native sends stay on the FenleRo thread.
            if (m_fenleroThread == Thread.CurrentThread)
            {
                SendNextMessage();
            }
            else
            {
                m_threadData.Context.Post(new Action(SendNextMessage));
            }
        }

        /// <summary>
        /// This is used instead of DTL_CIP_READ_RESPONSE_t to remove the need to have that class.
        /// </summary>
        private bool ProcessResponse(uint userData, MessageHandler messageHandler)
        {
            // Reads the reply length that DTL wrote at ResponseSizeIntPtr and copies that many
            // bytes. The result starts as success, and only DPI replies can change it. Always
            // returns false.
            int responseSize = Marshal.ReadInt32(messageHandler.ResponseSizeIntPtr);
            messageHandler.Message.ResponseData = new byte[responseSize];
            Marshal.Copy(messageHandler.ResponseDataIntPtr, messageHandler.Message.ResponseData, 0, responseSize);
            messageHandler.Message.ResultInfo = ResultInfo.GetSuccessResult();


            // DPI responses
            if (messageHandler.Message.OriginalMessage.GetType() == typeof(DpiMessage))
            {
                // A nonzero second byte marks a DPI error. The fourth byte then holds the first
                // extended status byte.
                if (messageHandler.Message.ResponseData[1] != 0)
                {
                    var extendedStatusSize = messageHandler.Message.ResponseData.Length - 4;
                    // A reply shorter than 4 bytes has no byte at index 3, so the fixed code 0xE1
                    // is used instead; for example, a 3-byte reply gives a size of −1 here.
                    if (extendedStatusSize < 0)
                    {
                        //This is to compensate for when DPI response returns less bytes instead of the whole format DPI message
                        messageHandler.Message.ResultInfo = new DpiResultInfo(0xE1, messageHandler.Message.OriginalMessage as DpiMessage);
                    }
                    else
                    {
                        messageHandler.Message.ResultInfo = new DpiResultInfo(messageHandler.Message.ResponseData[3],  //This is the first extended status byte
                                                                              messageHandler.Message.OriginalMessage as DpiMessage);
                    }
                    if (logger.IsErrorEnabled)
                    {
                        logger.Error("\tContext = 0x" + userData.ToString("X8", CultureInfo.InvariantCulture));
                        logger.Error(this.ConnectionPath);
                        logger.Error(messageHandler.Message.ResultInfo);
                        logger.Error(messageHandler.Message.OriginalMessage);
                    }
                }
            }
            // PCCC responses - PCCC does not return any error information in the ResponseData for success cases.
            else if (messageHandler.Message.OriginalMessage.GetType() == typeof(PcccMessage))
            {
            }
            // CIP Unconnected Messaging responses
            else if (messageHandler.Message.OriginalMessage.GetType() == typeof(CipMessage))
            {
            }
            // Unknown response
            else if (logger.IsErrorEnabled)
            {
                logger.Error("\tContext = 0x" + userData.ToString("X8", CultureInfo.InvariantCulture));
                logger.Error(this.ConnectionPath);
                logger.Error("Unknown Message Type = " + messageHandler.Message.OriginalMessage.GetType().Name);
                logger.Error(messageHandler.Message.OriginalMessage);
            }
            return false;
        }

        /// <summary>
        /// Unwraps a CIP reply carried in a PCCC envelope. Byte 4 is the CIP general status, byte 5
        /// is the count of extended status bytes, and data or extended status starts at byte 6.
        /// Always returns false.
        /// </summary>
        private bool ProcessCipByPcccResponse(uint userData, MessageHandler messageHandler)
        {
            int responseSize = Marshal.ReadInt32(messageHandler.ResponseSizeIntPtr);
            byte[] tempData = new byte[responseSize];
            Marshal.Copy(messageHandler.ResponseDataIntPtr, tempData, 0, responseSize);

            // Nonzero status: the extended status bytes become ResponseData and also go into the
            // CipResultInfo. For example, byte 4 = s and byte 5 = 2 give ResponseData = bytes 6
            // and 7, with status s.
            if (tempData[4] != 0)
            {
                if (tempData[5] != 0)
                {
                    List<Byte> responseBytes = new List<Byte>(tempData[5]);
                    for (int i = 0; i < tempData[5]; i++)
                    {
                        responseBytes.Add(tempData[6 + i]);
                    }
                    messageHandler.Message.ResponseData = responseBytes.ToArray();
                    messageHandler.Message.ResultInfo = new CipResultInfo(tempData[4], messageHandler.Message.ResponseData, messageHandler.Message.OriginalMessage as CipMessage);
                }
                else
                {
                    messageHandler.Message.ResultInfo = new CipResultInfo(tempData[4], null, messageHandler.Message.OriginalMessage as CipMessage);
                }
                if (logger.IsErrorEnabled)
                {
                    logger.Error("\tContext = 0x" + userData.ToString("X8", CultureInfo.InvariantCulture));
                    logger.Error(this.ConnectionPath);
                    logger.Error(messageHandler.Message.ResultInfo);
                    logger.Error(messageHandler.Message.OriginalMessage);
                }
            }
            else
            {
                // Success: everything after the 6-byte header is the reply, so a 10-byte reply
                // yields 4 bytes of data.
                messageHandler.Message.ResponseData = new byte[responseSize - 6];
                Array.Copy(tempData, 6, messageHandler.Message.ResponseData, 0, responseSize - 6);
                messageHandler.Message.ResultInfo = ResultInfo.GetSuccessResult();
            }
            // at this point, the response is formatted like the other CIP Unconnected responses
            // PCCC does not return any extended status for CIP Unconnected responses.
            return false;
        }

        /// <summary>
        /// Processes the IOStatus that is returned.
        /// </summary>
        /// <param name="userData">Context passed to the callback or function.</param>
        /// <param name="iostatus">Response value from the callback.</param>
        /// <param name="messageHandler">Message Handle for the particular context.</param>
        /// <returns>True if the IOStatus is an error value.</returns>
        private bool ProcessIOStatusError(uint userData, uint iostatus, MessageHandler messageHandler)
        {
            bool cipNeedRetry = false;
            byte[] extendedStatus = null;

            // Only CIP sends pass extended status buffers, so only CIP errors read them, together
            // with any partial reply.
            if (messageHandler.Message.OriginalMessage.GetType() == typeof(CipMessage))
            {
                if (messageHandler.ExtendedStatusSizeIntPtr != IntPtr.Zero)
                {
                    int extendedStatusSize = Marshal.ReadInt32(messageHandler.ExtendedStatusSizeIntPtr);
                    extendedStatus = new byte[extendedStatusSize];
                    Marshal.Copy(messageHandler.ExtendedStatusDataIntPtr, extendedStatus, 0, extendedStatusSize);
                }
                if (messageHandler.ResponseSizeIntPtr != IntPtr.Zero)
                {
                    int responseSize = Marshal.ReadInt32(messageHandler.ResponseSizeIntPtr);
                    messageHandler.Message.ResponseData = new byte[responseSize];
                    Marshal.Copy(messageHandler.ResponseDataIntPtr, messageHandler.Message.ResponseData, 0, responseSize);
                }
            }

            // 0x101 to 0x2FF are decoded as PCCC status and 0x401 to 0x7FF as CIP status. Anything
            // else becomes DTL_ERROR_S text in a FenleRoResultInfo.
            if (iostatus > 0x100 && iostatus < 0x300)
            {
                messageHandler.Message.ResultInfo = DecodeFenleRoPcccError(iostatus, messageHandler.Message.OriginalMessage);
                PcccResultInfo retry;
                retry = messageHandler.Message.ResultInfo as PcccResultInfo;                
                // retry stays null for codes that DecodeFenleRoPcccError does not list, because
                // its default branch returns a plain ResultInfo.
                if (!ReferenceEquals(retry, null))
                {
                    // Example: iostatus 0x120 decodes to Status 0x20 and flags a retry when a
                    // primary type other than CIP is set. 0x105 decodes to Status 0x05 and flags
                    // it regardless. 0x2xx codes decode to 0xF0 and never match.
                    if (this.PrimaryConnectionType != Guid.Empty && this.PrimaryConnectionType != typeof(CipMessage).GUID && retry.Status == 0x20)
                    {
                        cipNeedRetry = true;         //Special case for switching from CIP to PCCC (ASA)
                    }
                    if (retry.Status == 0x5)
                    {
                        cipNeedRetry = true;         //This is the special case for sending a CIP Unconnected message via PCCC.  
                                                     //The CM is PCCC but the CMD being processed is a CIP message.  This only
                                                     //happens when DPI and PCCC cannot be contacted first, CIP is the path used.
                                                     //This error of "The controller is busy or the request does not exist." 
                                                     //says that it cannot perform Unconnected Messaging then proceed with Connected Messaging.
                    }
                }
            }
            else if (iostatus > 0x400 && iostatus < 0x800)
            {
                messageHandler.Message.ResultInfo = DecodeFenleRoCipError(iostatus, extendedStatus, messageHandler.Message.OriginalMessage);
            }
            else
            {
                StringBuilder error = new StringBuilder(1024);
                NativeMethods.DTL_ERROR_S(iostatus, error, error.Capacity);
                messageHandler.Message.ResultInfo = new FenleRoResultInfo(iostatus, new ResultInfoErrorText(Props.Resources.FenleRoErrorCaption, error.ToString()));
            }
            if (logger.IsErrorEnabled)
            {
                logger.Error("\tContext = 0x" + userData.ToString("X8", CultureInfo.InvariantCulture));
                logger.Error(this.ConnectionPath);
                logger.Error(messageHandler.Message.ResultInfo);
                logger.Error(messageHandler.Message.OriginalMessage);
            }
            // True only for the two cases above. Every other error returns false, and
            // FenleRoCallback then raises a receive instead of an Error status.
            return cipNeedRetry;
        }

        /// <summary>
        /// Body of the FenleRo thread. It creates the PostableContext, signals the constructor, and
        /// runs Application.Run, so posted work executes here until ExitThread is called. On exit
        /// it closes any CIP connection, releases DTSAs still set, uninitialises DTL and disposes
        /// the context, touching only ThreadData.
        /// </summary>
        private static void FenleRoThread(Object o)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("FenleRoThread started");
            }
            ThreadData threadData = (ThreadData)o;
            Thread.CurrentThread.CurrentCulture = threadData.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = threadData.CurrentUICulture;
            int result;
            StringBuilder error;
            using (threadData.Context = new PostableContext())
            {
                // Signalled only after the using statement has assigned Context, so the
                // constructor's wait guarantees a usable context.
                threadData.ResetEvent.Set();
                Application.Run(threadData.Context);
                // The flags are cleared first, so a send still queued on another path sees the
                // connection as down during teardown.
                threadData.IsCipConnected = false;
                threadData.IsConnected = false;

                if (threadData.ConnectedDtsa != IntPtr.Zero)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("FenleRoThread closing CIP connection");
                    }
                    // Closes with the ConnectionId stored in ThreadData, without touching the
                    // connection object.
                    NativeMethods.DTL_CIP_CONNECTION_CLOSE(threadData.ConnectionId, 5000);

                    // Waits up to 5 s for the closing status callback. On timeout, ConnectedDtsa
                    // and ConnectionId keep their values.
                    if (threadData.DisconnectedVP.ResetEvent.WaitOne(5000))
                    {
                        threadData.ConnectedDtsa = IntPtr.Zero;
                        threadData.ConnectionId = 0;
                    }
                }

                // Close zeroes these pointers, so after a normal Close this releases only DTSAs
                // that Close did not reach.
                if (threadData.DtsaPccc != IntPtr.Zero)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("FenleRoThread() destroying PCCC Messaging DTSA");
                    }

                    if (threadData.DtsaCreatedByFenleRo)
                    {
                        NativeMethods.DTL_DestroyDtsa(threadData.DtsaPccc);
                        threadData.DtsaPccc = IntPtr.Zero;
                    }
                    else
                    {
                        Marshal.FreeHGlobal(threadData.DtsaPccc);
                        threadData.DtsaPccc = IntPtr.Zero;
                    }
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("FenleRoThread() PCCC Messaging DTSA destroyed");
                    }
                }

                if (threadData.DtsaCip != IntPtr.Zero)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("FenleRoThread() destroying CIP Unconnected Messaging DTSA");
                    }
                    if (threadData.DtsaCreatedByFenleRo)
                    {
                        NativeMethods.DTL_DestroyDtsa(threadData.DtsaCip);
                        threadData.DtsaCip = IntPtr.Zero;
                    }
                    else
                    {
                        Marshal.FreeHGlobal(threadData.DtsaCip);
                        threadData.DtsaCip = IntPtr.Zero;
                    }
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("FenleRoThread() CIP Unconnected Messaging DTSA destroyed");
                    }
                }

                // Pairs with the DTL_INIT_RSI call in the constructor. A failure is only logged.
                result = NativeMethods.DTL_UNINIT(24);
                if (result != (int)FenleRoError.DTL_SUCCESS && logger.IsErrorEnabled)
                {
                    error = new StringBuilder(1024);
                    NativeMethods.DTL_ERROR_S((uint)result, error, error.Capacity);
                    logger.Error(error);
                }

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("FenleRoThread Exit");
                }
            }
        }

        /// <summary>
        /// Runs on the FenleRo thread through Open's Post. Both branches call
        /// connectCompleteHandler once, from a finally block, which releases Open's wait.
        /// </summary>
        private void OpenThread(object connectUserToken, String path, Response<CommConnection> connectCompleteHandler)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("OpenThread opening unconnected FenleRo messaging");
            }

            //if weird path, create a CPF
            //else create from string
            if (path.StartsWith("!!!CIPPATH!!!"))
            {
                CreateDtsaInMemory(connectUserToken, path, connectCompleteHandler);
            }
            else
            {
                // Set before creation, so Close and the thread's exit path destroy these DTSAs
                // through DTL. The in-memory branch leaves the flag untouched.
                DtsaCreatedByFenleRo = true;
                CreateDtsaUsingFenleRo(connectUserToken, path, connectCompleteHandler);
            }
        }

        /// <summary>
        /// Builds a CIP path DTSA from the prefixed path without asking DTL to parse it. The driver
        /// name comes from the text, the driver handle from DTL and the path bytes from TextToHex.
        /// The same structure is copied into two 256-byte unmanaged blocks used as DtsaPccc and
        /// DtsaCip.
        /// </summary>
        private void CreateDtsaInMemory(object connectUserToken, String path, Response<CommConnection> connectCompleteHandler)
        {
            ResultInfo requestor = ResultInfo.GetSuccessResult();
            // Stays false unless every step succeeds, so SendMessage rejects requests after a
            // failed open.
            IsConnected = false;
            try
            {
                string driverName = path.Substring(13, (path.IndexOf('!', 13) - 13));

                uint driverHandle = NativeMethods.DTL_GetHandleByDriverName(driverName);
                // 0xffffffff is treated as a failed lookup. The return still runs the finally
                // block, which reports the error to Open.
                if (driverHandle == 0xffffffff)
                {
                    requestor = new ResultInfo(new ResultInfoErrorText(Props.Resources.CommunicationsError, Props.Resources.FailedToGetDriverHandle));
                    return;
                }
                var hexList = TextToHex(path.Substring(13 + driverName.Count() + 1));

                NativeMethods.DTSA_AB_CIP_PATH dtsa = new NativeMethods.DTSA_AB_CIP_PATH();
                // 110 (0x6e) is the value SendCipMessage checks before sending unconnected CIP on
                // this DTSA.
                dtsa.atype = 110;
                dtsa.driver_id = (int)driverHandle;
                dtsa.wControl = 0;
                dtsa.dwLength = (uint)hexList.Count<byte>();
                // Fixed 242-byte path field. A longer path makes CopyTo throw, and the catch
                // reports that as an ExceptionResult.
                dtsa.baPath = new byte[242];  //Gets a 242 length 
                hexList.CopyTo(dtsa.baPath, 0);

                //This is a hack to get the DTSA struct to work.
                DtsaPccc = Marshal.AllocHGlobal(256);
                Marshal.StructureToPtr(dtsa, DtsaPccc, true);
                DtsaCip = Marshal.AllocHGlobal(256);
                Marshal.StructureToPtr(dtsa, DtsaCip, true);

                IsConnected = true;
            }
            catch (Exception ex)
            {
                requestor = new ExceptionResult(ex);
            }
            finally
            {
                // Runs on success, failure and exception alike, so Open's wait always ends.
                connectCompleteHandler(new ResponseMessage<CommConnection>(connectUserToken, requestor, this, DateTime.Now));
            }
        }

        /// <summary>
        /// Splits the text into the 3-character pieces from EnumerateByLength and parses each as
        /// hex, skipping pieces that do not parse. HexNumber allows surrounding white space, so "01
        /// 12 03 " gives 0x01, 0x12 and 0x03.
        /// </summary>
        private Byte[] TextToHex(String path)
        {
            List<byte> pathToBuild = new List<byte>();
            Byte tempByte;

            foreach (var hexValue in path.EnumerateByLength(3))
            {
                if (Byte.TryParse(hexValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out tempByte))
                {
                    pathToBuild.Add(tempByte);
                }
            }
            return pathToBuild.ToArray();
        }

        /// <summary>
        /// Asks DTL to parse the path twice, once for each DTSA kind selected by the last argument.
        /// The first failure stops with DTL_ERROR_S text and leaves IsConnected false.
        /// </summary>
        private void CreateDtsaUsingFenleRo(object connectUserToken, String path, Response<CommConnection> connectCompleteHandler)
        {
            UInt32 result = 0;
            ResultInfo requestor = ResultInfo.GetSuccessResult();
            IsConnected = false;
            try
            {
                IntPtr dtsa = NativeMethods.DTL_CreateDtsaFromPathString(path, ref result, 0);                            //Creates FenleRo messaging DTSA
                if (result != (int)FenleRoError.DTL_SUCCESS)
                {
                    StringBuilder errorText = new StringBuilder(1024);
                    NativeMethods.DTL_ERROR_S(result, errorText, errorText.Capacity);
                    requestor = new ResultInfo(new ResultInfoErrorText(Props.Resources.FenleRoErrorCaption, errorText.ToString()));
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Unsuccessful FenleRo CreateDtsaFromPathString: " + errorText + " for PCCC DTSA");
                    }
                    return;
                }
                else
                {
                    // Kept even if the CIP DTSA then fails; Close or the thread's exit path
                    // releases it.
                    DtsaPccc = dtsa;
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Successful FenleRo CreateDtsaFromPathString for PCCC DTSA");
                    }
                }

                dtsa = NativeMethods.DTL_CreateDtsaFromPathString(path, ref result, 1);														//Creates FenleRo CIP messaging DTSA
                if (result != (int)FenleRoError.DTL_SUCCESS)
                {
                    StringBuilder errorText = new StringBuilder(1024);
                    NativeMethods.DTL_ERROR_S(result, errorText, errorText.Capacity);
                    requestor = new ResultInfo(new ResultInfoErrorText(Props.Resources.FenleRoErrorCaption, errorText.ToString()));
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Unsuccessful FenleRo CreateDtsaFromPathString: " + errorText + " for CIP DTSA");
                    }
                    return;
                }
                else
                {
                    DtsaCip = dtsa;
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Successful FenleRo CreateDtsaFromPathString for CIP DTSA");
                    }
                }

                IsConnected = true;
            }
            catch (Exception ex)
            {
                requestor = new ExceptionResult(ex);
            }
            finally
            {
                connectCompleteHandler(new ResponseMessage<CommConnection>(connectUserToken, requestor, this, DateTime.Now));
            }
        }

        /// <summary>
        /// Runs on the FenleRo thread. It wraps the request in a MessageHandler, enqueues it by
        /// priority, and then calls SendNextMessage to issue as many queued requests as the cap
        /// allows.
        /// </summary>
        private void SendMessage_Thread(OnlineResponseMessage message, OnlineResponse callback)
        {
            Type messageType = message.OriginalMessage.GetType();

            if (messageType == typeof(CipMessage) || messageType == typeof(DpiMessage) || messageType == typeof(PcccMessage))
            {
                MessageHandler messageHandler = null;
                try
                {
                    messageHandler = new MessageHandler();
                    messageHandler.Message = message;
                    messageHandler.Handler = callback;

                    lock (m_lockObjectForMessages)
                    {
                        switch (message.OriginalMessage.Priority)
                        {
                            case MessagePriority.Critical:
                                m_pendingCriticalMessageQueue.Enqueue(messageHandler);
                                break;
                            case MessagePriority.High:
                                m_pendingHighMessageQueue.Enqueue(messageHandler);
                                break;
                            case MessagePriority.Normal:
                            // Any priority other than Critical or High goes to the normal queue.
                            default:
                                m_pendingNormalMessageQueue.Enqueue(messageHandler);
                                break;
                        }
                    }
                    // Ownership has passed to the queue. Nulling the local keeps the finally block
                    // from disposing a queued handler, so only an exception before this line leads
                    // to disposal.
                    messageHandler = null;
                }
                finally
                {
                    if (messageHandler != null) { messageHandler.Dispose(); }
                }

                SendNextMessage();
            }
            else if (logger.IsErrorEnabled)
            {
                logger.Error("Unknown message type = " + message.GetType().Name);
            }
        }

        /// <summary>
        /// Converts the result from the DTL call into a message ResultInfo.  This for PCCC general errors
        /// but does not cover CIP extended PCCC errors.
        /// </summary>
        /// <param name="iostatus"></param>
        /// <param name="originalMessage"> </param>
        private static ResultInfo DecodeFenleRoPcccError(uint iostatus, OnlineMessage originalMessage)
        {
            // success case
            if (iostatus == 0)
            {
                return ResultInfo.GetSuccessResult();
            }
            PcccMessage pcccMessage = originalMessage as PcccMessage;

            NativeMethods.FenleRoPcccError statusByteNumber = (NativeMethods.FenleRoPcccError)(int)iostatus;

            switch (statusByteNumber)
            {
                // errors that have 0 for the pccc extended error code
                case NativeMethods.FenleRoPcccError.PCCCSTS01:     // 0x101
                case NativeMethods.FenleRoPcccError.PCCCSTS02:
                case NativeMethods.FenleRoPcccError.PCCCSTS03:
                case NativeMethods.FenleRoPcccError.PCCCSTS04:
                case NativeMethods.FenleRoPcccError.PCCCSTS05:
                case NativeMethods.FenleRoPcccError.PCCCSTS06:
                case NativeMethods.FenleRoPcccError.PCCCSTS07:
                case NativeMethods.FenleRoPcccError.PCCCSTS08:     // 0x108
                case NativeMethods.FenleRoPcccError.PCCCSTS10:     // 0x110
                case NativeMethods.FenleRoPcccError.PCCCSTS20:     // 0x120
                case NativeMethods.FenleRoPcccError.PCCCSTS30:     // 0x130
                case NativeMethods.FenleRoPcccError.PCCCSTS40:     // 0x140
                case NativeMethods.FenleRoPcccError.PCCCSTS50:     // 0x150
                case NativeMethods.FenleRoPcccError.PCCCSTS60:     // 0x160
                case NativeMethods.FenleRoPcccError.PCCCSTS70:     // 0x170
                case NativeMethods.FenleRoPcccError.PCCCSTS80:     // 0x180
                case NativeMethods.FenleRoPcccError.PCCCSTS90:     // 0x190
                case NativeMethods.FenleRoPcccError.PCCCSTSA0:     // 0x1a0
                case NativeMethods.FenleRoPcccError.PCCCSTSA2:     // 0x1a2
                case NativeMethods.FenleRoPcccError.PCCCSTSA4:     // 0x1a4
                case NativeMethods.FenleRoPcccError.PCCCSTSA5:     // 0x1a5
                case NativeMethods.FenleRoPcccError.PCCCSTSA7:     // 0x1a7
                case NativeMethods.FenleRoPcccError.PCCCSTSA8:     // 0x1a8
                case NativeMethods.FenleRoPcccError.PCCCSTSA9:     // 0x1a9
                case NativeMethods.FenleRoPcccError.PCCCSTSB0:     // 0x1b0
                case NativeMethods.FenleRoPcccError.PCCCSTSC0:     // 0x1c0
                    // STS is iostatus − 0x100, with no extended status; for example, 0x110 gives
                    // STS 0x10 and 0x1a0 gives 0xA0.
                    return new PcccResultInfo((Byte)(iostatus - 0x100), 0x0, pcccMessage);

                // 0x2?? are to pass back the extended PCCC status
                case NativeMethods.FenleRoPcccError.PCCCEXT01:
                case NativeMethods.FenleRoPcccError.PCCCEXT02:
                case NativeMethods.FenleRoPcccError.PCCCEXT03:
                case NativeMethods.FenleRoPcccError.PCCCEXT04:
                case NativeMethods.FenleRoPcccError.PCCCEXT05:
                case NativeMethods.FenleRoPcccError.PCCCEXT06:
                case NativeMethods.FenleRoPcccError.PCCCEXT07:
                case NativeMethods.FenleRoPcccError.PCCCEXT08:
                case NativeMethods.FenleRoPcccError.PCCCEXT09:
                case NativeMethods.FenleRoPcccError.PCCCEXT0A:
                case NativeMethods.FenleRoPcccError.PCCCEXT0B:
                case NativeMethods.FenleRoPcccError.PCCCEXT0C:
                case NativeMethods.FenleRoPcccError.PCCCEXT0D:
                case NativeMethods.FenleRoPcccError.PCCCEXT0E:
                case NativeMethods.FenleRoPcccError.PCCCEXT0F:
                case NativeMethods.FenleRoPcccError.PCCCEXT10:
                case NativeMethods.FenleRoPcccError.PCCCEXT11:
                case NativeMethods.FenleRoPcccError.PCCCEXT12:
                case NativeMethods.FenleRoPcccError.PCCCEXT13:
                case NativeMethods.FenleRoPcccError.PCCCEXT14:
                case NativeMethods.FenleRoPcccError.PCCCEXT15:
                case NativeMethods.FenleRoPcccError.PCCCEXT16:
                case NativeMethods.FenleRoPcccError.PCCCEXT17:
                case NativeMethods.FenleRoPcccError.PCCCEXT18:
                case NativeMethods.FenleRoPcccError.PCCCEXT19:
                case NativeMethods.FenleRoPcccError.PCCCEXT1A:
                case NativeMethods.FenleRoPcccError.PCCCEXT1B:
                    // For 0x2xx, STS is 0xF0 and EXT STS = iostatus − 0x200. Example: 0x20B → EXT
                    // 0x0B.
                    return new PcccResultInfo(0xF0, (Byte)(iostatus - 0x200), pcccMessage);

                // some other uknown error
                default:
                    {
                        // Any other code, including 0x1xx values not listed, becomes a plain
                        // ResultInfo, so a cast to PcccResultInfo yields null.
                        StringBuilder error = new StringBuilder(1024);
                        NativeMethods.DTL_ERROR_S(iostatus, error, error.Capacity);
                        return new ResultInfo(new ResultInfoErrorText(Comm.Properties.Resources.CommunicationsErrorCaption, error.ToString()));
                    }
            }
        }


        private static ResultInfo DecodeFenleRoCipError(uint iostatus, byte[] extendedStatus, OnlineMessage originalMessage)
        {
            // success case
            if (iostatus == 0)
            {
                return ResultInfo.GetSuccessResult();
            }
            // Keeps only the low byte as the CIP general status; for example, 0x41E gives 0x1E.
            // extendedStatus is null when no buffer was read.
            Byte typicalCipStatus = (Byte)(iostatus & 0x000000FF);
            return new CipResultInfo(typicalCipStatus, extendedStatus, originalMessage as CipMessage);
        }

        /// <summary>
        /// Stamps the send time and registers the handler under a fresh context, which the caller
        /// passes to the native send. FenleRoCallback later finds the handler by that context.
        /// </summary>
        private UInt32 AddActiveMessage(MessageHandler handler)
        {
            handler.Message.SendTimeStamp = DateTime.UtcNow;
            UInt32 localContext;
            lock (m_lockObjectForMessages)
            {
                // Post-increment: the current value is returned and the field moves on, so
                // 0xFFFFFFFF is used and the next context is 0.
                localContext = m_uNextContext++;
                m_activeMessageDictionary.Add(localContext, handler);
            }
            return localContext;
        }

        /// <summary>
        /// Removes and returns the handler for the context and stamps its receive time. Returns
        /// null when the context is unknown.
        /// </summary>
        private MessageHandler RemoveActiveMessage(UInt32 context)
        {
            MessageHandler messageHandler;
            lock (m_lockObjectForMessages)
            {
                if (m_activeMessageDictionary.TryGetValue(context, out messageHandler))
                {
                    m_activeMessageDictionary.Remove(context);
                    messageHandler.Message.ReceiveTimeStamp = DateTime.UtcNow;
                }
                else
                {
                    string errorString = "MessageHandler object 0x" + context.ToString("X8", CultureInfo.InvariantCulture) + " not found in activeMessageDictionary";
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug(errorString);
                    }
                    messageHandler = null;
                }
            }
            return messageHandler;
        }

        private void RemoveAllActiveMessages()
        {
            MessageHandler messageHandler;
            lock (m_lockObjectForMessages)
            {
                // Handlers stay in the dictionary with Handler set to null. Their late callbacks
                // are then dropped and disposed in FenleRoCallback, and no second result is
                // delivered.
                foreach (KeyValuePair<UInt32, MessageHandler> kvp in m_activeMessageDictionary)
                {
                    messageHandler = kvp.Value;
                    messageHandler.Message.ResultInfo = ResultInfo.GetCanceledResult();
                    ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);
                    messageHandler.Handler = null;
                }
            }
        }

        /// <summary>
        /// Cancels every queued request in critical, high, normal order, then empties each queue.
        /// </summary>
        private void RemoveAllPendingMessages()
        {
            lock (m_lockObjectForMessages)
            {
                foreach (MessageHandler messageHandler in m_pendingCriticalMessageQueue)
                {
                    messageHandler.Message.ResultInfo = ResultInfo.GetCanceledResult();
                    ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);
                    messageHandler.Dispose();
                }
                m_pendingCriticalMessageQueue.Clear();

                foreach (MessageHandler messageHandler in m_pendingHighMessageQueue)
                {
                    messageHandler.Message.ResultInfo = ResultInfo.GetCanceledResult();
                    ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);
                    messageHandler.Dispose();
                }
                m_pendingHighMessageQueue.Clear();

                foreach (MessageHandler messageHandler in m_pendingNormalMessageQueue)
                {
                    messageHandler.Message.ResultInfo = ResultInfo.GetCanceledResult();
                    ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);
                    messageHandler.Dispose();
                }
                m_pendingNormalMessageQueue.Clear();
            }
        }

        /// <summary>
        /// Issues queued requests until the queues are empty or MaximumActiveMessages sends await
        /// callbacks, and does nothing while not connected. SendMessage_Thread and each completion
        /// call it, and it holds the message lock throughout.
        /// </summary>
        private void SendNextMessage()
        {
            lock (m_lockObjectForMessages)
            {
                if (!this.IsConnected) return;

                while (m_pendingCriticalMessageQueue.Count > 0 || m_pendingHighMessageQueue.Count > 0 || m_pendingNormalMessageQueue.Count > 0)
                {
                    if (m_activeMessageDictionary.Count >= MaximumActiveMessages)
                    {
                        //messages are getting bunched up because CommunicationReceived from the link layer may
                        //not get called before a timeout or two happens.
                        break;
                    }

                    MessageHandler messageHandler = null;
                    Int32 result = 0;
                    try
                    {
                        // Weighted turns: two critical sends, then one high, repeated; after two
                        // highs, a normal message goes. With every queue well filled the order is
                        // C C H C C H C C N, and the counters carry over between calls.
                        if (m_criticalMessagesSent < 2 && m_pendingCriticalMessageQueue.Count > 0)
                        {
                            messageHandler = m_pendingCriticalMessageQueue.Dequeue();
                            m_criticalMessagesSent++;
                        }
                        else if (m_highMessagesSent < 2 && m_pendingHighMessageQueue.Count > 0)
                        {
                            messageHandler = m_pendingHighMessageQueue.Dequeue();
                            m_highMessagesSent++;
                            m_criticalMessagesSent = 0;
                        }
                        else if (m_pendingNormalMessageQueue.Count > 0)
                        {
                            messageHandler = m_pendingNormalMessageQueue.Dequeue();
                            m_criticalMessagesSent = 0;
                            m_highMessagesSent = 0;
                        }

                        // Reached when the counters blocked every non-empty queue, for example
                        // after two critical sends with only critical messages left. Resetting the
                        // counters lets the next pass take a critical one.
                        if (messageHandler == null)
                        {
                            m_criticalMessagesSent = 0;
                            m_highMessagesSent = 0;
                            continue;
                        }

                        Type messageType = messageHandler.Message.OriginalMessage.GetType();

                        if (messageType == typeof(CipMessage))
                        {
                            result = SendCipMessage(messageHandler);
                        }
                        else if (messageType == typeof(DpiMessage))
                        {
                            // DPI and PCCC use the connected DTSA while CIP connected messaging is
                            // up, and the unconnected PCCC DTSA otherwise.
                            if (IsCipConnected)
                                result = SendDpiPcccMessage(messageHandler, this.ConnectedDtsa);
                            else
                                result = SendDpiPcccMessage(messageHandler, this.DtsaPccc);
                        }
                        else if (messageType == typeof(PcccMessage))
                        {
                            if (IsCipConnected)
                                result = SendPcccMessage(messageHandler, this.ConnectedDtsa);
                            else
                                result = SendPcccMessage(messageHandler, this.DtsaPccc);
                        }
                        else
                        {
                            if (logger.IsErrorEnabled)
                            {
                                logger.Error(this.ConnectionPath);
                                logger.Error("Unknown Message Object in SendNextMessage");
                            }
                            messageHandler.Message.ResultInfo = new ResultInfo(new ResultInfoErrorText(Comm.Properties.Resources.CommunicationsErrorCaption, Props.Resources.UnkMessage));
                            ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);
                            messageHandler.Dispose();
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // result = 1 marks the failure, so the block below delivers the exception
                        // result.
                        if(messageHandler.IsNotNull())
                        { result = 1; messageHandler.Message.ResultInfo = new ExceptionResult(ex); }
                    }
                    // For a failed send, the error result was set by ErrorSendingMessage or by the
                    // catch. The caller is notified here, the handler is disposed, and the loop
                    // moves on to the next request.
                    if (result != (int)FenleRoError.DTL_SUCCESS)
                    {
                        if(messageHandler.IsNotNull())
                        {
                            ThreadInvoker.BeginInvoke(messageHandler.Handler, messageHandler.Message);
                            messageHandler.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a DPI request in the PCCC command frame and sends it on the given DTSA.
        /// </summary>
        private int SendDpiPcccMessage(MessageHandler messageHandler, IntPtr dtsa)
        {
            List<Byte> messageList = new List<byte>();
            //all DPI message must be wrapped in the SLC Protected Typed Logical Read/Write with 3 Address Fields PCCC command ( CMD = 0xF , FNC = 0xA2 )
            const byte typedProtectedFunctionValue = 0xA2;
            // Frame layout: command byte, a count placeholder, function 0xA2, DPI path, service,
            // class, instance, attribute, then any service data. BitConverter writes multi-byte
            // fields in the machine's byte order.
            messageList.Add((byte)PcccCommandValues.ProtectedTypedLogicalReadWithThreeAddressFields);
            messageList.Add(0x00);      //DPI message should not have anything in the FNC value
            messageList.Add(typedProtectedFunctionValue);
            DpiMessage dpiMessage = messageHandler.Message.OriginalMessage as DpiMessage;
            messageList.AddRange(dpiMessage.Path);
            messageList.Add((byte)dpiMessage.ServiceType);
            messageList.AddRange(BitConverter.GetBytes((UInt16)dpiMessage.ClassNumber));
            messageList.AddRange(BitConverter.GetBytes(dpiMessage.InstanceNumber));
            messageList.AddRange(BitConverter.GetBytes((UInt16)dpiMessage.AttributeNumber));
            if (dpiMessage.ServiceData != null)
            {
                messageList.AddRange(dpiMessage.ServiceData);
            }
            // Example: a 14-byte frame sets byte 1 to 12.
            messageList [1] = (byte)(messageList.Count-2);      //This changes Trans byte to the count of the following: CMD+STS+TNSW+DPI path+DPI service data
            // Registered before the native call, so a completion that arrives immediately finds
            // its handler.
            UInt32 currentContext = AddActiveMessage(messageHandler);
            if (logger.IsDebugEnabled)
            {
                StringBuilder debugPcccMessage = new StringBuilder("Sending DPI message via DTL_PCCC_MSG_CB");
                debugPcccMessage.Append(Environment.NewLine);
                debugPcccMessage.Append("\tContext = 0x");
                debugPcccMessage.Append(currentContext.ToString("X8", CultureInfo.InvariantCulture));
                debugPcccMessage.Append(Environment.NewLine);
                debugPcccMessage.Append("\tDPI Path = ");
                foreach (byte b in dpiMessage.Path)
                {
                    debugPcccMessage.Append(" 0x");
                    debugPcccMessage.Append(b.ToString("X2", CultureInfo.InvariantCulture));
                }
                debugPcccMessage.Append(Environment.NewLine);
                debugPcccMessage.Append("\tDPI Service code =     0x");
                debugPcccMessage.Append(((byte)dpiMessage.ServiceType).ToString("X2", CultureInfo.InvariantCulture));
                debugPcccMessage.Append(Environment.NewLine);
                debugPcccMessage.Append("\tDPI Class number =     0x");
                debugPcccMessage.Append(dpiMessage.ClassNumber.ToString("X4", CultureInfo.InvariantCulture));
                debugPcccMessage.Append(Environment.NewLine);
                debugPcccMessage.Append("\tDPI Instance number =  0x");
                debugPcccMessage.Append(dpiMessage.InstanceNumber.ToString("X4", CultureInfo.InvariantCulture));
                debugPcccMessage.Append(Environment.NewLine);
                debugPcccMessage.Append("\tDPI Attribute number = 0x");
                debugPcccMessage.Append(dpiMessage.AttributeNumber.ToString("X4", CultureInfo.InvariantCulture));
                if (dpiMessage.ServiceData != null)
                {
                    debugPcccMessage.Append(Environment.NewLine);
                    debugPcccMessage.Append("\tDPI Service Data =");
                    foreach (byte b in dpiMessage.ServiceData)
                    {
                        debugPcccMessage.Append(" 0x");
                        debugPcccMessage.Append(b.ToString("X2", CultureInfo.InvariantCulture));
                    }
                }
                logger.Debug(debugPcccMessage);
            }
            // The command is passed both as the separate argument and as the first frame byte.
            int result = NativeMethods.DTL_PCCC_MSG_CB(dtsa, (byte)PcccCommandValues.ProtectedTypedLogicalReadWithThreeAddressFields,
                                                        messageList.ToArray(), (UInt32)messageList.Count,
                                                        messageHandler.ResponseDataIntPtr, messageHandler.ResponseSizeIntPtr,
                                                        dpiMessage.Timeout,
                                                        m_callbackClass.CallbackPointer,
                                                        currentContext);
            if (result != (int)FenleRoError.DTL_SUCCESS)
            {
                ErrorSendingMessage(messageHandler, currentContext, result, "DTL_PCCC_MSG_CB");
            }
            return result;

        }


        /// <summary>
        /// Sends a PCCC command and its data on the given DTSA. A null Data sends zero bytes.
        /// </summary>
        private int SendPcccMessage(MessageHandler messageHandler, IntPtr dtsa)
        {
            UInt32 dataSize = 0;
            PcccMessage pcccMessage = messageHandler.Message.OriginalMessage as PcccMessage;
            if (pcccMessage.Data != null)
            {
                dataSize = (UInt32)pcccMessage.Data.Length;
            }
            var currentContext = AddActiveMessage(messageHandler);

            if (logger.IsDebugEnabled)
            {
                String debugPcccMessage = "Sending PCCC message via DTL_PCCC_MSG_CB" + Environment.NewLine;
                debugPcccMessage += "\tContext = 0x" + currentContext.ToString("X8", CultureInfo.InvariantCulture) + Environment.NewLine;
                debugPcccMessage += "PCCC CMD  = 0x" + pcccMessage.CMD.ToString("X2", CultureInfo.InvariantCulture) + Environment.NewLine;

                debugPcccMessage += "PCCC Data = ";
                if (pcccMessage.Data != null)
                {
                    foreach (Byte data in pcccMessage.Data)
                    {
                        debugPcccMessage += " 0x" + data.ToString("X2", CultureInfo.InvariantCulture);
                    }
                }

                logger.Debug(debugPcccMessage);
            }

            var result  = NativeMethods.DTL_PCCC_MSG_CB(dtsa, pcccMessage.CMD,
                                                        pcccMessage.Data, dataSize,
                                                        messageHandler.ResponseDataIntPtr, messageHandler.ResponseSizeIntPtr,
                                                        pcccMessage.Timeout,
                                                        m_callbackClass.CallbackPointer,
                                                        currentContext);
            // ErrorSendingMessage unregisters a rejected send and gives it a DTL error result;
            // SendNextMessage then notifies the caller.
            if (result != (int)FenleRoError.DTL_SUCCESS)
            {
                ErrorSendingMessage(messageHandler,currentContext,result,"DTL_PCCC_MSG_CB");
            }
            return result;
        }


        /// <summary>
        /// Chooses the CIP transport. It uses connected messaging when that is up, unconnected CIP
        /// when DtsaCip carries atype 0x6e, and a PCCC envelope on DtsaPccc otherwise.
        /// </summary>
        private int SendCipMessage(MessageHandler messageHandler)
        {
            if (this.IsCipConnected)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Sending CIP Message via CIP Connected Messaging");
                }
                return SendCipMessageViaCip(messageHandler, this.ConnectedDtsa);
            }
            else if (this.DtsaCip != IntPtr.Zero && Marshal.ReadInt32(this.DtsaCip) == 0x6e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Sending CIP Message via CIP Unconnected Messaging");
                }
                // Reached only when the first 32-bit value of DtsaCip is 110 (0x6e), the atype
                // that CreateDtsaInMemory writes.
                return SendCipMessageViaCip(messageHandler, this.DtsaCip);
            }
            else
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Sending CIP Message via PCCC Messaging");
                }
                // Set before sending so FenleRoCallback unwraps the reply with
                // ProcessCipByPcccResponse.
                messageHandler.CipSentViaPccc = true;
                // Sent through DtsaPccc whether or not connected messaging is up.
                return SendCipMessageViaPccc(messageHandler);
            }
        }

        /// <summary>
        /// Prefixes the IOI with its word count and calls DTL_CIP_MESSAGE_SEND_CB with both the
        /// response buffers and the extended status buffers. ProcessIOStatusError reads the
        /// extended status buffers on failure.
        /// </summary>
        private int SendCipMessageViaCip(MessageHandler messageHandler, IntPtr dtsa)
        {
            List<Byte> ioiNumber = new List<byte>();
            // Example: a 4-byte IOI gets the prefix 2.
            ioiNumber.Add((Byte)(((CipMessage)messageHandler.Message.OriginalMessage).IOI.Count() / 2));    //The count of the number of words in this IOI.  We divide by 2 because each word has 2 bytes.
            ioiNumber.AddRange(((CipMessage)messageHandler.Message.OriginalMessage).IOI);
            UInt32 dataSize = 0;
            if (((CipMessage)messageHandler.Message.OriginalMessage).ServiceData != null)
            {
                dataSize = (UInt32)((CipMessage)messageHandler.Message.OriginalMessage).ServiceData.Length;
            }
            var currentContext = AddActiveMessage(messageHandler);

            if (logger.IsDebugEnabled)
            {
                String debugCipMessage = "Sending CIP message via DTL_CIP_MESSAGE_SEND_CB" + Environment.NewLine;
                debugCipMessage += "\tContext = 0x" + currentContext.ToString("X8", CultureInfo.InvariantCulture) + Environment.NewLine;
                debugCipMessage += "\tCIP service code = 0x" + ((CipMessage)messageHandler.Message.OriginalMessage).ServiceNumber.ToString("X2", CultureInfo.InvariantCulture) + Environment.NewLine;

                debugCipMessage += "\tCIP ioi =";
                foreach (Byte ioiByte in ((CipMessage)messageHandler.Message.OriginalMessage).IOI)
                {
                    debugCipMessage += " 0x" + ioiByte.ToString("X2", CultureInfo.InvariantCulture);
                }

                if (((CipMessage)messageHandler.Message.OriginalMessage).ServiceData != null)
                {
                    debugCipMessage += Environment.NewLine;

                    debugCipMessage += "\tCIP Service Data =";
                    foreach (Byte dataByte in ((CipMessage)messageHandler.Message.OriginalMessage).ServiceData)
                    {
                        debugCipMessage += " 0x" + dataByte.ToString("X2", CultureInfo.InvariantCulture);
                    }
                }

                logger.Debug(debugCipMessage);
            }
            var result = NativeMethods.DTL_CIP_MESSAGE_SEND_CB(dtsa, ((CipMessage)messageHandler.Message.OriginalMessage).ServiceNumber,
                ioiNumber.ToArray(),
                ((CipMessage)messageHandler.Message.OriginalMessage).ServiceData, dataSize,
                messageHandler.ResponseDataIntPtr, messageHandler.ResponseSizeIntPtr,
                messageHandler.ExtendedStatusDataIntPtr, messageHandler.ExtendedStatusSizeIntPtr,
                messageHandler.Message.OriginalMessage.Timeout,
                m_callbackClass.CallbackPointer,
                currentContext);
            if (result != (int)FenleRoError.DTL_SUCCESS)
            {
                ErrorSendingMessage(messageHandler, currentContext, result, "DTL_CIP_MESSAGE_SEND_CB");
            }
            return result;
        }

        /// <summary>
        /// Packs a CIP request into PCCC data: two zero bytes, the service, the IOI word count, the
        /// IOI and the service data. It is sent as command 0x0B on DtsaPccc, and
        /// ProcessCipByPcccResponse unpacks the reply.
        /// </summary>
        private int SendCipMessageViaPccc(MessageHandler messageHandler)
        {
            List<Byte> messageList = new List<byte>(256);   //Just make enough room to create a what should be a default sized buffer, will reallocate if necessary.
            messageList.Add(0x00);
            messageList.Add(0x00);
            messageList.Add((((CipMessage)messageHandler.Message.OriginalMessage).ServiceNumber));
            // A null IOI sends a word count of 0 and no IOI bytes.
            if (((CipMessage)messageHandler.Message.OriginalMessage).IOI == null)
            {
                //Added this special case because CIPAdaptor ipAddress established connectiond did not do word size correctly.
                messageList.Add(0);
            }
            else
            {
                messageList.Add((Byte)(((CipMessage)messageHandler.Message.OriginalMessage).IOI.Count() / 2));    //The count of the number of words in this IOI.  We divide by 2 because each word has 2 bytes.
                messageList.AddRange(((CipMessage)messageHandler.Message.OriginalMessage).IOI);
            }
            if (((CipMessage)messageHandler.Message.OriginalMessage).ServiceData != null)
            {
                messageList.AddRange(((CipMessage)messageHandler.Message.OriginalMessage).ServiceData);
            }
            var currentContext = AddActiveMessage(messageHandler);

            if (logger.IsDebugEnabled)
            {
                String debugCipMessage = "Sending CIP message via DTL_PCCC_MSG_CB" + Environment.NewLine;
                debugCipMessage += "\tContext = 0x" + currentContext.ToString("X8", CultureInfo.InvariantCulture) + Environment.NewLine;
                debugCipMessage += "\tCIP service code = 0x" + ((CipMessage)messageHandler.Message.OriginalMessage).ServiceNumber.ToString("X2", CultureInfo.InvariantCulture) + Environment.NewLine;

                debugCipMessage += "\tCIP ioi =";
                if (((CipMessage)messageHandler.Message.OriginalMessage).IOI != null)
                {
                    foreach (Byte ioiByte in ((CipMessage)messageHandler.Message.OriginalMessage).IOI)
                    {
                        debugCipMessage += " 0x" + ioiByte.ToString("X2", CultureInfo.InvariantCulture);
                    }
                }

                if (((CipMessage)messageHandler.Message.OriginalMessage).ServiceData != null)
                {
                    debugCipMessage += Environment.NewLine;

                    debugCipMessage += "\tCIP Service Data =";
                    foreach (Byte dataByte in ((CipMessage)messageHandler.Message.OriginalMessage).ServiceData)
                    {
                        debugCipMessage += " 0x" + dataByte.ToString("X2", CultureInfo.InvariantCulture);
                    }
                }

                logger.Debug(debugCipMessage);
            }
            var result = NativeMethods.DTL_PCCC_MSG_CB(DtsaPccc, 0x0B,
                                                        messageList.ToArray(), (UInt32)messageList.Count,
                                                        messageHandler.ResponseDataIntPtr, messageHandler.ResponseSizeIntPtr,
                                                        messageHandler.Message.OriginalMessage.Timeout,
                                                        m_callbackClass.CallbackPointer,
                                                        currentContext);
            if (result != (int)FenleRoError.DTL_SUCCESS)
            {
                ErrorSendingMessage(messageHandler, currentContext, result, "DTL_PCCC_MSG_CB");
            }
            return result;

        }


        /// <summary>
        /// Handles a send that the DTL call rejected. It unregisters the context so a stray
        /// callback is ignored, stores DTL's error text as a FenleRoResultInfo, logs it and raises
        /// an Error status. It does not invoke the caller's delegate; SendNextMessage does that.
        /// </summary>
        private void ErrorSendingMessage(MessageHandler messageHandler, UInt32 currentContext, Int32 result, String methodUsed)
        {
            RemoveActiveMessage(currentContext);
            StringBuilder error = new StringBuilder(1024);
            NativeMethods.DTL_ERROR_S((uint)result, error, error.Capacity);
            messageHandler.Message.ResultInfo = new FenleRoResultInfo((UInt32)result, new ResultInfoErrorText(Props.Resources.FenleRoErrorCaption, error.ToString()));
            if (logger.IsErrorEnabled)
            {
                logger.Error("\tContext = 0x" + currentContext.ToString("X8", CultureInfo.InvariantCulture));
                logger.Error(this.ConnectionPath);
                logger.Error(String.Format(CultureInfo.InvariantCulture, "Error occurred while attempting to send the message using {0}.", methodUsed));
                logger.Error(messageHandler.Message.ResultInfo);
                logger.Error(messageHandler.Message.OriginalMessage);
            }
            OnCommStatusChange(StatusConnection.Error, DateTime.UtcNow);
        }

        /// <summary>
        /// Cancels queued and active requests through posts to the FenleRo thread. If a connected
        /// DTSA exists, it then closes the CIP connection and waits up to 5 s for the closing
        /// status callback. The unmanaged blocks are freed in the finally block whether or not the
        /// close or the wait succeeded.
        /// </summary>
        public void Disconnect()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Entered FenleRoCommConnection.Disconnect()");
            }
            IsCipConnected = false;

            //Clear the message queues before next close so there is no concern for during client response status cycle for iterators
            //There is no need for a wait since the queues will be cleared, after a disconnect, you will be able to restart and 
            //create new requests without waiting for some period of time i.e. So you can reconnect with a live polling iterator running
            //on a timer.
            this.m_threadData.Context.Post(new Action(this.RemoveAllPendingMessages), null);
            this.m_threadData.Context.Post(new Action(this.RemoveAllActiveMessages), null);
            if (logger.IsDebugEnabled)
            {
                logger.Debug("FenleRoCommConnection.Disconnect() - Removed Messages from Message Dictionaries");
            }

            // Zero when no connection was opened, or when a timeout status already freed it
            // through ConnectionClosed.
            if (this.ConnectedDtsa != IntPtr.Zero)
            {
                try
                {
                    uint result = NativeMethods.DTL_CIP_CONNECTION_CLOSE(this.ConnectionId, 5000);
                    if (result != (int)FenleRoError.DTL_SUCCESS)
                    {
                        StringBuilder error = new StringBuilder(1024);
                        NativeMethods.DTL_ERROR_S(result, error, error.Capacity);
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(this.ConnectionPath);
                            logger.Error(error.ToString());
                        }
                    }
                    // The event exists whenever ConnectedDtsa is set, since Connect creates both
                    // in the same success branch.
                    if (!this.DisconnectedVP.ResetEvent.WaitOne(5000))
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(this.ConnectionPath);
                            logger.Error("Unable to properly disconnect from FenleRo connected messaging");
                        }
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(this.ConnectedDtsa);
                    Marshal.FreeHGlobal(this.Cip_connPtr);
                    this.ConnectedDtsa = IntPtr.Zero;
                    this.Cip_connPtr = IntPtr.Zero;
                }
            }
        }

        #endregion Internal Methods

        /// <summary>
        /// Completion handler passed to OpenThread. It runs on the FenleRo thread, stores the
        /// response in the ValuePairClass passed as the user token, and releases Open's wait.
        /// </summary>
        private void ConnectComplete(ResponseMessage<CommConnection> response)
        {
            ValuePairClass vp = response.UserToken as ValuePairClass;
            vp.Response = response;
            vp.ResetEvent.Set();
        }

        #region Static Methods

        /// <summary>
        /// Works without any instance. It initialises DTL, shows the hardware configuration dialog
        /// and uninitialises, showing each failure text in a message box. If initialisation fails,
        /// it returns without uninitialising.
        /// </summary>
        public static void LaunchConfig()
        {
            // Right-to-left reading and alignment are added for right-to-left UI cultures.
            MessageBoxOptions optionsRTL = 0;
            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                optionsRTL = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }
            int result = NativeMethods.DTL_INIT_RSI(0, 0x38110905);
            if (result != (int)FenleRoError.DTL_SUCCESS)
            {
                StringBuilder buffer = new StringBuilder(1024);
                NativeMethods.DTL_ERROR_S((UInt32)result, buffer, buffer.Capacity);
                MessageBoxLocalized.Show(buffer.ToString(), Props.Resources.FenleRoError, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, optionsRTL);
                return;
            }
            result = NativeMethods.DTL_LaunchFenleRoHardwareConfigurationDialog();
            if (result != (int)FenleRoError.DTL_SUCCESS)
            {
                StringBuilder buffer = new StringBuilder(1024);
                NativeMethods.DTL_ERROR_S((UInt32)result, buffer, buffer.Capacity);
                MessageBoxLocalized.Show(buffer.ToString(), Props.Resources.FenleRoError, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, optionsRTL);
            }

            result = NativeMethods.DTL_UNINIT(24);
            if (result != (int)FenleRoError.DTL_SUCCESS)
            {
                StringBuilder error = new StringBuilder(1024);
                NativeMethods.DTL_ERROR_S((UInt32)result, error, error.Capacity);
                MessageBoxLocalized.Show(error.ToString(), Props.Resources.FenleRoError, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, optionsRTL);
            }
        }

        #endregion Static Methods

    }
}
