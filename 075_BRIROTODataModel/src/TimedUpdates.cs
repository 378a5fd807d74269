using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.DirectUpdates;
using ElnoVan;
using System.Threading;
using ElnoVan.Interfaces;
using Timer = ElnoVan.Timer;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// TimedUpdates provides automatic updates to the value in a particular interval.
    /// </summary>
    /// <preliminary/>
    public sealed partial class TimedUpdates : IDisposable
    {
        /// <summary>
        /// Guards the static connection table shared by every instance; readers and writers of it
        /// go through this lock, including the single updating thread.
        /// </summary>
        private static ReaderWriterLockSlim s_3_allConnectionListLock = new ReaderWriterLockSlim();

        #region Construction and Destruction
        /// <summary>
        /// Initializes a new instance of the TimedUpdates class.
        /// </summary>
        public TimedUpdates()
        {
            // Create the queued callbacks
            m_sendUpdateDel_0 = SendUpdate_0;

            // Create the update collections
            m_listenUpdates_0 = new ListenUpdateCollection(this);
            // Both collections are built before any status or timer exists, so nothing can be
            // added while the instance is half built.
            m_readUpdates_0 = new ReadUpdateCollection(this);

            // Set stopped first, so that we don't treat creation as start
            m_updateStatus_2 = UpdateStatus.None;

            // Create the invalidation timer stopped; it is set going when the updates start.
            m_invalidationTimer_2 = new Timer(InvalidateTimerCallback_1, new WeakReference(this),
                new TimeSpan(0, 0, 0, 0, -1), new TimeSpan(0, 0, 0, 0, -1));

            // We explicitly set the dispose value, just in case this constructor is called internally.
            IsDisposed = false;
        }

        /// <summary>
        /// Initializes a new instance of the TimedUpdates class that updates at the given interval.
        /// </summary>
        /// <param name="updateInterval">The interval between updates.</param>
        public TimedUpdates(TimeSpan updateInterval) : this()
        {
            UpdateInterval = updateInterval;
        }

        /// <summary>
        /// Initializes a new instance of the TimedUpdates class.
        /// </summary>
        /// <param name="updateInterval">The interval between updates.</param>
        /// <param name="updatePriority">The priority of the updates.</param>
        /// <param name="dataInvalidation">How the times are validated between updates.</param>
        /// <param name="callbackData">Which values get pushed out from the updates.</param>
        /// <param name="callbackFrequency">How often updates are offered.</param>
        public TimedUpdates(TimeSpan updateInterval, MessagePriority updatePriority, DataInvalidation dataInvalidation,
            CallbackData callbackData, CallbackFrequency callbackFrequency) : this()
        {
            UpdateInterval = updateInterval;
            MessagePriority = updatePriority;
            DataInvalidation = dataInvalidation;
            CallbackData = callbackData;
            CallbackFrequency = callbackFrequency;
        }

        /// <summary>
        /// Initializes a new instance of the TimedUpdates class.
        /// </summary>
        /// <param name="updateInterval">The interval between updates.</param>
        /// <param name="updatePriority">The priority of the updates.</param>
        /// <param name="dataInvalidation">How the times are validated between updates.</param>
        /// <param name="callbackData">Which values get pushed out from the updates.</param>
        /// <param name="callbackFrequency">How often updates are offered.</param>
        /// <param name="sendFailedUpdates">Should the event handler get failed updates?</param>
        public TimedUpdates(TimeSpan updateInterval, MessagePriority updatePriority, DataInvalidation dataInvalidation,
            CallbackData callbackData, CallbackFrequency callbackFrequency, bool sendFailedUpdates) : this()
        {
            UpdateInterval = updateInterval;
            MessagePriority = updatePriority;
            DataInvalidation = dataInvalidation;
            CallbackData = callbackData;
            CallbackFrequency = callbackFrequency;
            SendFailedUpdates = sendFailedUpdates;
        }

        /// <summary>
        /// Used by members that must not run after Dispose; StopUpdates instead returns false on a
        /// disposed instance.
        /// </summary>
        internal void CheckDisposed_0()
        {
            if (IsDisposed) throw new ObjectDisposedException("TimedUpdates");
        }

        /// <summary>
        /// Gets whether the instance has been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose_2(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs without disposing, so the timer is left alone and only the collections are cleared
        /// and the status reset.
        /// </summary>
        ~TimedUpdates()
        {
            // Bail out if the app is shutting down -- this causes leaky problems.
            if (Environment.HasShutdownStarted) return;
            Dispose_2(false);
        }

        /// <summary>
        /// Idempotent under the local lock: a second call, or the finalizer after Dispose, returns
        /// at the IsDisposed check.
        /// </summary>
        private void Dispose_2(bool disposing)
        {
            lock (m_2_localLock)
            {
                if (IsDisposed) return;

                // Stop updating
                m_readUpdates_0.Clear();
                m_listenUpdates_0.Clear();

                // The timer is only touched on an explicit Dispose; from the finalizer it may
                // already have been collected.
                if (disposing)
                    m_invalidationTimer_2.Change(ThreadInvoker.InfiniteTimeout, ThreadInvoker.InfiniteTimeout);

                IsDisposed = true;
                m_updateStatus_2 = UpdateStatus.None;
            }
        }

        #endregion

        #region StartStop

        /// <summary>
        /// Starts the timed updates.
        /// </summary>
        /// <returns>false if an update is already running; otherwise true.</returns>
        public bool StartUpdates()
        {
            lock (m_2_localLock)
            {
                CheckDisposed_0();

                // Uses the combined status, but only the InstanceStarted bit decides whether a
                // start is repeated.
                if ((UpdateStatus & UpdateStatus.InstanceStarted) == UpdateStatus.InstanceStarted) return false;

                m_updateStatus_2 |= UpdateStatus.InstanceStarted;

                // Reset collected updates
                m_readUpdates_0.ResetCollectedUpdates_2();
                m_listenUpdates_0.ResetCollectedUpdates_2();
                // A new start always opens an interval that accepts updates, whatever the callback
                // frequency.
                Update_AcceptingUpdates_2(true);
            }

            // Will set timers going!
            UpdateInvalidationInterval_2();
            return true;
        }

        /// <summary>
        /// Stops the timed updates.
        /// </summary>
        /// <returns>false if an update is not running; otherwise true.</returns>
        public bool StopUpdates()
        {
            lock (m_2_localLock)
            {
                if (IsDisposed) return false;

                if ((m_updateStatus_2 & UpdateStatus.InstanceStarted) != UpdateStatus.InstanceStarted) return false;

                m_updateStatus_2 &= ~UpdateStatus.InstanceStarted;

                // With InstanceStarted cleared this stops the invalidation timer rather than
                // restarting it.
                UpdateInvalidationInterval_2();
            }
            return true;
        }

        /// <summary>
        /// Reference-counts each connection per instance, so several values on one connection share
        /// one ConnectionInfo entry.
        /// </summary>
        private void RegisterConnection_2(IConnection connection)
        {
            lock (m_2_localLock)
            {
                ValuePair<ConnectionInfo, int> info;

                if (!m_connections_2.TryGetValue(connection, out info))
                {
                    info = new ValuePair<ConnectionInfo, int>(CentralUpdate.GetConnectionInfo_3(connection), 0);
                }

                // The count goes up by one on every registration; a new entry starts at 0 and so
                // ends at 1.
                m_connections_2[connection] = new ValuePair<ConnectionInfo, int>(info.Value1, info.Value2 + 1);
            }
        }

        private void UnregisterConnection_2(IConnection connection)
        {
            lock (m_2_localLock)
            {
                ValuePair<ConnectionInfo, int> info;

                if (!m_connections_2.TryGetValue(connection, out info)) return;

                // Removes the entry only when the last value on that connection is unregistered.
                if (info.Value2 == 1)
                {
                    m_connections_2.Remove(connection);
                }
                else
                {
                    m_connections_2[connection] = new ValuePair<ConnectionInfo, int>(info.Value1, info.Value2 - 1);
                }
            }
        }

        /// <summary>
        /// With startingInterval false under AtRate, updates are accepted only while some item in
        /// either collection is still not updated.
        /// </summary>
        private void Update_AcceptingUpdates_2(bool startingInterval)
        {
            lock (m_2_localLock)
            {
                if ((m_updateStatus_2 & UpdateStatus.InstanceStarted) != UpdateStatus.InstanceStarted)
                    m_acceptingUpdates_2 = false;
                else if (startingInterval)
                    m_acceptingUpdates_2 = true;
                else if (CallbackFrequency == CallbackFrequency.ASAP)
                    m_acceptingUpdates_2 = true;
                else
                    m_acceptingUpdates_2 = !m_readUpdates_0.AllItemsUpdated_2 || !m_listenUpdates_0.AllItemsUpdated_2;
            }
        }

        #endregion

        #region Updates

        /// <summary>
        /// Gets the <see cref="UpdateStatus">status</see> of automatic updates for the current instance of TimedUpdates.
        /// </summary>
        /// <seealso cref="StartUpdates">StartUpdates</seealso>
        /// <seealso cref="StopUpdates">StopUpdates</seealso>
        public UpdateStatus UpdateStatus
        {
            [DebuggerStepThrough]
            get
            {
                lock (m_2_localLock)
                {
                    lock (s_6_staticLock)
                    {
                        // Bit 2 of the status is computed rather than stored: it is set only while
                        // no global Pause is outstanding.
                        return (UpdateStatus)((uint)m_updateStatus_2 | (s_allUpdatesPauseCount_6 == 0 ? 2 : 0));
                    }
                }
            }
        }

        public UpdateCollection<IChangingValue> ListenUpdates
        {
            [DebuggerStepThrough]
            get { return m_listenUpdates_0; }
        }

        public UpdateCollection<IReadableValue> ReadUpdates
        {
            [DebuggerStepThrough]
            get { return m_readUpdates_0; }
        }

        /// <summary>
        /// The connection is registered before the read is registered on its ConnectionInfo,
        /// because the lookup m_connections_2[connection] needs the entry to exist.
        /// </summary>
        internal void UpdateItemAdded_2(object updateCollection, IChangingValue item)
        {
            lock (m_2_localLock)
            {
                IConnection connection = item.EventSource.Connection;
                RegisterConnection_2(connection);

                EventSourceTracker.RegisterRead_7(item, this);

                if (ReferenceEquals(updateCollection, m_readUpdates_0))
                {
                    IReadableValue readVal = (IReadableValue)item;
                    m_connections_2[connection].Value1.RegisterRead_5(readVal);
                    if (m_acceptingUpdates_2)
                    {
                        if (s_loggerDebug_0) s_logger_0.Debug("Invalidating via Added: " + item);
                        // An item added mid-interval is queued for a read at once instead of
                        // waiting for the next tick.
                        InvalidateItem_2Unlocked(readVal);
                    }
                }
            }
        }

        /// <summary>
        /// Reverse order of UpdateItemAdded_2: the ConnectionInfo is used before the connection
        /// count is dropped, since the entry may be removed.
        /// </summary>
        internal void UpdateItemRemoved_2(object updateCollection, IChangingValue item)
        {
            lock (m_2_localLock)
            {
                IConnection connection = item.EventSource.Connection;

                EventSourceTracker.UnregisterRead_7(item, this);

                if (ReferenceEquals(updateCollection, m_readUpdates_0))
                {
                    m_connections_2[connection].Value1.UnregisterRead_5(item as IReadableValue);
                }

                UnregisterConnection_2(connection);
            }
        }

        private void DataRead_2(object sender, DataChangingInfo e)
        {
            lock (m_2_localLock)
            {
                // Reads arriving while stopped or between AtRate callbacks are dropped, not
                // stored.
                if (IsDisposed || !m_acceptingUpdates_2) return;

                if (e.FullRefresh)
                {
                    // On a full refresh, take the values of the sender that are newer than the recorded ones.
                    foreach (IChangingValue value in m_listenUpdates_0)
                    {
                        if (!ReferenceEquals(value.EventSource, sender)) continue;

                        KindredData lastRecorded = m_listenUpdates_0.GetLastRecordedValue_2(value);
                        KindredData lastRead = value.LastRead;

                        // Only data newer than what was recorded, and not older than the
                        // invalidation time of this interval, counts as an update on a full
                        // refresh.
                        if (lastRead.UtcTimeStamp > lastRecorded.UtcTimeStamp)
                        {
                            if (lastRead.UtcTimeStamp >= m_invalidationTime_2)
                            {
                                DataItemUpdated_2(lastRead, UpdateResult.Success, value);
                            }
                        }
                        else if (s_logger_0.IsWarnEnabled)
                        {
                            s_logger_0.Warn("Timed Updates got Full Refresh and found data became older for: " + value + Environment.NewLine
                                + "\tThe data has a time stamp of: " + lastRead.UtcTimeStamp.ToString("yyyy-MM-dd hh:mm:ss.fff")
                                + ", but should have been newer than: " + lastRecorded.UtcTimeStamp.ToString("yyyy-MM-dd hh:mm:ss.fff") + Environment.NewLine
                                + "\tThe new value is: " + lastRecorded.Value_String);
                        }
                    }
                }
                else
                {
                    foreach (DataChangingDatum datum in e.UpdateData)
                    {
                        UpdateResult result;
                        // SkippedResult is checked first so a skip is never reported as a success
                        // or failure.
                        if (datum.Result is SkippedResult) result = UpdateResult.Skipped;
                        else if (datum.Result.IsSuccess) result = UpdateResult.Success;
                        else result = UpdateResult.Fail;

                        DataItemUpdated_2(datum.Data, result, datum.Source);
                    }

                    // Runs after the data has been recorded, so a deferred tick can now invalidate
                    // once the read collection is no longer partially updated.
                    InvalidateForDataUpdated_2();
                }

                SendOutCurrentUpdate_2Unlocked(false);
            }
        }

        /// <summary>
        /// Gets and sets the maximum percentage of values that will be updated at a high priority;
        /// when updating data, values are put into one of three queues, critical, high priority and
        /// normal priority -- that is which priority to update them at.  MaxHighPriorityPct is a
        /// percentage (40% is 0.4) between 0 and 1 (exclusive) that will set the maximum percentage
        /// of values that can be updated at high priority at once.
        /// </summary>
        internal static float MaxHighPriorityPct
        {
            [DebuggerStepThrough]
            get { lock (s_6_staticLock) { return m_maxHighPriorityPct_6; } }
            set { lock (s_6_staticLock) { m_maxHighPriorityPct_6 = value; } }
        }

        /// <summary>
        /// Pause all ongoing updates, and block new updates from starting.
        /// Calls to pause must be balanced by calls to resume to resume updates.
        /// </summary>
        public static void Pause()
        {
            // A counter, so nested Pause calls need the same number of Resume calls.
            lock (s_6_staticLock) { s_allUpdatesPauseCount_6++; }
        }

        /// <summary>
        /// Allow updates to continue after a matching call to pause.
        /// </summary>
        public static void Resume()
        {
            lock (s_6_staticLock)
            {
                // An extra Resume is ignored rather than wrapping the unsigned count.
                if (s_allUpdatesPauseCount_6 == 0) return;
                s_allUpdatesPauseCount_6--;
                // Wakes the updating thread, since queued work was held back while paused.
                CentralUpdate.UpdateMoreValues_0();
            }
        }

        /// <summary>
        /// Is all updating running?
        /// </summary>
        public static bool IsAllRunning
        {
            [DebuggerStepThrough]
            get { lock (s_6_staticLock) { return s_allUpdatesPauseCount_6 == 0; } }
        }

        /// <summary>
        /// Pause updates on the given connection.
        /// </summary>
        /// <param name="connection">connection to pause updates on</param>
        /// <remarks>Updates are performed on a per-connection basis.</remarks>
        public static void Pause(IConnection connection)
        {
            ConnectionInfo info;
            if (!CentralUpdate.TryGetExistingConnectionInfo_3(connection, out info)) return;

            // Pausing an unknown connection does nothing; no ConnectionInfo is created for it.
            info.SetIsRunning_5(false);
        }

        /// <summary>
        /// Continue to perform updates on the given connection after Pausing it.
        /// </summary>
        /// <param name="connection">connection to resume updates on</param>
        /// <remarks>Updates are performed on a per-connection basis.</remarks>
        public static void Resume(IConnection connection)
        {
            ConnectionInfo info;
            if (!CentralUpdate.TryGetExistingConnectionInfo_3(connection, out info)) return;

            info.SetIsRunning_5(true);
            CentralUpdate.UpdateMoreValues_0();
        }

        /// <summary>
        /// Is the connection currently running.
        /// </summary>
        /// <param name="connection">connection to check if updates are running</param>
        /// <returns>true if the connection's updates are running; false otherwise</returns>
        public static bool IsConnectionRunning(IConnection connection)
        {
            ConnectionInfo info;
            if (!CentralUpdate.TryGetExistingConnectionInfo_3(connection, out info)) return false;

            return info.GetIsRunning_5();
        }

        #endregion

        #region Settings

        /// <summary>
        /// Gets or sets how long the time interval is that values are updated on.
        /// </summary>
        public TimeSpan UpdateInterval
        {
            [DebuggerStepThrough]
            get { lock (m_2_localLock) { return m_updateInterval_2; } }
            [DebuggerStepThrough]
            set
            {
                // InfiniteTimeout is the only value allowed below 20 ms.
                if (value.Ticks < TimeSpan.TicksPerMillisecond * 20 && value != ThreadInvoker.InfiniteTimeout)
                    throw new ArgumentOutOfRangeException("value", "Cannot have an update interval less than 20 miliseconds");

                lock (m_2_localLock)
                {
                    m_updateInterval_2 = value;
                    // Changing the interval restarts the interval timing straight away if updates
                    // are running.
                    UpdateInvalidationInterval_2();
                }
            }
        }

        /// <summary>
        /// Gets or sets what priority that values are updated at.
        /// </summary>
        public MessagePriority MessagePriority
        {
            [DebuggerStepThrough]
            get { lock (m_2_localLock) { return m_messagePriority_2; } }
            [DebuggerStepThrough]
            set
            {
                if (!Enum.IsDefined(typeof(MessagePriority), value))
                    throw new ArgumentOutOfRangeException("value", "value is not a defined UpdatePriority");

                lock (m_2_localLock) { m_messagePriority_2 = value; }
            }
        }

        /// <summary>
        /// Gets or sets how data is invalidated between time intervals.
        /// </summary>
        public DataInvalidation DataInvalidation
        {
            [DebuggerStepThrough]
            get { lock (m_2_localLock) { return m_dataInvalidation_2; } }
            [DebuggerStepThrough]
            set
            {
                if (!Enum.IsDefined(typeof(DataInvalidation), value))
                    throw new ArgumentOutOfRangeException("value", "value is not a defined DataInvalidation");

                lock (m_2_localLock) { m_dataInvalidation_2 = value; }
            }
        }

        /// <summary>
        /// Gets or sets what data is returned when a callback is performed.
        /// </summary>
        public CallbackData CallbackData
        {
            [DebuggerStepThrough]
            get { lock (m_2_localLock) { return m_callbackData_2; } }
            [DebuggerStepThrough]
            set
            {
                if (!Enum.IsDefined(typeof(CallbackData), value))
                    throw new ArgumentOutOfRangeException("value", "value is not a defined CallbackData");

                lock (m_2_localLock) { m_callbackData_2 = value; }
            }
        }

        /// <summary>
        /// Gets or sets the rate to perform callbacks.
        /// </summary>
        public CallbackFrequency CallbackFrequency
        {
            [DebuggerStepThrough]
            get { lock (m_2_localLock) { return m_callbackFreq_2; } }
            [DebuggerStepThrough]
            set
            {
                if (!Enum.IsDefined(typeof(CallbackFrequency), value))
                    throw new ArgumentOutOfRangeException("value", "value is not a defined CallbackFrequency");

                lock (m_2_localLock) { m_callbackFreq_2 = value; }

                // If the update is running, then these values need to be changed immediatley (never work right otherwise)
                if ((m_updateStatus_2 & UpdateStatus.InstanceStarted) == UpdateStatus.InstanceStarted)
                {
                    // The tick is run directly with DateTime.MinValue as the ideal tick; that
                    // gives a non-positive interval number, so in practice only the pending
                    // callback is sent out.
                    InvalidateTimerCallback_1(null, new TimerEventArgs(DateTime.MinValue, new WeakReference(this)));
                }

                Update_AcceptingUpdates_2(false);
            }
        }

        /// <summary>
        /// Gets or sets if failed updates are sent to the event handler.
        /// </summary>
        public bool SendFailedUpdates
        {
            [DebuggerStepThrough]
            get { lock (m_2_localLock) { return m_sendFailedUpdates_2; } }
            [DebuggerStepThrough]
            set { lock (m_2_localLock) { m_sendFailedUpdates_2 = value; } }
        }

        #endregion

        /// <summary>
        /// Lets at most one timer tick run at once; overlapping ticks are skipped, not queued.
        /// </summary>
        private object m_1_invalidateTimerLock = new object();

        internal object m_2_localLock = new object();
        internal DateTime m_currentIntervalStart_2 = DateTime.MinValue;
        DateTime m_invalidationTime_2 = DateTime.MinValue;
        private Timer m_invalidationTimer_2;

        // Indicates that all of the items in the list are not both initialized and receiving notifications
        internal bool m_acceptingUpdates_2;
        /// <summary>
        /// Keyed by reference so two connections that compare equal are still kept apart.
        /// </summary>
        private Dictionary<IConnection, ValuePair<ConnectionInfo, int>> m_connections_2 = new Dictionary<IConnection, ValuePair<ConnectionInfo, int>>(RefEqualityComparer<IConnection>.Instance);

        /// <summary>
        /// The default interval is 5/10 s, i.e. 500 ms.
        /// </summary>
        TimeSpan m_updateInterval_2 = new TimeSpan(5 * TimeSpan.TicksPerSecond / 10);
        MessagePriority m_messagePriority_2 = MessagePriority.Low;
        DataInvalidation m_dataInvalidation_2 = DataInvalidation.AfterHalfPreviousInterval;
        CallbackData m_callbackData_2 = CallbackData.AllReturned;
        CallbackFrequency m_callbackFreq_2 = CallbackFrequency.ASAP;

        UpdateStatus m_updateStatus_2;
        bool m_sendFailedUpdates_2;

        /// <summary>
        /// A tick that came while reads were still outstanding is finished here once the last one
        /// returns.
        /// </summary>
        private void InvalidateForDataUpdated_2()
        {
            lock (m_2_localLock)
            {
                if (m_readUpdates_0.PartiallyUpdated_2) return;

                if (m_intervalOverDue_2)
                {
                    if (s_loggerDebug_0) s_logger_0.Debug("Invalidating Data - Data Updated");
                    InvalidateData_2Unlocked();
                }
            }
        }

        /// <summary>
        /// Callers must already hold m_2_localLock.
        /// </summary>
        private void InvalidateData_2Unlocked()
        {
            if (IsDisposed) return;

            // Updates are accepted again before anything is invalidated, so the replies to these
            // reads are not dropped.
            Update_AcceptingUpdates_2(true);

            m_intervalOverDue_2 = false;

            List<IReadableValue> toInvalidate;
            List<ValuePair<IReadableValue, KindredData>> toUpdate;

            // Splits items into those needing a fresh read and those whose cached data is recent
            // enough to count as updated now.
            m_readUpdates_0.GetItemsToInvalidate_2(m_invalidationTime_2, out toInvalidate, out toUpdate);

            foreach(IReadableValue value in toInvalidate)
            {
			    InvalidateItem_2Unlocked(value);
            }

            foreach(ValuePair<IReadableValue, KindredData> update in toUpdate)
            {
			    DataItemUpdated_2(update.Value2, UpdateResult.Success, update.Value1);
            }

            SendOutCurrentUpdate_2Unlocked(false);
            // Wakes the updating thread to send out the reads just queued.
            CentralUpdate.UpdateMoreValues_0();
        }

        private void InvalidateItem_2Unlocked(IReadableValue item)
        {
            // Precondition: the item's connection is registered in m_connections_2, or the indexer
            // throws.
            m_connections_2[item.EventSource.Connection].Value1.InvalidateUpdate_5(item, m_messagePriority_2);
        }

        private void DataItemUpdated_2(KindredData data, UpdateResult updateResult, IChangingValue source)
        {
            lock (m_2_localLock)
            {
                if (data == null)
                {
                    if (updateResult == UpdateResult.Success && s_logger_0.IsErrorEnabled) s_logger_0.Error("Got update for null data.  Data should at least exist and have a time stamp!");
                    // A missing value is replaced by an empty one stamped now, so the collections
                    // always get a time stamp.
                    data = new KindredData(DateTime.UtcNow);
                }
                m_readUpdates_0.UpdateForDataRetrieved_2(source as IReadableValue, updateResult, data);
                m_listenUpdates_0.UpdateForDataRetrieved_2(source, updateResult, data);
            }
        }

        // Sets up the timer for the next time to invalidate values.
        private void UpdateInvalidationInterval_2()
        {
            lock (m_2_localLock)
            {
                if (!((m_updateStatus_2 & UpdateStatus.InstanceStarted) == UpdateStatus.InstanceStarted))
                {
                    m_invalidationTimer_2.Change(new TimeSpan(0, 0, 0, 0, -1), new TimeSpan(0, 0, 0, 0, -1));
                }
                else
                {
                    // Make the current interval start one interval before the current time
                    DateTime newIntervalStart = DateTime.UtcNow;

                    // With a zero interval the start is left at now.
                    if (m_updateInterval_2.Ticks > 0)
                    {
                        // Starting one interval in the past makes the immediate first tick at
                        // TimeSpan.Zero count as interval 1.
                        newIntervalStart -= m_updateInterval_2;
                    }

                    m_currentIntervalStart_2 = newIntervalStart;
                    m_invalidationTimer_2.Change(TimeSpan.Zero, m_updateInterval_2);
                }
            }
        }

        private static void InvalidateTimerCallback_1(object sender, TimerEventArgs e)
        {
            // The timer holds the instance only weakly, so a dropped instance can still be
            // collected and its ticks become no-ops.
            TimedUpdates updates = ((WeakReference)e.UserToken).Target as TimedUpdates;
            if (updates.IsNull() || updates.IsDisposed)
            {
                if (s_loggerDebug_0) s_logger_0.Debug("Skipping Invalidate - No TimedUpdate.");
                return;
            }
            if (!Monitor.TryEnter(updates.m_1_invalidateTimerLock))
            {
                if (s_loggerDebug_0) s_logger_0.Debug("Skipping Invalidate - Unable to get timer lock.");
                return;
            }
            try
            {
                lock (updates.m_2_localLock)
                {
                    // At every tick the callback from the interval that just ended is sent out
                    // before the next interval begins.
                    updates.SendOutCurrentUpdate_2Unlocked(true);

                    DateTime idealTick = e.IdealTick;

                    long intervalNumber;
                    if (updates.m_updateInterval_2.Ticks > 0)
                    {
                        // Example: with a 500 ms interval and a tick 1 230 ms after the start,
                        // intervalNumber is 2.
                        intervalNumber = (idealTick.Ticks - updates.m_currentIntervalStart_2.Ticks) / updates.m_updateInterval_2.Ticks;
                    }
                    else
                    {
                        return;
                    }

                    if (intervalNumber <= 0)
                    {
                        // This may happen if 2 ticks happen (due to some delay) too close for a third.
                        if (s_logger_0.IsWarnEnabled) s_logger_0.Warn("Interval came too early!  2 Intervals in the space of 1");
                        return;
                    }

                    // Calculate where the new interval needs to start (if we've missed more than one time,
                    // forget about it and jump straight to the current time.
                    intervalNumber = Math.Max(intervalNumber, 1);
                    // Moves the start forward by whole intervals; in the example above, by 1 000
                    // ms.
                    updates.m_currentIntervalStart_2 = new DateTime(updates.m_currentIntervalStart_2.Ticks + updates.m_updateInterval_2.Ticks * intervalNumber, DateTimeKind.Utc);
                    if (s_loggerDebug_0) s_logger_0.Debug("New interval starting @: " + updates.m_currentIntervalStart_2.ToString("yyyy-MM-dd hh:mm:ss.fff") + " UtcNow = " + idealTick.ToString("yyyy-MM-dd hh:mm:ss.fff"));

                    // The last invalidation time may be the interval start, or halfway back depending upon the data invalidation
                    updates.m_invalidationTime_2 = updates.m_currentIntervalStart_2;
                    if (updates.m_dataInvalidation_2 == DataInvalidation.AfterHalfPreviousInterval)
                    {
                        // Example: with a 500 ms interval, data read up to 250 ms before the new
                        // start still counts as current.
                        updates.m_invalidationTime_2 = updates.m_invalidationTime_2.AddMilliseconds(updates.m_updateInterval_2.TotalMilliseconds / -2);
                    }

                    // While reads from the last round are still outstanding, invalidation is
                    // deferred to InvalidateForDataUpdated_2 rather than stacking a new round.
                    if (updates.m_readUpdates_0.PartiallyUpdated_2)
                    {
                        updates.m_intervalOverDue_2 = true;
                        return;
                    }

                    if (s_loggerDebug_0) s_logger_0.Debug("Invalidating Data - Interval Tick");
                    updates.InvalidateData_2Unlocked();
                }
            }
            finally
            {
                Monitor.Exit(updates.m_1_invalidateTimerLock);
            }
        }

        private void SendOutCurrentUpdate_2Unlocked(bool endOfInterval)
        {
            // Under AtRate, a callback before the tick goes out only once every item is updated
            // and no tick is waiting.
            if (CallbackFrequency == CallbackFrequency.AtRate && !endOfInterval)
            {
                if (!m_listenUpdates_0.AllItemsUpdated_2 || !m_readUpdates_0.AllItemsUpdated_2 || m_intervalOverDue_2) return;
            }

            // Don't send out "updates" made during a time when we aren't accepting updates -- (I.E. not updated yet but part of collection)
            if (CallbackFrequency == CallbackFrequency.AtRate && !m_acceptingUpdates_2) return;

            Dictionary<IUpdateValue, TimedUpdateInternalInfo> valuesToSend =
                new Dictionary<IUpdateValue, TimedUpdateInternalInfo>(RefEqualityComparer<IUpdateValue>.Instance);

            List<TimedUpdateInternalInfo> readValues = m_readUpdates_0.GetToSendToClient_2();
            List<TimedUpdateInternalInfo> listenValues = m_listenUpdates_0.GetToSendToClient_2();

            // Listen values are added after read values, so for a value in both collections the
            // listen entry wins.
            foreach (TimedUpdateInternalInfo val in readValues)
            {
                valuesToSend[val.DataSource] = val;
            }

            foreach (TimedUpdateInternalInfo val in listenValues)
            {
                valuesToSend[val.DataSource] = val;
            }

            // ASAP skips empty callbacks; AtRate still raises one per interval even when nothing
            // changed.
            if (valuesToSend.Count == 0 && CallbackFrequency == CallbackFrequency.ASAP)
            {
                return;
            }

            TimedUpdateEventArgs ea = new TimedUpdateEventArgs(valuesToSend.Select(val => new TimedUpdateInfo(val.Value.Data, (IChangingValue)val.Key, val.Value.UpdateSuccessful)), m_currentIntervalStart_2);

            // Recomputes acceptance now that the collected values have been taken out.
            Update_AcceptingUpdates_2(false);

            // The event is raised through ThreadInvoker, so handlers do not run on the caller's
            // thread or under m_2_localLock.
            ThreadInvoker.BeginInvoke(m_sendUpdateDel_0, ea);
        }

        private readonly Action<TimedUpdateEventArgs> m_sendUpdateDel_0;

        private void SendUpdate_0(TimedUpdateEventArgs ea)
        {
            ThreadInvoker.InvokeEvent(Update, this, ea);
        }


        bool m_intervalOverDue_2;
        readonly UpdateCollection<IChangingValue> m_listenUpdates_0;
        readonly UpdateCollection<IReadableValue> m_readUpdates_0;

        public event EventHandler<TimedUpdateEventArgs> Update;

        [DebuggerDisplay("{DataSource} - {Data}")]
        internal class TimedUpdateInternalInfo
        {
            public KindredData Data { get; private set; }
            public IChangingValue DataSource { get; private set; }
            public bool UpdateSuccessful { get; private set; }

            public TimedUpdateInternalInfo(KindredData data, IChangingValue dataSource)
            {
                Data = data;
                DataSource = dataSource;
				UpdateSuccessful = true;
            }

            public TimedUpdateInternalInfo(KindredData data, IChangingValue dataSource, bool updateSuccessful)
            {
                Data = data;
                DataSource = dataSource;
				UpdateSuccessful = updateSuccessful;
            }
        }

        internal static ILog s_logger_0 = LogManager.GetLogger(typeof(TimedUpdates));
        /// <summary>
        /// Read once when the type loads; a later change to the log level does not turn debug
        /// logging here on or off.
        /// </summary>
        internal static readonly bool s_loggerDebug_0 = s_logger_0.IsDebugEnabled;

        private static object s_7_eventSourceLock = new object();

        private static object s_6_staticLock = new object();
        private static uint s_allUpdatesPauseCount_6 = 0;
        /// <summary>
        /// By default at most 80% of the pending slots can be taken by Normal-priority reads.
        /// </summary>
        private static float m_maxHighPriorityPct_6 = .8f;
    }
}
