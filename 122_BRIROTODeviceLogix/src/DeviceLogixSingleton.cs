/*
 * Runs every call into the DeviceLogix COM editor plugins on one dedicated STA background thread
 * that hosts a Windows Forms message loop through a PostableContext. Public entry points start
 * that thread on demand and post a private worker along with a small interlock object (client key,
 * ManualResetEvent, response slot). Most of them then block until the worker's finally signals the
 * event, and return whatever response it stored; launching the editor instead reports back through
 * a callback. Each registered client has a Guid-keyed entry holding its plugin, CIP event sink and
 * client info, and the plugin is created lazily in online or offline mode, then reconfigured when
 * reused. A process-wide editor-open flag refuses a second launch and defers releasing an
 * unregistered client's plugin until the editor closes. If the message loop throws, the thread
 * state is rebuilt with plugin references dropped, so the next call starts a fresh thread.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DeviceLogix.Properties;
using ElnoVan;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using log4net;

namespace BRIROTO.DeviceLogix
{
    // *****************************************
    // **** Deviec Logix Single object 
    // *****************************************

    public sealed class DeviceLogixSingleton : IDisposable
    {
        /// <summary>
        /// Created during type initialization; with the constructor private, Instance is the only
        /// way any caller reaches the shared thread and plugin table.
        /// </summary>
        static readonly DeviceLogixSingleton instance = new DeviceLogixSingleton();
        /// <summary>
        /// The STA thread that hosts the message loop. It stays null until the first
        /// StartDlxThread, and Dispose or CleanupUnexpectedThreadTerminate set it back to null,
        /// which lets StartDlxThread create a new one.
        /// </summary>
        private Thread m_dlxEditorThread;
        private static ILog logger = LogManager.GetLogger(typeof(DeviceLogixSingleton));
        /// <summary>
        /// Bundles the plugin dictionary, the posting context, the start-up event and the captured
        /// cultures. CleanupUnexpectedThreadTerminate replaces the whole object, so code must
        /// always reach these through this field and never keep an older copy.
        /// </summary>
        private EditorThreadData m_threadData = new EditorThreadData();
        /// <summary>
        /// Backing flag for IsAnEditorLaunched; it is written only through that property's setter
        /// so that each change raises GlobalEditorOpenChanged and can flush deferred releases.
        /// </summary>
        private Boolean m_isAnyEditorLaunched;
        /// <summary>
        /// Holds the GlobalEditorOpenChanged subscribers; the IsAnEditorLaunched setter invokes it
        /// with the new flag value.
        /// </summary>
        private WeakEvent<DlxOpenEventArgs> m_globalEditorOpenEvent = new WeakEvent<DlxOpenEventArgs>();
        /// <summary>
        /// Plugins of clients that unregistered while an editor was open. They are posted for
        /// release on the plugin thread once IsAnEditorLaunched turns false.
        /// </summary>
        private List<IDlxPlugIn> m_PluginsToRelease = new List<IDlxPlugIn>();

        /// <summary>
        /// Private so the static field is the only instance.
        /// </summary>
        DeviceLogixSingleton()
        { }

        /// <summary>
        /// The finalizer falls back to Dispose; Dispose calls GC.SuppressFinalize, so an instance
        /// disposed explicitly is not finalized again.
        /// </summary>
        ~DeviceLogixSingleton()
        {
            Dispose();
        }

        public static DeviceLogixSingleton Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Adds a client entry under a new random Guid with only ClientInfo set. The plugin itself
        /// is created later on the plugin thread by CreateOnlineEditorInstance or
        /// CreateOfflineEditorInstance. Every other entry point needs the returned key, and locking
        /// this keeps the insert apart from the other dictionary writers that lock the same object.
        /// </summary>
        internal Guid RegisterDlxClient(IDeviceLogixClientInfo clientInfo)
        {
            lock (this)
            {
                var key = Guid.NewGuid();
                var pluginData = new PluginInstanceData();
                pluginData.ClientInfo = clientInfo;
                Plugins.Add(key, pluginData);
                return key;
            }
        }

        /// <summary>
        /// An unknown key is ignored. For a known key, an existing plugin is either queued in
        /// m_PluginsToRelease (editor open) or released on the plugin thread (editor closed), but
        /// only while that thread is alive. The entry is then emptied and removed in every case.
        /// </summary>
        internal void UnregisterDlxClient(Guid clientKey)
        {
            lock (this)
            {
                if (Plugins.ContainsKey(clientKey))
                {
                    if (Plugins[clientKey].Plugin.IsNotNull() && m_dlxEditorThread.IsNotNull() && m_dlxEditorThread.IsAlive)
                    {
                        IDlxPlugIn plugin = Plugins[clientKey].Plugin;
                        // While any editor is open, the release of this plugin is held back; the
                        // IsAnEditorLaunched setter posts it when the flag goes false.
                        if (IsAnEditorLaunched)
                        {
                            m_PluginsToRelease.Add(plugin);
                        }
                        else
                        {
                            // Posting runs ReleasePluginInstance on the plugin thread, the same
                            // thread on which Activator.CreateInstance made the object.
                            m_threadData.Context.Post(new Action<IDlxPlugIn>(ReleasePluginInstance), plugin);
                        }
                    }
                    // Clearing the fields before Remove empties this PluginInstanceData, so no
                    // other holder of the same object can still reach the plugin, event sink or
                    // client info through it.
                    Plugins[clientKey].Plugin = null;
                    Plugins[clientKey].CipEvents = null;
                    Plugins[clientKey].ClientInfo = null;
                    Plugins.Remove(clientKey);
                }
            }
        }

        /// <summary>
        /// The dictionary lives inside m_threadData, so after CleanupUnexpectedThreadTerminate
        /// swaps that object this property returns the new dictionary with the cloned entries.
        /// </summary>
        private Dictionary<Guid, PluginInstanceData> Plugins
        {
            get { return m_threadData.plugins; }
        }

        /// <summary>
        /// Set true by LaunchDeviceLogixEditor and false by SetNotifyEditorClosed or by any failed
        /// launch. The setter compares and stores under the lock, so setting the same value twice
        /// raises nothing. The event and the deferred releases run after the lock is released.
        /// </summary>
        public Boolean IsAnEditorLaunched
        {
            get { return m_isAnyEditorLaunched; }
            private set
            {
                lock (this)
                {
                    if (m_isAnyEditorLaunched == value)
                        return;

                    m_isAnyEditorLaunched = value;
                }
                // Handlers receive DlxOpenEventArgs carrying the new value, for example false once
                // the editor reports it has closed.
                m_globalEditorOpenEvent.Invoke(this, new DlxOpenEventArgs(value));
                // Deferred releases happen only on a change to false and only while the plugin
                // thread is alive. If the thread is gone, the list is left unchanged.
                if (!m_isAnyEditorLaunched && m_dlxEditorThread.IsNotNull() && m_dlxEditorThread.IsAlive)
                {
                    // Loop through and release the plugins that were held back while the editor was open
                    foreach (var iPlugin in m_PluginsToRelease)
                        m_threadData.Context.Post(new Action<IDlxPlugIn>(ReleasePluginInstance), iPlugin);
                    // Each posted delegate already captured its plugin reference, so clearing the
                    // list right after posting does not affect the queued releases.
                    m_PluginsToRelease.Clear();
                }
            }
        }

        /// <summary>
        /// Subscriptions are forwarded to m_globalEditorOpenEvent and fire only when
        /// IsAnEditorLaunched actually changes.
        /// </summary>
        public event EventHandler<DlxOpenEventArgs> GlobalEditorOpenChanged
        {
            add { m_globalEditorOpenEvent.Add(value); }
            remove { m_globalEditorOpenEvent.Remove(value); }
        }

        // This is called from the editor when it is closed so we aren;t assuming its 
        // still running when we check it.
        public void SetNotifyEditorClosed()
        {
            // Going through the setter also raises GlobalEditorOpenChanged and posts any releases
            // that were held back while the editor was open.
            IsAnEditorLaunched = false;
        }

        // **********************************
        // **** Thread operations
        // **********************************

        private static void DlxThread(object o)
        {
            if (logger.IsDebugEnabled) logger.Debug("DlxThread started");
            // The argument is the EditorThreadData that was current when StartDlxThread ran, so
            // this loop fills in that object's Context and signals that object's ResetEvent.
            var context = (EditorThreadData)o;
            // The cultures captured when the EditorThreadData was built are applied here, so
            // resource strings and number formatting on the plugin thread match the thread that
            // created that data.
            System.Threading.Thread.CurrentThread.CurrentCulture = context.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = context.CurrentUICulture;
            // The context is created on this thread, so every delegate posted to it runs here, one
            // at a time; the using block disposes it once the loop ends.
            using (context.Context = new PostableContext())
            {
                 // This must come after Context is assigned: StartDlxThread waits up to 5000 ms
                 // for this signal before any caller posts to Context.
                 context.ResetEvent.Set(); // We will now process our event queue.
                try
                {
                     // Runs the message loop until ExitThread is called on this context, as
                     // Dispose and CleanupUnexpectedThreadTerminate do.
                     System.Windows.Forms.Application.Run(context.Context);
                }
                catch (Exception e)
                {
                    if (logger.IsErrorEnabled) logger.Error("Unexpected DLX exception", e);
                    // Runs on the failing plugin thread itself and replaces m_threadData, so the
                    // next entry point that calls StartDlxThread builds a new thread.
                    DeviceLogixSingleton.Instance.CleanupUnexpectedThreadTerminate();
                }
                if (logger.IsDebugEnabled) logger.Debug("DlxThreadThread Exit");
            }
        }

        /// <summary>
        /// Rebuilds the shared state after the message loop died. Each entry's Plugin is set to
        /// null without being released, because the COM object is no longer usable. The entry is
        /// then shallow-cloned into a new EditorThreadData, so client keys, ClientInfo and
        /// CipEvents survive. The old context is told to exit and the old data is disposed; that
        /// release loop now finds only null plugins. The new data is installed last.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private void CleanupUnexpectedThreadTerminate()
        {

            // This new data captures the culture of the current thread, which is the plugin thread
            // running the cleanup; it received the same cultures earlier.
            var newThreadData = new EditorThreadData();

            foreach (KeyValuePair<Guid, PluginInstanceData> pair in Plugins)
            {
                // The COM object is gone, so do not take any chances in using it ever again
                if (pair.Value.Plugin.IsNotNull())
                {
                    pair.Value.Plugin = null;
                }
                // Clone copies references only, so the new entry shares ClientInfo and CipEvents
                // with the old one, and its Plugin is already null.
                newThreadData.plugins.Add(pair.Key, pair.Value.Clone());
            }

            // This should recreate the thread.

            if(m_threadData.Context != null)
            {
                // Ends the message loop if a context was ever created; a loop that has already
                // ended does not stop the steps below.
                m_threadData.Context.ExitThread();
            }

            m_threadData.Dispose();

            if (m_dlxEditorThread != null)
            {
                // Cleared without a Join, since this code runs on that very thread; StartDlxThread
                // will now create a fresh one.
                m_dlxEditorThread = null;
            }

            m_threadData.ResetEvent.Close();
            m_threadData.ResetEvent = null;
            // From here on, Plugins and Context refer to the new data; its Context stays null
            // until a new DlxThread assigns it.
            m_threadData = newThreadData;
        }

        /// <summary>
        /// Starts the plugin thread only if none is alive, so repeated calls are cheap. The lock
        /// lets at most one caller create the thread, and other callers wait until it is running.
        /// The caller gets NotSupportedException if the loop does not signal readiness within 5000
        /// ms.
        /// </summary>
        private void StartDlxThread()
        {
            lock (this)
            {
                if (!ReferenceEquals(m_dlxEditorThread, null) && m_dlxEditorThread.IsAlive) return;
                m_dlxEditorThread = new Thread(DlxThread);
                // ManagedThreadId is already assigned once the Thread object exists, so the name
                // carries the id before Start.
                m_dlxEditorThread.Name = "DeviceLogix Editor Plugin (ThreadId = " + m_dlxEditorThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture) + ")";
                // A background thread does not keep the process alive after the foreground threads
                // end.
                m_dlxEditorThread.IsBackground = true;
                // The apartment state has to be set before Start; STA is what COM single-threaded
                // objects and Windows Forms message loops need.
                m_dlxEditorThread.SetApartmentState(ApartmentState.STA);
                m_dlxEditorThread.Start(m_threadData);
                // ResetEvent is an AutoResetEvent, so this wait consumes the signal and each later
                // thread start waits for a new Set from its own DlxThread.
                if (!m_threadData.ResetEvent.WaitOne(5000))
                {
                    throw new NotSupportedException("Failed to create DeviceLogix plugin thread");
                }
            }
        }

        /// <summary>
        /// Stops the message loop, then disposes the thread data, which releases every plugin from
        /// the calling thread. It then waits a bounded time for the thread and clears it. The
        /// finalizer also calls this.
        /// </summary>
        public void Dispose()
        {
            if (m_threadData.Context != null)
            {
                m_threadData.Context.ExitThread();
            }
            m_threadData.Dispose();
            if (m_dlxEditorThread != null)
            {
                // Waits at most 1500 ms; the result is not checked, so Dispose carries on even if
                // the loop has not exited yet.
                m_dlxEditorThread.Join(1500);
                m_dlxEditorThread = null;
            }
            m_threadData.ResetEvent.Close();
            m_threadData.ResetEvent = null;
            // Keeps the finalizer from calling Dispose again.
            GC.SuppressFinalize(this);
        }

        // **********************************
        // **** Thread entrances
        // **********************************

        // These are the external entries into the DLX class

        // *** Upload DLX Capabilities

        public ResponseMessage<byte[]> UploadDeviceLogixCapabilities(Guid key)
        {
            // All synchronous entry points follow this pattern: start the thread, post the worker
            // with an interlock object, block on its event, and return its Response. WaitOne has
            // no timeout, so a caller on the plugin thread itself would block the very loop that
            // must run the worker; these methods are meant for other threads.
            StartDlxThread();

            var vp = new ValuePairClassWithData();
            vp.Key = key;
            // Each call gets its own ManualResetEvent, so concurrent callers wait only for their
            // own worker.
            vp.ResetEvent = new ManualResetEvent(false);
            m_threadData.Context.Post(new Action<ValuePairClassWithData>(UploadDeviceLogixCapabilites), vp);
            vp.ResetEvent.WaitOne();

            // The worker stores a Response on every path, whether success, error text or
            // ExceptionResult, before its finally sets the event.
            return vp.Response;

            // We present an synchronous interface to the outside world, so we wait for the 
            // response and the async around it.
        }

        // *** Launch the editor

        public void LaunchDeviceLogixEditor(Guid key, Response callback)
        {
            // Only one editor may be open across all clients. A second request is answered at once
            // with an error through the callback, on the caller's thread, without touching the
            // plugin thread.
            if (IsAnEditorLaunched)
            {
                callback(new ResponseMessage(null, new ResultInfo(new ResultInfoErrorText(Resources.CantLaunchDlxEditor_Header, Resources.EditorAlreadyOpen_Message)), DateTime.UtcNow));
                return;
            }
            // The flag is set before the thread starts or the work is posted, so from this point
            // UnregisterDlxClient defers releases. ThreadLaunchDeviceLogixEditor clears it again
            // on every failure path.
            IsAnEditorLaunched = true;
            StartDlxThread();
            // Returns without waiting; the result arrives later through the callback, invoked on
            // the plugin thread.
            m_threadData.Context.Post(new Action<Guid, Response>(ThreadLaunchDeviceLogixEditor), key, callback);
        }

        // *** Upload DLX Program

        public ResponseMessage<byte[]> GetDeviceLogixHlpData(Guid key, bool bDoUpload)
        {
            // Same blocking pattern as UploadDeviceLogixCapabilities; bDoUpload decides whether an
            // online plugin first reads the program from the device before it is saved.
            StartDlxThread();
            var vp = new ValuePairClassWithData();
            vp.Key = key;
            vp.ResetEvent = new ManualResetEvent(false);
            m_threadData.Context.Post(new Action<ValuePairClassWithData, bool>(GetDeviceLogixHlpData), vp, bDoUpload);
            vp.ResetEvent.WaitOne();
            return vp.Response;
        }

        // *** Get Padded Config Data

        public ResponseMessage<byte[]> GetPaddedConfigData(Guid key)
        {
            // Same blocking pattern; the worker fills Response with the padded configuration bytes
            // or with an error.
            StartDlxThread();
            var vp = new ValuePairClassWithData();
            vp.Key = key;
            vp.ResetEvent = new ManualResetEvent(false);
            m_threadData.Context.Post(new Action<ValuePairClassWithData>(GetPaddedConfigData), vp);
            vp.ResetEvent.WaitOne();
            return vp.Response;
        }

        // *** Compare to default

        public ResponseMessage<bool> CompareToDefault(Guid key)
        {
            // The worker returns the flag as BitConverter bytes inside a ResponseMessage<byte[]>.
            // It is decoded only on success; otherwise the result stays false and the worker's
            // ResultInfo is carried into the returned message.
            StartDlxThread();
            var vp = new ValuePairClassWithData();
            vp.Key = key;
            vp.ResetEvent = new ManualResetEvent(false);
            m_threadData.Context.Post(new Action<ValuePairClassWithData>(CompareToDefault), vp);
            vp.ResetEvent.WaitOne();
            var result = false;
            if (vp.Response.ResultInfo.IsSuccess)
            {
                // For example, true is encoded as the single byte 1, and ToBoolean reads any
                // nonzero byte at offset 0 as true.
                result = BitConverter.ToBoolean(vp.Response.ResponseData, 0);
            }
            return new ResponseMessage<bool>(vp.Response, result);
        }

        // *** CompareToTarget

        public ResponseMessage<CompareResult> CompareToTarget(Guid key, byte[] targetData)
        {
            // The generic interlock lets the worker store a typed ResponseMessage<CompareResult>
            // directly, so nothing has to be decoded here.
            StartDlxThread();

            var vp = new GenericInterlockClass<CompareResult>();
            vp.Key = key;
            vp.ResetEvent = new ManualResetEvent(false);
            m_threadData.Context.Post(new Action<GenericInterlockClass<CompareResult>, byte[]>(CompareToTarget), vp, targetData);
            vp.ResetEvent.WaitOne();
            return vp.Response;
        }

        // *** Download DLX Program

        public ResultInfo DownloadDeviceLogixHlpData(Guid key, byte[] hlpData)
        {
            // ValuePairClass carries only a ResultInfo, which is all a download reports.
            StartDlxThread();
            var vp = new ValuePairClass();
            vp.Key = key;
            vp.ResetEvent = new ManualResetEvent(false);
            m_threadData.Context.Post(new Action<ValuePairClass, byte[]>(DownloadDeviceLogixHlpData), vp, hlpData);
            vp.ResetEvent.WaitOne();
            return vp.Response;
        }

        // *** Close the editor

        internal ResultInfo CloseDeviceLogixEditor(Guid key)
        {
            if (m_dlxEditorThread.IsNull() || m_dlxEditorThread.IsAlive == false)
            {
                // if no thread, no editor, so no need to close
                return ResultInfo.GetSuccessResult();
            }


            var vp = new ValuePairClass();
            vp.Key = key;
            vp.ResetEvent = new ManualResetEvent(false);
            // UnloadDlxEditor runs on the plugin thread and does not touch IsAnEditorLaunched;
            // that flag changes only through SetNotifyEditorClosed or a failed launch.
            m_threadData.Context.Post(new Action<ValuePairClass>(UnloadDlxEditor), vp);
            vp.ResetEvent.WaitOne();
            return vp.Response;
        }

        // *** Verify Device Data

        public ResponseMessage<bool> VerifyEditorConfiguration(Guid key)
        {
            // With no live plugin thread there is no plugin to check, so the answer is true with a
            // success result and nothing is started.
            if (m_dlxEditorThread.IsNull() || m_dlxEditorThread.IsAlive == false)
            {
                return new ResponseMessage<bool>(true, DateTime.UtcNow);
            }
            var vp = new ValuePairClassWithData();
            vp.Key = key;
            vp.ResetEvent = new ManualResetEvent(false);
            m_threadData.Context.Post(new Action<ValuePairClassWithData>(VerifyEditorConfiguration), vp);
            vp.ResetEvent.WaitOne();
            bool result = false;
            if (vp.Response.ResultInfo.IsSuccess)
            {
                // Decoded as in CompareToDefault; a failure leaves the result false and keeps the
                // worker's error in the returned message.
                result = BitConverter.ToBoolean(vp.Response.ResponseData, 0);
            }

            return new ResponseMessage<bool>(vp.Response, result);
        }

        // **********************************
        // **** Thread operations
        // **********************************

        // ***************************
        // Actual plugins calls. These are thread bound, so we will only ever have one 
        // going at a time. 

        // One utility to reliably release the plugin through the posting system.

        private void ReleasePluginInstance(IDlxPlugIn plugin)
        {
            if (plugin.IsNull()) return; // Guards against m_PluginsToRelease trying to release it and then said plugin is released during thread termination
            // Runs on the plugin thread through Post. ReleaseComObject decrements only a real COM
            // object; a managed plugin is left to the garbage collector.
            ReleaseComObject(plugin);
        }

        // *** Upload DLX Capabilities

        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private void UploadDeviceLogixCapabilites(ValuePairClassWithData vp)
        {
            try
            {
                // The plugin doesn't need online/offline to retrieve the capabilities.

                ResultInfo resultInfo = CreateOnlineEditorInstance(vp.Key);

                // The creation error text is kept as detail beneath the capabilities header, so
                // the caller sees both failures.
                if (!resultInfo.IsSuccess)
                {
                    vp.Response =
                        new ResponseMessage<byte[]>(new ResultInfo(new ResultInfoErrorText(Resources.CantUploadDlxCapabilities_Header,
                            Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)));
                    return;
                }

                uint size;
                // Starting at Zero lets the finally free only a buffer the plugin actually handed
                // back.
                IntPtr buffer = IntPtr.Zero;
                try
                {
                    // The plugin returns a size and a pointer; the code treats the pointer as COM
                    // task memory that this side copies from and then frees.
                    var hResult = Plugins[vp.Key].Plugin.GetDeviceLogixCapabilitiesBlob(out size, out buffer);
                    if (hResult != HResult.s_OK)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(
                                new ResultInfo(new ResultInfoErrorText(Resources.CantUploadDlxCapabilities_Header,
                                    string.Format(Resources.ErrGetCapabilities_Message, hResult.ToString()))));
                        return;
                    }
                    // The size is cast to int for Marshal.Copy; for example, size 512 yields a
                    // 512-byte array copied from the start of the buffer.
                    var responseData = new byte[size];
                    Marshal.Copy(buffer, responseData, 0, (int)size);
                    vp.Response = new ResponseMessage<byte[]>(responseData, DateTime.UtcNow);

                }
                finally
                {
                    if (buffer != IntPtr.Zero)
                    {
                        // Freed on every path, including a failing HResult that still returned a
                        // pointer.
                        Marshal.FreeCoTaskMem(buffer);
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception, including a missing key, becomes an ExceptionResult, so the
                // caller always gets a response.
                vp.Response = new ResponseMessage<byte[]>(new ExceptionResult(e));
            }
            finally
            {
                // Setting the event in finally wakes the blocked caller even after an early return
                // or an exception; without it the caller would wait forever.
                vp.ResetEvent.Set();
            }
        }

        // *** Launch the editor

        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private void ThreadLaunchDeviceLogixEditor(Guid key, Response callback)
        {
            // Online clients get an online instance and an upload from the device under the
            // progress dialog; a failed upload is only logged and the editor still opens. Offline
            // clients get an offline instance loaded with their stored program data. The callback
            // is invoked on every path, and each failure clears IsAnEditorLaunched.
            try
            {
                ResultInfo resultInfo;
                HResult hResult;

                if (Plugins[key].ClientInfo.IsOnline)
                {
                    resultInfo = CreateOnlineEditorInstance(key);

                    if (!resultInfo.IsSuccess)
                    {
                        callback(new ResponseMessage(null,
                            new ResultInfo(new ResultInfoErrorText(Resources.CantLaunchDlxEditor_Header,
                                Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)), DateTime.UtcNow));
                        IsAnEditorLaunched = false;
                        return;
                    }


                    Plugins[key].ClientInfo.ProgressDialog.Show(IntPtr.Zero); // showing is OK, but this call will block
                    // until it is complete or cancelled
                    hResult = Plugins[key].Plugin.Upload();
                    // Hide runs only after Upload returns; if Upload throws, the catch below hides
                    // the dialog instead.
                    Plugins[key].ClientInfo.ProgressDialog.Hide();
                    if (hResult != HResult.s_OK)
                    {
                        if (logger.IsErrorEnabled) logger.Error("Dlx Upload failed - editor launch continued.");
                    }
                }
                else
                {
                    resultInfo = CreateOfflineEditorInstance(key);

                    if (!resultInfo.IsSuccess)
                    {
                        callback(new ResponseMessage(null,
                            new ResultInfo(new ResultInfoErrorText(Resources.CantLaunchDlxEditor_Header,
                                Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)),
                            DateTime.UtcNow));
                        IsAnEditorLaunched = false;
                        return;
                    }
                    // Null or empty client data loads nothing, and the editor opens with whatever
                    // the new or reused instance already holds.
                    LoadProgramDataFromClient(key, Plugins[key].ClientInfo.DeviceLogixHlpData);
                }

                // A non-OK result from StartEditor only clears the flag; the callback below
                // reports success either way.
                hResult = Plugins[key].Plugin.StartEditor();
                Plugins[key].Plugin.BringEditorToForeground();
                if (hResult != HResult.s_OK) // User may have canceled
                {
                    IsAnEditorLaunched = false;
                }
                callback(new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.UtcNow));
            }
            catch (Exception e)
            {
                // The dialog is hidden here because the exception may have come from Upload while
                // the dialog was shown.
                Plugins[key].ClientInfo.ProgressDialog.Hide();
                callback(new ResponseMessage(null, new ExceptionResult(e), DateTime.UtcNow));
                IsAnEditorLaunched = false;
            }
        }

        /// <summary>
        /// Writes the bytes into a new memory stream, rewinds it and has the plugin read them
        /// through IPersistStream.Load. It returns true when there is nothing to load or the load
        /// completed, and false only when the stream cannot be created. Exceptions pass to the
        /// calling worker, while the finally still releases the stream.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private bool LoadProgramDataFromClient(Guid key, byte[] programData)
        {
            // only if we have data to load
            if (ReferenceEquals(programData, null) || programData.Length == 0) return true;
            // The as-cast gives null if the plugin lacks IPersistStream; the Load call below would
            // then throw into the caller's catch.
            IPersistStream persistInterface = Plugins[key].Plugin as IPersistStream;
            IMfcStream istream = null;
            try
            {
                // A zero hGlobal with fDeleteOnRelease true makes ole32 allocate the memory itself
                // and free it when the stream is released.
                HResult hResult = (HResult)CreateStreamOnHGlobal(IntPtr.Zero, true, ref istream);
                if (hResult != HResult.s_OK)
                {
                    if (logger.IsErrorEnabled) logger.Error("Load HLP data into Stream failed.");
                    return false;
                }
                uint bytesWritten;
                istream.Write(programData, (uint)programData.Length, out bytesWritten);
                Int64 offset = 0;
                UInt64 newPosition;
                // Write leaves the position at the end, so without this rewind Load would find no
                // data to read.
                istream.Seek(offset, SeekOrigin.Begin, out newPosition);
                persistInterface.Load(istream);

            }
            finally
            {
                if (!ReferenceEquals(istream, null))
                {
                    ReleaseComObject(istream);
                }
            }
            return true;
        }

        /// <summary>
        /// Produces the plugin's program as bytes. It first makes sure an instance exists in the
        /// client's mode, optionally uploads from the device, then saves through IPersistStream
        /// into a memory stream and reads that stream back. Offline, nothing is loaded first, so
        /// the bytes are whatever the instance holds. On an exception the plugin is unloaded,
        /// released and dropped, so the next call builds a fresh instance.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private void GetDeviceLogixHlpData(ValuePairClassWithData vp, Boolean bDoUpload)
        {
            try
            {
                ResultInfo resultInfo = null;
                HResult hResult;

                if (Plugins[vp.Key].ClientInfo.IsOnline)
                {
                    resultInfo = CreateOnlineEditorInstance(vp.Key);

                    if (!resultInfo.IsSuccess)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(new ResultInfo(new ResultInfoErrorText(Resources.CantUploadDlxProgram_Header,
                                Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)));
                        return;
                    }

                    // When bDoUpload is false, the saved bytes reflect only what the online
                    // instance already holds.
                    if (bDoUpload)
                    {
                        Plugins[vp.Key].ClientInfo.ProgressDialog.Show(IntPtr.Zero);
                        hResult = Plugins[vp.Key].Plugin.Upload();
                        Plugins[vp.Key].ClientInfo.ProgressDialog.Hide();
                        if (hResult != HResult.s_OK)
                        {
                            vp.Response =
                                new ResponseMessage<byte[]>(
                                    new ResultInfo(new ResultInfoErrorText(Resources.CantUploadDlxProgram_Header,
                                        string.Format(Resources.ErrUploadProgram_Message, hResult.ToString()))));
                            return;
                        }
                    }
                }
                else
                {
                    resultInfo = CreateOfflineEditorInstance(vp.Key);
                    if (!resultInfo.IsSuccess)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header,
                                Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)));
                        return;
                    }
                }

                IPersistStream persistInterface = Plugins[vp.Key].Plugin as IPersistStream;

                IMfcStream istream = null;
                byte[] responseData;

                try
                {
                    hResult = (HResult)CreateStreamOnHGlobal(IntPtr.Zero, true, ref istream);
                    if (hResult != HResult.s_OK)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(
                                new ResultInfo(new ResultInfoErrorText(Resources.CantUploadDlxProgram_Header,
                                    Resources.FailedToCreateIMfcStreamInterface)));
                    }
                    persistInterface.Save(istream, 0);    // The boolean value isn't used in the implementation, but it needs to be specified
                    // Find the size of the stream and make a buffer to read it into:
                    Int64 offset = 0;
                    UInt64 size;
                    // Seeking to the end with offset 0 reports the stream length; for example, a
                    // 300-byte save gives size 300.
                    istream.Seek(offset, SeekOrigin.End, out size);

                    // Reset the stream back to the beginning:
                    UInt64 newPosition;
                    offset = 0;
                    // Reading starts from the rewound position 0; otherwise Read would start at
                    // the end and return nothing.
                    istream.Seek(offset, SeekOrigin.Begin, out newPosition);
                    UInt64 bufferSize = size;
                    byte[] streamBuffer = new byte[bufferSize];
                    uint bytesRead;
                    istream.Read(streamBuffer, (uint)bufferSize, out bytesRead);
                    responseData = new byte[bytesRead];
                    // The copy is trimmed to bytesRead; if Read returned 280 of 300 bytes, the
                    // response holds exactly 280.
                    Array.Copy(streamBuffer, responseData, bytesRead);
                }
                finally
                {
                    if (!ReferenceEquals(istream, null))
                    {
                        ReleaseComObject(istream);
                    }
                }
                vp.Response = new ResponseMessage<byte[]>(responseData, DateTime.UtcNow);
            }
            catch (Exception e)
            {
                Plugins[vp.Key].ClientInfo.ProgressDialog.Hide();
                // The instance is unloaded, released and set to null so the next call creates a
                // new one.
                Plugins[vp.Key].Plugin.UnloadEditor();
                ReleaseComObject(Plugins[vp.Key].Plugin);
                Plugins[vp.Key].Plugin = null;
                vp.Response = new ResponseMessage<byte[]>(new ExceptionResult(e));
            }
            finally
            {
                vp.ResetEvent.Set();
            }
        }

        // *** Get Padded Config Data

        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private void GetPaddedConfigData(ValuePairClassWithData vp)
        {
            // Online, the instance always uploads from the device before reading, with no flag to
            // skip it. Offline, the client's stored program data is loaded first. The padded
            // configuration then comes back as plugin-allocated task memory, copied and freed just
            // as the capabilities are.
            try
            {
                HResult hResult;
                ResultInfo resultInfo;

                if (Plugins[vp.Key].ClientInfo.IsOnline)
                {
                    resultInfo = CreateOnlineEditorInstance(vp.Key);

                    if (!resultInfo.IsSuccess)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header,
                                Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)));
                        return;
                    }

                    Plugins[vp.Key].ClientInfo.ProgressDialog.Show(IntPtr.Zero);
                    // the client (ufserver.dll) presumes that there is an editor up to get data from... 
                    hResult = Plugins[vp.Key].Plugin.Upload();
                    Plugins[vp.Key].ClientInfo.ProgressDialog.Hide();
                    if (hResult != HResult.s_OK)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(
                                new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header,
                                    string.Format(Resources.ErrUploadProgram_Message, hResult.ToString()))));
                        return;
                    }
                }
                else
                {
                    resultInfo = CreateOfflineEditorInstance(vp.Key);

                    if (!resultInfo.IsSuccess)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header,
                                Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)));
                        return;
                    }

                    // offline, we load what was marked
                    if (!LoadProgramDataFromClient(vp.Key, Plugins[vp.Key].ClientInfo.DeviceLogixHlpData))
                    {
                        // The failed load is reported with FailedToCreateDlxEditor_Message
                        // formatted with the name of s_Fail.
                        vp.Response =
                            new ResponseMessage<byte[]>(
                                new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header,
                                    string.Format(Resources.FailedToCreateDlxEditor_Message, HResult.s_Fail.ToString()))));
                        return;
                    }
                }

                uint size;
                IntPtr buffer = IntPtr.Zero;
                byte[] responseData;

                try
                {
                    // Same ownership as the capabilities blob: copied into a managed array, then
                    // freed in the finally.
                    hResult = Plugins[vp.Key].Plugin.GetPaddedConfigData(out size, out buffer);
                    if (hResult != HResult.s_OK)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(
                                new ResultInfo(new ResultInfoErrorText(Resources.DlxPluginErr_Header,
                                    string.Format(Resources.ErrGetPaddedConfig_Message, hResult.ToString()))));
                        return;
                    }
                    responseData = new byte[size];
                    Marshal.Copy(buffer, responseData, 0, (int)size);
                }
                finally
                {
                    if (buffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(buffer);
                    }
                }
                vp.Response = new ResponseMessage<byte[]>(responseData, DateTime.UtcNow);
            }
            catch (Exception e)
            {
                // Unlike GetDeviceLogixHlpData, this catch only hides the dialog; the plugin
                // instance stays registered and in use.
                Plugins[vp.Key].ClientInfo.ProgressDialog.Hide();
                vp.Response = new ResponseMessage<byte[]>(new ExceptionResult(e));
            }
            finally
            {
                vp.ResetEvent.Set();
            }
        }

        // *** Compare to default

        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private void CompareToDefault(ValuePairClassWithData vp)
        {
            // Online, the comparison uses whatever the instance holds, with no upload. Offline,
            // the client's stored data is loaded first. The boolean goes back as BitConverter
            // bytes for the public wrapper to decode.
            try
            {
                HResult hResult;
                ResultInfo resultInfo;
                if (Plugins[vp.Key].ClientInfo.IsOnline)
                {
                    resultInfo = CreateOnlineEditorInstance(vp.Key);

                    if (!resultInfo.IsSuccess)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header,
                                Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)));
                        return;
                    }
                }
                else
                {
                    resultInfo = CreateOfflineEditorInstance(vp.Key);

                    if (!resultInfo.IsSuccess)
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header,
                                Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)));
                        return;
                    }

                    // offline, we load what was marked
                    if (!LoadProgramDataFromClient(vp.Key, Plugins[vp.Key].ClientInfo.DeviceLogixHlpData))
                    {
                        vp.Response =
                            new ResponseMessage<byte[]>(
                                new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header,
                                    string.Format(Resources.FailedToCreateDlxEditor_Message, HResult.s_Fail.ToString()))));
                        return;
                    }
                }

                hResult = Plugins[vp.Key].Plugin.CompareDeviceConfigWithDefaultValue();
                bool result;
                // Only s_False maps to false. For example, s_OK gives true, s_False gives false,
                // and any error code also gives true.
                if (hResult == HResult.s_False)
                {
                    result = false;
                }
                else
                {
                    result = true; // Through the crack of doom testing i.e. when it don't play it don't matter
                }
                vp.Response = new ResponseMessage<byte[]>(BitConverter.GetBytes(result), DateTime.UtcNow);
            }
            catch (Exception e)
            {
                vp.Response = new ResponseMessage<byte[]>(new ExceptionResult(e));
            }
            finally
            {
                vp.ResetEvent.Set();
            }
        }

        // *** Compare to target

        private void CompareToTarget(GenericInterlockClass<CompareResult> vp, byte[] targetData)
        {
            // The compare result stays at its default unless a helper fills it. Online, targetData
            // is compared with the live device; offline, it is compared with the client's stored
            // program data. Either way the helper's ResultInfo, success or error, travels
            // alongside the compareResult value.
            CompareResult compareResult = default(CompareResult);
            try
            {
                if (Plugins[vp.Key].ClientInfo.IsOnline)
                {
                    ResultInfo resultInfo = CreateOnlineEditorInstance(vp.Key);

                    if (!resultInfo.IsSuccess)
                    {
                        vp.Response = new ResponseMessage<CompareResult>(new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header, Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)));
                        return;
                    }

                    resultInfo = CompareDlxDataWithOnline(vp.Key, targetData, ref compareResult);
                    vp.Response = new ResponseMessage<CompareResult>(null, resultInfo, compareResult, DateTime.UtcNow);

                }
                else
                {
                    ResultInfo resultInfo = CreateOfflineEditorInstance(vp.Key);
                    if (!resultInfo.IsSuccess)
                    {
                        vp.Response = new ResponseMessage<CompareResult>(new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header, Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage)));
                        return;
                    }

                    resultInfo = CompareDlxData(vp.Key, targetData, Plugins[vp.Key].ClientInfo.DeviceLogixHlpData, ref compareResult);
                    vp.Response = new ResponseMessage<CompareResult>(null, resultInfo, compareResult, DateTime.UtcNow);
                }
            }
            catch (Exception e)
            {
                vp.Response = new ResponseMessage<CompareResult>(new ExceptionResult(e));
            }
            finally
            {
                vp.ResetEvent.Set();
            }
        }

        /// <summary>
        /// Copies targetData into a memory stream, rewinds it and passes it as the first stream
        /// with a null second stream under CompareOnlineDeviceWithStream. The finally releases the
        /// stream on every path, early returns included. A null targetData throws on Length, and
        /// CompareToTarget's catch turns that into an ExceptionResult.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private ResultInfo CompareDlxDataWithOnline(Guid key, byte[] targetData, ref CompareResult compareResult)
        {
            IMfcStream sourceStream = null;
            try
            {
                HResult hResult = (HResult)CreateStreamOnHGlobal(IntPtr.Zero, true, ref sourceStream);
                if (hResult != HResult.s_OK)
                {
                    if (logger.IsErrorEnabled) logger.Error("Load HLP data into Stream failed.");
                    return new ResultInfo(new ResultInfoErrorText(Resources.CantCompareDlx_Header, string.Format(Resources.ErrLoadTargetDataIntoStream_Message, hResult.ToString())));
                }
                uint bytesWritten;
                sourceStream.Write(targetData, (uint)targetData.Length, out bytesWritten);
                Int64 offset = 0;
                UInt64 newPosition;
                // The stream must be rewound after Write so the plugin reads it from the first
                // byte.
                sourceStream.Seek(offset, SeekOrigin.Begin, out newPosition);
                hResult = Plugins[key].Plugin.CompareMultipleDeviceStream(sourceStream, null, CompareType.CompareOnlineDeviceWithStream, out compareResult);
                if (hResult != HResult.s_OK)
                {
                    return new ResultInfo(new ResultInfoErrorText(Resources.CantCompareDlx_Header,
                                string.Format(Resources.ErrCompareToOnline_Message, hResult.ToString())));
                }
            }
            finally
            {
                if (!ReferenceEquals(sourceStream, null))
                {
                    ReleaseComObject(sourceStream);
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Compares two in-memory streams under CompareTwoStreams: sourceStream is filled from
        /// targetData and destinationStream from sourceData, each rewound after writing. If the
        /// second stream cannot be created, the finally still releases the first. Null data throws
        /// on Length and reaches CompareToTarget's catch.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private ResultInfo CompareDlxData(Guid key, byte[] targetData, byte[] sourceData, ref CompareResult compareResult)
        {
            IMfcStream sourceStream = null;
            IMfcStream destinationStream = null;

            try
            {
                HResult hResult = (HResult)CreateStreamOnHGlobal(IntPtr.Zero, true, ref sourceStream);
                if (hResult != HResult.s_OK)
                {
                    if (logger.IsErrorEnabled) logger.Error("Load HLP data into Stream failed.");
                    return new ResultInfo(new ResultInfoErrorText(Resources.CantCompareDlx_Header, string.Format(Resources.ErrLoadTargetDataIntoStream_Message, hResult.ToString())));
                }
                uint bytesWritten;
                sourceStream.Write(targetData, (uint)targetData.Length, out bytesWritten);
                Int64 offset = 0;
                UInt64 newPosition;
                sourceStream.Seek(offset, SeekOrigin.Begin, out newPosition);
                hResult = (HResult)CreateStreamOnHGlobal(IntPtr.Zero, true, ref destinationStream);
                if (hResult != HResult.s_OK)
                {
                    if (logger.IsErrorEnabled) logger.Error("Load HLP data into Stream failed.");
                    return new ResultInfo(new ResultInfoErrorText(Resources.CantCompareDlx_Header, string.Format(Resources.ErrLoadSourceDataIntoStream_Message, hResult.ToString())));
                }
                destinationStream.Write(sourceData, (uint)sourceData.Length, out bytesWritten);
                offset = 0;
                destinationStream.Seek(offset, SeekOrigin.Begin, out newPosition);

                hResult = Plugins[key].Plugin.CompareMultipleDeviceStream(sourceStream, destinationStream, CompareType.CompareTwoStreams, out compareResult);
                if (hResult != HResult.s_OK)
                {
                    return new ResultInfo(new ResultInfoErrorText(Resources.CantCompareDlx_Header, string.Format(Resources.ErrCompareTwoSteams_Message, hResult.ToString())));
                }
            }
            finally
            {
                if (!ReferenceEquals(sourceStream, null))
                {
                    ReleaseComObject(sourceStream);
                }
                if (!ReferenceEquals(destinationStream, null))
                {
                    ReleaseComObject(destinationStream);
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        // *** Download DLX Program

        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private void DownloadDeviceLogixHlpData(ValuePairClass vp, byte[] hlpData)
        {
            // Always builds an online instance, whatever the client's IsOnline says, then loads
            // hlpData and downloads it outside the editor. With null or empty hlpData, the load
            // step succeeds without loading, so the instance's existing content is what gets
            // downloaded. Success is judged with Succeeded() rather than by comparing to s_OK.
            try
            {
                // Build the editor instance in online mode
                ResultInfo resultInfo = CreateOnlineEditorInstance(vp.Key);

                if (!resultInfo.IsSuccess)
                {
                    vp.Response =
                        new ResultInfo(new ResultInfoErrorText(Resources.CantDownloadDlxProgram_Header,
                            Resources.FailedToCreateDlxEditor_Message, resultInfo.ErrorMessage));
                    return;
                }

                // Now load the editor data in
                if (!LoadProgramDataFromClient(vp.Key, hlpData))
                {
                    vp.Response =
                        new ResultInfo(new ResultInfoErrorText(Resources.CantDownloadDlxProgram_Header,
                            string.Format(Resources.ErrLoadSourceDataIntoStream_Message, HResult.s_Fail.ToString())));
                    return;
                }

                HResult hResult = Plugins[vp.Key].Plugin.Download(DownloadType.DeviceDownloadOutsideEditor);
                if (!hResult.Succeeded())
                {
                    vp.Response =
                        new ResultInfo(new ResultInfoErrorText(Resources.CantDownloadDlxProgram_Header, string.Format(Resources.ErrDownloadProgram_Message, hResult.ToString())));
                    return;
                }
                vp.Response = ResultInfo.GetSuccessResult();
            }
            catch (Exception e)
            {
                vp.Response = new ExceptionResult(e);
            }
            finally
            {
                vp.ResetEvent.Set();
            }
        }

        // *** Close the editor

        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private void UnloadDlxEditor(ValuePairClass vp)
        {
            // Unloads the editor of this key's plugin but keeps the instance in the dictionary. If
            // there is no plugin, the call throws and the caller gets an ExceptionResult.
            try
            {
                HResult hResult = Plugins[vp.Key].Plugin.UnloadEditor();
                if (!hResult.Succeeded())
                {
                    vp.Response = new ResultInfo(new ResultInfoErrorText(Resources.DlxPluginErr_Header, string.Format(Resources.ErrUnloadEditor_Message, hResult.ToString())));
                    return;
                }
                vp.Response = ResultInfo.GetSuccessResult();
            }
            catch (Exception e)
            {
                vp.Response = new ExceptionResult(e);
            }
            finally
            {
                vp.ResetEvent.Set();
            }
        }

        // *** Verify Device Data

        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private void VerifyEditorConfiguration(ValuePairClassWithData vp)
        {
            // Only s_OK counts as able to commission; every other code gives false. No instance is
            // created here, so with no plugin the call throws and the public wrapper returns false
            // with the error.
            try
            {
                HResult hResult = Plugins[vp.Key].Plugin.VerifyConfig();
                bool canCommission = (hResult == HResult.s_OK ? true : false);
                vp.Response = new ResponseMessage<byte[]>(BitConverter.GetBytes(canCommission), DateTime.UtcNow);
            }
            catch (Exception e)
            {
                vp.Response = new ResponseMessage<byte[]>(new ExceptionResult(e));
            }
            finally
            {
                vp.ResetEvent.Set();
            }
        }


        /// <summary>
        /// Passes each field of the response to the client's CIP event sink, which only
        /// CreateOnlineEditorInstance stores. It runs on the plugin thread because
        /// SetMessageResponse posts it there.
        /// </summary>
        private void TransmitResponse(MessageResponseData responseData, Guid clientKey)
        {
            Plugins[clientKey].CipEvents.TransmitResponse(responseData.MessageId, responseData.Status,
                responseData.ResponseDataSize, responseData.ResponseData, responseData.CipGenErrCode, responseData.CipAddErrCode, responseData.ErrString);
        }

        /// <summary>
        /// Direct P/Invoke to ole32; on success the stream comes back through the ref parameter.
        /// </summary>
        [SecurityCritical]
        [DllImport("ole32.dll", EntryPoint = "CreateStreamOnHGlobal", CharSet = CharSet.Auto, SetLastError = false, ExactSpelling = true)]
        private static extern int CreateStreamOnHGlobalOle32(IntPtr hGlobal, bool fDeleteOnRelease, ref IMfcStream istream);

        /// <summary>
        /// ole32's stream on memory; where ole32 is missing (Mono on Linux) a managed memory stream.
        /// </summary>
        public static int CreateStreamOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, ref IMfcStream istream)
        {
            // ole32 is tried first; a DllNotFoundException means it is unavailable.
            try
            {
                return CreateStreamOnHGlobalOle32(hGlobal, fDeleteOnRelease, ref istream);
            }
            catch (DllNotFoundException)
            {
                // The managed stream is reported as S_OK; hGlobal and fDeleteOnRelease are not
                // used on this path.
                istream = new MemoryMfcStream();
                return (int)HResult.S_OK;
            }
        }

        /// <summary>
        /// The editor's COM class; where COM activation finds nothing, the editor's stand-in
        /// assembly (LongTermDeviceLogixPlugIn) is loaded by name.
        /// </summary>
        private static Type GetEditorType()
        {
            // GetTypeFromProgID with throwOnError false gives null when the ProgID is
            // unregistered. The Type.GetType fallback then throws if the named type cannot be
            // loaded either.
            Type editorType = null;
            try
            {
                editorType = Type.GetTypeFromProgID("LongTermDeviceLogixPlugIn.DLXPlugIn.1", false);
            }
            catch (NotImplementedException)
            {
                // Mono has no unmanaged activation.
            }
            return editorType ?? Type.GetType("LongTermDeviceLogixPlugIn.DLXPlugIn, LongTermDeviceLogixPlugIn", true);
        }

        /// <summary>
        /// Releases a COM object; a managed stream or editor needs no release.
        /// </summary>
        private static void ReleaseComObject(object o)
        {
            // Only runtime-callable wrappers are released, one reference per call; managed objects
            // pass through untouched.
            if (Marshal.IsComObject(o))
            {
                Marshal.ReleaseComObject(o);
            }
        }

        /// <summary>
        /// A missing key gives an error result rather than an exception. A reused plugin is just
        /// switched online, set to keep unverified data loaded, and given the client's read/write
        /// policy. A new plugin is created and stored under the lock, then configured outside it,
        /// and its comms event sink is saved for TransmitResponse. Any exception releases and
        /// clears the stored plugin, so the next call starts again from creation.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private ResultInfo CreateOnlineEditorInstance(Guid key)
        {
            IDlxPlugIn ret = null;
            try
            {
                if (!Plugins.ContainsKey(key))
                {
                    return new ResultInfo(new ResultInfoErrorText(Resources.DlxPluginErr_Header, Resources.NoPluginRegisteredForTheProvidedKey));
                }

                lock (this)
                {
                    if (Plugins[key].Plugin.IsNotNull())
                    {
                        // The reused path changes mode, unverified-data handling and access policy
                        // only; the site and event sink from the first creation stay in place.
                        Plugins[key].Plugin.SetOnlineMode(1, Plugins[key].ClientInfo.CommAccess);
                        Plugins[key].Plugin.SaveUnverifiedDataHandling(UnverifiedDataHandling.UNVERIFIED_DATA_NO_UNLOAD);
                        Plugins[key].Plugin.SetReadWriteMode(Plugins[key].ClientInfo.AllowWrites ? READWRITE_POLICY.POLICY_READWRITE : READWRITE_POLICY.POLICY_READONLY);
                        return ResultInfo.GetSuccessResult();
                    }

                    // A type found nowhere throws. The catch below turns that exception into an
                    // ExceptionResult.
                    Type classFactoryType = GetEditorType();
                    // If the created object does not implement IDlxPlugIn, ret is null; the next
                    // call then throws, the catch returns ExceptionResult, and nothing is stored
                    // to release.
                    ret = Activator.CreateInstance(classFactoryType) as IDlxPlugIn;
                    Plugins[key].Plugin = ret;
                }
                ret.ClientInsureConfigurationInSynch(0);
                ret.SaveUnverifiedDataHandling(UnverifiedDataHandling.UNVERIFIED_DATA_NO_UNLOAD);
                ret.SetCommAndNetworkOverride(1); // 1 = Multiple maintainers
                ret.SetReadWriteMode(Plugins[key].ClientInfo.AllowWrites ? READWRITE_POLICY.POLICY_READWRITE : READWRITE_POLICY.POLICY_READONLY);
                ret.DisableControlsOnReadOnly(1);

                // Register for the IXACommEvent_Send interface
                // The C++ code QI()s for the interface; that is redundant with the ConnectionPoint technique,
                // so GetCommsEventObject is called on the plugin instead
                IExmCipEvents cipEvents;
                ret.GetCommsEventObject(out cipEvents);
                // Stored here so that SetMessageResponse can later post replies to this client's
                // sink.
                Plugins[key].CipEvents = cipEvents;

                ret.SetOnlineMode(1, Plugins[key].ClientInfo.CommAccess);

                IObjectWithSite owsPlugIn = ret as IObjectWithSite;
                // The client's ClientSite is handed to the plugin through IObjectWithSite as the
                // last configuration step.
                owsPlugIn.SetSite(Plugins[key].ClientInfo.ClientSite);
            }
            catch (Exception e)
            {
                if (logger.IsErrorEnabled) logger.Error("Exception during CreateOnlineEditorInstance", e);
                // The key was checked at the top, so the lookup here finds the entry.
                if (Plugins[key].Plugin.IsNotNull())
                {
                    ReleaseComObject(Plugins[key].Plugin);
                    Plugins[key].Plugin = null;
                }
                return new ExceptionResult(e);
            }
            return ResultInfo.GetSuccessResult();
        }

        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes")] 
        private ResultInfo CreateOfflineEditorInstance(Guid key)
        {
            IDlxPlugIn ret = null;
            try
            {
                lock (this)
                {
                    if (Plugins[key].Plugin.IsNotNull())
                    {
                        Plugins[key].Plugin.SetOnlineMode(0, null); // off line needs the null
                        Plugins[key].Plugin.SaveUnverifiedDataHandling(UnverifiedDataHandling.UNVERIFIED_DATA_SAVE);
                        Plugins[key].Plugin.SetReadWriteMode(Plugins[key].ClientInfo.AllowWrites ? READWRITE_POLICY.POLICY_READWRITE : READWRITE_POLICY.POLICY_READONLY);
                        return ResultInfo.GetSuccessResult();
                    }
                    // If DeviceLogix Capabilities have not been loaded yet, then
                    // we need to show an error

                    if ((Plugins[key].ClientInfo.ClientSite.GetDeviceLogixCapabilitiesBlob(out uint s, out byte[] m) != HResult.s_OK) || (s == 0) || (m == null))
                    {
                        // Reached when the site call is not s_OK, reports size 0 or returns a null
                        // array; for example, s_OK with size 0 still lands here.
                        return new ResultInfo(new ResultInfoErrorText(Resources.CantLoadDlx_Header, null,
                            new[] { Resources.NoCapabilities_Message }, new[] { Resources.RecreateDatabase_Message }));
                    }

                    // The rest of the logic here is like the online case

                    Type classFactoryType = GetEditorType();
                    ret = Activator.CreateInstance(classFactoryType) as IDlxPlugIn;
                    Plugins[key].Plugin = ret;
                }


                // The same setup order as the online path, except there is no GetCommsEventObject
                // and the mode is set offline.
                ret.ClientInsureConfigurationInSynch(0);
                ret.SaveUnverifiedDataHandling(UnverifiedDataHandling.UNVERIFIED_DATA_SAVE);
                ret.SetCommAndNetworkOverride(1);
                ret.SetReadWriteMode(Plugins[key].ClientInfo.AllowWrites ? READWRITE_POLICY.POLICY_READWRITE : READWRITE_POLICY.POLICY_READONLY);
                ret.DisableControlsOnReadOnly(1);
                ret.SetOnlineMode(0, null);

                IObjectWithSite owsPlugIn = ret as IObjectWithSite;
                owsPlugIn.SetSite(Plugins[key].ClientInfo.ClientSite);
            }
            catch (Exception e)
            {
                if (logger.IsErrorEnabled) logger.Error("Exception during CreateOfflineEditorInstance", e);
                if (Plugins[key].Plugin.IsNotNull())
                {
                    ReleaseComObject(Plugins[key].Plugin);
                    Plugins[key].Plugin = null;
                }
                return new ExceptionResult(e);
            }
            return ResultInfo.GetSuccessResult();
        }

        // This is the only thread-independent processor
        public void SetMessageResponse(MessageResponseData responseData, Guid clientKey)
        {
            // Here we have to switch to the plugins thread.
            m_threadData.Context.Post(new Action<MessageResponseData, Guid>(TransmitResponse), responseData, clientKey);
        }

        // The background thread can modify the root list, so it's wrapped in its own
        // class.
        private class EditorThreadData : IDisposable
        {
            /// <summary>
            /// Set once by DlxThread after Context is assigned; as an AutoResetEvent, each wait in
            /// StartDlxThread consumes one signal.
            /// </summary>
            public AutoResetEvent ResetEvent = new AutoResetEvent(false);
            /// <summary>
            /// Keyed by the Guid from RegisterDlxClient. Register and Unregister write it under the
            /// singleton lock, and the workers read it on the plugin thread.
            /// </summary>
            public Dictionary<Guid, PluginInstanceData> plugins = new Dictionary<Guid, PluginInstanceData>();
            /// <summary>
            /// Null until DlxThread creates it on the plugin thread; everything posted to it runs
            /// inside that thread's message loop.
            /// </summary>
            public PostableContext Context;
            /// <summary>
            /// Captured on the thread that constructs this object and copied onto the plugin thread
            /// when DlxThread starts.
            /// </summary>
            public CultureInfo CurrentCulture = CultureInfo.CurrentCulture;
            public CultureInfo CurrentUICulture = CultureInfo.CurrentUICulture;

            /// <summary>
            /// Dispose(bool) is called only from here, always with true.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Closes ResetEvent and then releases each non-null plugin on the calling thread,
            /// setting it to null so that no later pass releases it twice.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    ResetEvent.Close();
                }

                // Release the plugin, which is the main thing we need to do.
                foreach (KeyValuePair<Guid, PluginInstanceData> pair in plugins)
                {
                    if (pair.Value.Plugin.IsNotNull())
                    {
                        ReleaseComObject(pair.Value.Plugin);
                        pair.Value.Plugin = null;
                    }
                }
            }
        }

        // The event piggybacks on the main plugin access.
        private class PluginInstanceData
        {
            /// <summary>
            /// Null until an editor instance is created, and set back to null after release or a
            /// failed creation.
            /// </summary>
            public IDlxPlugIn Plugin { get; set; }
            /// <summary>
            /// Filled only by online creation; offline entries keep whatever value they had before.
            /// </summary>
            public IExmCipEvents CipEvents { get; set; }
            public IDeviceLogixClientInfo ClientInfo { get; set; }

            /// <summary>
            /// A shallow copy; the clone shares the same plugin, event sink and client info
            /// references.
            /// </summary>
            public PluginInstanceData Clone()
            {
                return new PluginInstanceData { Plugin = Plugin, CipEvents = CipEvents, ClientInfo = ClientInfo };
            }
        }

        /// <summary>
        /// Interlock for workers that return bytes: the worker writes Response before setting
        /// ResetEvent, and the waiting entry point reads it only afterwards.
        /// </summary>
        private class ValuePairClassWithData
        {
            public ManualResetEvent ResetEvent { get; set; }

            public Guid Key { get; set; }

            public ResponseMessage<byte[]> Response { get; set; }
        }

        /// <summary>
        /// The same interlock for workers whose only result is a ResultInfo.
        /// </summary>
        private class ValuePairClass
        {
            public ManualResetEvent ResetEvent { get; set; }

            public Guid Key { get; set; }

            public ResultInfo Response { get; set; }
        }

        /// <summary>
        /// The same interlock with a typed payload, as CompareToTarget uses with CompareResult.
        /// </summary>
        private class GenericInterlockClass<TData>
        {
            public ManualResetEvent ResetEvent { get; set; }

            public Guid Key { get; set; }

            public ResponseMessage<TData> Response { get; set; }
        }
    }
}
