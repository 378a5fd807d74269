using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using My.Resources;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.DataModel.Storage;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.DataModel
{
    internal class ManageConnection : IManageConnection
    {
        static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ManageConnection));

        Task m_reconnectTask;

        /// <summary>
        /// Defines if the node is currently verifying
        /// </summary>
        internal bool IsVerifyingNode;

        /// <summary>
        /// Task that runs the reconnect attempts
        /// </summary>
        public Task ReconnectTask
        {
            [DebuggerStepThrough]
            get { return m_reconnectTask; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">Node to manage conn for</param>
        public ManageConnection(Node node)
        {
            ReloadOptions = ForceReloadOptions.None;
            Node = node;
            // One task object is built here and reused for every reconnect attempt on this node.
            m_reconnectTask = new TaskIndependent( ReconnectNode, null, null, null );
            // Status events are sent on through ThreadInvoker so the handler runs through the same
            // invoker path as the call in InitiateReconnectIfNeeded.
            Translator.TranslatorStatusChanged +=
                ( sender, e ) =>
                    ThreadInvoker.BeginInvoke(
                        new EventHandler<TranslatorStatusEventArgs>( Translator_TranslatorStatusChanged ),
                        sender, e );
            InitiateReconnectIfNeeded();
        }

        /// <summary>
        /// Simple initiation of reconnect if the node is not online.  Used after initial load complete and old connected
        /// node is closed.
        /// </summary>
        public void InitiateReconnectIfNeeded()
        {
            // A status event is made from the current connection state, so a node that is already
            // invalid starts reconnecting without waiting for a change.
            ThreadInvoker.BeginInvoke(
                new EventHandler<TranslatorStatusEventArgs>( Translator_TranslatorStatusChanged ),
                null,
                new TranslatorStatusEventArgs( Node.Connection, Translator.IsValidConnection( Node.Connection ) ? TranslatorStatus.Good : TranslatorStatus.Error ) );
        }

        /// <summary>
        /// Forces a reconnect to be initiated
        /// </summary>
        public void ForceReconnect()
        {
            // Reports the connection as failed; the status change that follows is what starts the
            // reconnect.
            Translator.SetConnectionError( Node.Connection );
        }

        /// <summary>
        /// Event handler for when a translator state changes.  It uses the event to initiate a retry
        /// if needed.
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">The state of the link</param>
        void Translator_TranslatorStatusChanged(object sender, TranslatorStatusEventArgs e)
        {
            ConnectionInfo connSave;
            // The checks and setting Reconnecting happen under one lock, so two status events
            // cannot both start a reconnect.
            lock (this)
            {
                // Captures status while we can for the reconnect
                connSave = Node.SavedConnection.LastConnection;

                // A reconnect starts only for an error on this node's own connection when it is
                // not verifying, is not disposed, loaded successfully, has no child cache, and its
                // saved path still matches; no node in the chain may already be reconnecting.
                if (!ReferenceEquals(e.Connection, Node.Connection) ||
                    e.Status == TranslatorStatus.Good ||
                    IsVerifyingNode ||
                    Node.IsDisposed ||
                    ((Node.TotalInitResult.InitAmount != InitializedAmount.Succeeded &&
                      Node.TotalInitResult.InitAmount != InitializedAmount.Disposed) ||
                     OverallReconnecting ||
                     ReferenceEquals(connSave, null) ||
                     (connSave.ConnectionPath != Node.Connection.ConnectionPath) ||
                     !ReferenceEquals(Node.ChildCache, null) ||
                     Node.Connection.IsDisposed))
                    return;

                Reconnecting = true;
                m_reconnectTask.TaskData.ProgressTask.UpdateCompletion(0, string.Empty);
            }

            // The task runs outside the lock so that status events arriving during the reconnect
            // are not blocked.
            try
            {
                m_reconnectTask.Image = Node.LargeImage;
                m_reconnectTask.Title = string.Format(Resources.ReconnectTitle, 
                                                  Node.Connection is IConnectionDisplay ? ((IConnectionDisplay) Node.Connection).ConnectionPathDisplay : Node.Connection.ConnectionPath);

                m_reconnectTask.Run();
            }
            finally
            {
                // Reconnecting is cleared in finally so that a throwing Run does not block all
                // future reconnects.
                lock (this)
                {
                    Reconnecting = false;
                }
            }
        }

        /// <summary>
        /// Is called from the ManageConnection backgroudnworker when
        /// attempting to reconnect the main node (can't be called from a child reconnect because it
        /// recursively calls itself, to the bottom of the cache).
        /// </summary>
        /// <param name="taskData"></param>
        /// <returns></returns>
        private ResponseMessage ReconnectNode(LongTaskData taskData)
        {
            // A few reasons for the reconnect
            if (ReferenceEquals(Node.SavedConnection, null))
            {
                logger.Warn("Attempted to reconnect when no saved connection exists");
                return new ResponseMessage(taskData.UserToken, new ResultInfo(new ResultInfoErrorText(Resources.CantReconnect_Header, Resources.CantReconnect_Message)), DateTime.UtcNow);
            }

            // A clone is used so that creating the new node cannot change the saved connection.
            ConnectionInfo connSave = Node.SavedConnection.LastConnection.Clone();

            ResultInfo result;
            bool delaySucceeded = false;
            // Until the delay deadline passes, the delay function is polled; a success here means
            // the reload options are applied.
            while (m_delayUntil > DateTime.UtcNow)
            {
                try
                {
                    result = m_delayFunc();
                }
                catch (Exception exceptErr)
                {
                    result = new ExceptionResult(exceptErr);
                }
                if (result.IsSuccess)
                {
                    delaySucceeded = true;
                    break;
                }
                // Sleep(0) only yields the thread, so the loop stays busy until success or the
                // deadline.
                System.Threading.Thread.Sleep(0);
            }

            result = ResultInfo.GetSuccessResult();
            ReconnectType reconnected = ReconnectType.ExactMatch;
            ForceReloadOptions reload = ForceReloadOptions.None;
            // Reload options apply only when the delay function succeeded; otherwise nothing is
            // forced to reload.
            if (delaySucceeded)
                reload = ReloadOptions;

            bool finished = false;
            // Retries until it succeeds, the node is disposed, the task is canceled, or the status
            // is Unknown or Canceled; any other status keeps it looping.
            while (!finished)
            {
                if (Node.IsDisposed)
                {
                    reconnected = ReconnectType.ReconnectAborted;
                    result = ResultInfo.GetCanceledResult();
                    break;
                }
                if (taskData.ProgressTask.Cancel)
                {
                    reconnected = ReconnectType.ReconnectAborted;
                    result = ResultInfo.GetCanceledResult();
                    break;
                }
                try
                {
                    taskData.ProgressTask.UpdateCompletion(0, string.Empty);

                    Node.Connection.TestConnection();
                    switch (Node.Connection.Status.Status)
                    {
                        case StatusConnection.Unknown:
                            result = ResultInfo.GetCanceledResult();
                            finished = true;
                            break;
                        case StatusConnection.Success:
                            ResponseMessage<INode> node = connSave.CreateNode(taskData, null, reload, true);
                            // A failed node creation is treated as the device not being ready yet
                            // and is tried again.
                            if (!node.ResultInfo.IsSuccess)
                                continue;

                            // The temporary node is disposed after its configuration has been
                            // copied into this node.
                            using (node.ResponseData)
                            {
                                reconnected = ((Node) Node).GetNodeCompatibility(node.ResponseData);
                                if (!Translator.IsValidConnection(node.ResponseData.Connection) ||
                                    !node.ResponseData.TotalInitResult.IsSuccess)
                                    continue;

                                if (reconnected == ReconnectType.ReconnectAborted)
                                {
                                    result = ResultInfo.GetCanceledResult();
                                    finished = true;
                                    break;
                                }
                                else if (reconnected != ReconnectType.ExactMatch &&
                                         reconnected != ReconnectType.ModuleChanged)
                                {
                                    result =
                                        new ResultInfo(new ResultInfoErrorText(Resources.CantReconnect_Header,
                                                                               Resources.CantReconnect_Bad_Message));
                                    finished = true;
                                    break;
                                }
                                // The temporary node takes the original saved connection so that
                                // filling the configuration keeps this node's saved connection.
                                node.ResponseData.SavedConnection.LastConnection = Node.SavedConnection.LastConnection;
                                result = ((Node) Node).FillConfigData((Node) node.ResponseData, LoadConfigOptions.LoadNodeConfiguration, true);
                            }
                            if (!result.IsSuccess)
                            {
                                if (logger.IsWarnEnabled)
                                    logger.Warn(result);
                                // After a failed fill, the connection is flagged as errored again
                                // before the next try.
                                Translator.SetConnectionError( Node.Connection );
                                continue;
                            }

                            // We check to see if this node is still ok and continue
                            if (!Translator.IsValidConnection(Node.Connection) || !Node.TotalInitResult.IsSuccess)
                            {
                                Translator.SetConnectionError( Node.Connection );
                                continue;
                            }
                            finished = true;
                            break;
                        default:
                            // Hasn't gotten back up yet ... stay in loop
                            continue;
                    }
                }
                catch (Exception exceptErr)
                {
                    // Error the device is probably disconnected
                    logger.Error("Error reconnecting - ignoring", exceptErr);
                    continue;
                }
            }

            // ReconnectReply clears the result unless the match was exact or a module changed.
            ReconnectReply response = new ReconnectReply(Node, reconnected, result);

            try
            {
                // Listener errors are logged, not thrown, so the task still returns its reply.
                m_reconnectFinishing.Invoke(this, response);
            }
            catch (Exception err)
            {
                logger.Error("Got error informing that reconnect has completed.", err);
            }

            return new ResponseMessage(taskData.UserToken, response.Reply, DateTime.UtcNow);
        }

        /// <summary>
        /// Access to the node
        /// </summary>
        public INode Node { get; private set; }

        /// <summary>
        /// A weak event, so subscribers can still be collected after this manager stops being used.
        /// </summary>
        readonly WeakEvent<ReconnectReply> m_reconnectFinishing = new WeakEvent<ReconnectReply>();
        /// <summary>
        /// This event is called at the end of a reconnect attempt. It will be called if the attempt succeeds or fails.
        /// The event is signaled when the attempt is complete. It is called from within the Reconnect thread,
        /// you should use a BeginInvoke or RunOnMainForm to display any message about the results of the reconnect attempt.
        /// 
        /// Warning:  If you assign to this event with a DelayIteration and it fails, before the DelayIteration triggers, then
        /// the Reconnect task will be assumed completed and the background worker thread will end.
        /// 
        /// Stacktrace: Reconnect task or user function --> Node.Translator_TranslatorStatusChanged --> Optionally - Node.DelayReconnectUntilSuccess
        /// </summary>
        public event EventHandler<ReconnectReply> ReconnectFinishing
        {
            [DebuggerStepThrough]
            add { m_reconnectFinishing.Add( value ); }
            [DebuggerStepThrough]
            remove { m_reconnectFinishing.Remove( value ); }
        }

        /// <summary>
        /// Indicates the connection is currently being reconnected - attempting to connect again
        /// </summary>
        public bool Reconnecting { get; private set; }

        DateTime m_delayUntil = DateTime.MinValue;
        Func<ResultInfo> m_delayFunc;
        /// <summary>
        /// This method causes the given task to be called until it returns a success or the maximum delay passes.
        /// The method will be called in the context of a thread.
        /// </summary>
        /// <param name="toCall"></param>
        public void DelayReconnectUntilSuccess(Func<ResultInfo> toCall, TimeSpan maxDelay)
        {
            if (maxDelay < TimeSpan.Zero)
                throw new ArgumentException("Cannot have delay of less than 0.");
            if (toCall == null)
                throw new ArgumentNullException("toCall", "method must be provided");
            // A later call replaces the earlier delay and function; a zero delay means the
            // function is never polled.
            m_delayUntil = DateTime.UtcNow + maxDelay;
            m_delayFunc = toCall;
        }

        /// <summary>
        /// Indicates if any node is reconnecting in the cache (this node, above, or below)
        /// </summary>
        internal bool OverallReconnecting
        {
            get 
            {
                // Check the ones above
                INode ptr = Node;
                // Walks the child caches starting with this node, so this node's own flag is
                // checked too.
                while (!ReferenceEquals(ptr, null))
                {
                    if (ptr.ManageConnection.Reconnecting)
                        return true;
                    ptr = ptr.ChildCache;
                }

                //Check ones below
                ptr = Node.BaseCache;
                while (!ReferenceEquals(ptr, null))
                {
                    if (ptr.ManageConnection.Reconnecting)
                        return true;
                    ptr = ptr.BaseCache;
                }

                return false;
            }
        }

        /// <summary>
        /// This function is meant to be assigned to the ReconnectFinishing event. It will post a message (in the reply)
        /// saying the device needs an update if there is any chance the device configuration doesn't match.
        /// </summary>
        /// <param name="sender">Connection</param>
        /// <param name="e">Reconnect reply</param>
        public void ReconnectFinishing_ExactNeeded(object sender, ReconnectReply e)
        {
            // Anything short of an exact match replaces the reply with the device-changed message
            // and its causes and solution.
            if (e.ReconnectedType != ReconnectType.ExactMatch)
            {
                ResultInfo result = new ResultInfo( new ResultInfoErrorText(Resources.DeviceChanged_Header,
                                                     Resources.DeviceChanged_UploadMessage, new string[]{ Resources.DeviceChanged_Cause1,
                                                             Resources.DeviceChanged_Cause2}, new string[]{ Resources.DeviceChanged_Solution1} ) );
                e.Reply = result;
            }
        }

        /// <summary>
        /// Dictates what forcing of unknown data should be done from the module upon
        /// download and upload.
        /// </summary>
        public ForceReloadOptions ReloadOptions { get; set; }
    }

    /// <summary>
    /// Primarily contains the IAsyncResult extension of ResultInfo.  It will
    /// also inform you what type of match you got.  The overall result info will
    /// have to be parsed to determine what types of exceptions and errors, etc. were generated.
    /// </summary>
    [DebuggerStepThrough()]
    public class ReconnectReply : ReplyResponseMessage
    {
        /// <summary>
        /// The node that is broadcasting these results
        /// </summary>
        public INode Node { get; private set; }

        /// <summary>
        /// This is the type of reconnection made. Use this in the
        /// ReconnectFinishing handler to determine if you can use the new connection or not.
        /// </summary>
        public ReconnectType ReconnectedType { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">The node that is broadcasting these results</param>
        /// <param name="reconnectType">The reconnect type</param>
        /// <param name="result">The results from the reconnect attempt</param>
        public ReconnectReply(INode node, ReconnectType reconnectType, ResultInfo result) : 
            base( null, result, DateTime.UtcNow )
        {
            Node = node;
            ReconnectedType = reconnectType;
            // For any result other than an exact match or a module change, the result is replaced
            // with an empty error-text result.
            if (ReconnectedType != ReconnectType.ModuleChanged && ReconnectedType != ReconnectType.ExactMatch)
                ResultInfo = new ResultInfo(new ResultInfoErrorText()); // Reset from above
        }
    }
}
