/*
 * Schedules value reads for every TimedUpdates instance through one shared background thread, with
 * per-connection bookkeeping that limits how many reads are in flight at once. A TimedUpdates
 * instance invalidates a value, its ConnectionInfo puts it in a priority queue and signals the
 * thread, and the thread pops the value within the connection's outstanding limit and calls
 * BeginRead. Results come back as event-source data, which EventSourceTracker moves onto
 * ThreadInvoker, clears from the connection's in-flight set, hands to each listening TimedUpdates
 * instance, and then signals the thread again. A per-connection watchdog turns overdue reads into
 * failures. The numeric suffixes on lock and member names mark which lock a member is used under,
 * and nesting goes from lower to higher numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.DirectUpdates;
using System.Threading;
using System.Diagnostics;
using Timer = System.Threading.Timer;

namespace BRIROTO.DataModel
{
    partial class TimedUpdates
    {
        /// <summary>
        /// Owns the connection-to-ConnectionInfo map and the single update thread that every
        /// TimedUpdates instance shares.
        /// </summary>
        private static class CentralUpdate
        {
            /// <summary>
            /// Read during type initialization and copied onto the update thread, so formatting
            /// there matches the thread that first touched the class.
            /// </summary>
            private static CultureInfo m_currentCulture = CultureInfo.CurrentCulture;
            private static CultureInfo m_currentUICulture = CultureInfo.CurrentUICulture;

            // We use a weak key collection, because if people keep creating and destroying connections,
            // we don't want this class to keep everything from getting cleaned up.
            // Don't hold onto the key, just the WeakKeyDictionary.
            static WeakKeyDictionary<IConnection, ConnectionInfo> m_allConnections = new WeakKeyDictionary<IConnection, ConnectionInfo>();

            #region Lock Macros - Order matters!  Don't change the order

            #region s_3_allConnectionListLock usage

            /// <summary>
            /// Runs once, before any CentralUpdate member is used, so the thread is waiting by the
            /// time anything can be queued; as a background thread it does not keep the process
            /// alive, and the apartment must be set before Start.
            /// </summary>
            static CentralUpdate()
            {
                Thread thread = new Thread(UpdatingThread_3);
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Name = "Timed Update";
                thread.Start();
            }

            /// <summary>
            /// Auto-reset: several Set calls made before the thread waits count as one wake-up,
            /// which is enough because one wake-up keeps sweeping until no connection yields an
            /// item.
            /// </summary>
            static AutoResetEvent s_getUpdatesNow = new AutoResetEvent(false);

            /// <summary>
            /// Only signals and does not block, so it can be called while holding any of this
            /// class's locks.
            /// </summary>
            internal static void UpdateMoreValues_0()
            {
                s_getUpdatesNow.Set();
            }

            /// <summary>
            /// Get-or-create. Only one thread at a time may hold the upgradeable lock, so two
            /// callers cannot both miss and both Add, while plain readers can still run; the write
            /// lock waits for readers such as the update thread's sweep to leave.
            /// </summary>
            internal static ConnectionInfo GetConnectionInfo_3(IConnection connection)
            {
                ConnectionInfo info = null;
                s_3_allConnectionListLock.EnterUpgradeableReadLock();
                try
                {
                    if (!m_allConnections.TryGetValue(connection, out info))
                    {
                        s_3_allConnectionListLock.EnterWriteLock();
                        try
                        {
                            info = new ConnectionInfo(connection);
                            m_allConnections.Add(connection, info);
                        }
                        finally
                        {
                            s_3_allConnectionListLock.ExitWriteLock();
                        }
                    }

                    return info;
                }
                finally
                {
                    s_3_allConnectionListLock.ExitUpgradeableReadLock();
                }
            }

            /// <summary>
            /// Lookup only, with no creation, so Pause, Resume and IsConnectionRunning on a
            /// connection no instance has registered return false or do nothing.
            /// </summary>
            internal static bool TryGetExistingConnectionInfo_3(IConnection connection, out ConnectionInfo info)
            {
                s_3_allConnectionListLock.EnterReadLock();
                try
                {
                    return m_allConnections.TryGetValue(connection, out info);
                }
                finally
                {
                    s_3_allConnectionListLock.ExitReadLock();
                }
            }

            #endregion

            #endregion

            #region UpdateThread

            /// <summary>
            /// Each wake-up runs sweeps over all connections, popping at most one item per
            /// connection per sweep so a busy connection cannot starve the others. Sweeps repeat
            /// while any sweep handled an item. The read lock is held for the whole sweep, so
            /// GetConnectionInfo_3 cannot add to the map mid-enumeration.
            /// </summary>
            private static void UpdatingThread_3()
            {
                Thread.CurrentThread.CurrentCulture = m_currentCulture;
                Thread.CurrentThread.CurrentUICulture = m_currentUICulture;
                while (true)
                {
                    s_getUpdatesNow.WaitOne();
                    bool haveMoreUpdates;
                    do
                    {
                        haveMoreUpdates = false;

                        s_3_allConnectionListLock.EnterReadLock();
                        try
                        {
                            ReadUpdateInfo updateInfo;
                            MessagePriority priority;

                            foreach (KeyValuePair<IConnection, ConnectionInfo> val in m_allConnections)
                            {
                                // A global pause ends the sweep. If nothing was handled yet,
                                // haveMoreUpdates stays false and the thread sleeps until Resume
                                // signals it.
                                if (s_allUpdatesPauseCount_6 != 0) break;

                                try
                                {
                                    // TryPopNextToUpdate_5 takes the connection lock itself and
                                    // applies the outstanding limit, the priority order and
                                    // per-connection pausing.
                                    if (!val.Value.TryPopNextToUpdate_5(out updateInfo, out priority)) continue;

                                    if (s_loggerDebug_0)
                                    {
                                        s_logger_0.Debug("Reading: " + updateInfo.Info_0);
                                    }

                                    // The item is already recorded as pending at this point. A
                                    // failure reported by SendFail_2 travels the same route as
                                    // real data, and that route is where DataRead_5 removes the
                                    // pending entry.
                                    if (updateInfo.CanUpdate_0())
                                    {
                                        // No callback or state is passed, so the result arrives
                                        // only through the event source's data event and
                                        // EventSourceTracker.
                                        updateInfo.Info_0.BeginRead(priority, null, null);
                                    }
                                    else
                                    {
                                        ThreadInvoker.BeginInvoke(new Action<DateTime>(updateInfo.SendFail_2), DateTime.UtcNow);
                                    }

                                    // A failed item also counts as progress, so another sweep is
                                    // made.
                                    haveMoreUpdates = true;
                                }
                                catch (Exception ex)
                                {
                                    // An exception is logged and the sweep moves on to the next
                                    // connection; haveMoreUpdates is left as it was.
                                    if (s_logger_0.IsErrorEnabled) s_logger_0.Error("Error updating value in TimedUpdates", ex);
                                }
                            }
                        }
                        finally
                        {
                            s_3_allConnectionListLock.ExitReadLock();
                        }
                    }
                    while (haveMoreUpdates);
                }
            }

            #endregion
        }
            
        /// <summary>
        /// Per-connection scheduler. It holds one ReadUpdateInfo per read value with a client
        /// count, queues of reads waiting to be issued, and dictionaries of reads in flight, all
        /// guarded by m_5_connectionLock. UpdateStep_5 flags record which queues an info sits in
        /// and whether a response is outstanding.
        /// </summary>
        private class ConnectionInfo
        {
            #region Fields / Construction

            /// <summary>
            /// Fires every clamped message-timeout period and drives RemoveExpiredPending_5.
            /// </summary>
            private readonly Timer m_watchdogTimer_0;
            /// <summary>
            /// Entered with TryEnter, so a tick that overlaps a still-running callback is dropped
            /// instead of queuing behind it.
            /// </summary>
            private object m_4_watchdogThrottle = new object();
            /// <summary>
            /// Copied once in the constructor; later changes to the connection's setting are not
            /// seen here.
            /// </summary>
            private readonly uint m_connectionMaxOutstanding_0;
            private object m_5_connectionLock = new object();
            // Weak Reference to the connection, since we don't want this object to keep it around after release.
            readonly ElnoVan.WeakReference<IConnection> m_connection_0;

            /// <summary>
            /// Reference equality keeps two values distinct even if their type overrides Equals.
            /// </summary>
            Dictionary<IReadableValue, ReadUpdateInfo> m_allReadInfo_5 = new Dictionary<IReadableValue, ReadUpdateInfo>(RefEqualityComparer<IReadableValue>.Instance);

            // Priority Based Queues
            uint m_updatePauseCount_5;
            /// <summary>
            /// Indexed by the MessagePriority value cast to int; the constructor fills only the
            /// Low, Normal and High slots.
            /// </summary>
            Queue<ReadUpdateInfo>[] m_toUpdate_5 = new Queue<ReadUpdateInfo>[4];

            /// <summary>
            /// In-flight reads per priority level, keyed by value. Watchdog expiry and DataRead_5
            /// remove entries from here.
            /// </summary>
            Dictionary<IReadableValue, ReadUpdateInfo>[] m_readPending_5 = new Dictionary<IReadableValue, ReadUpdateInfo>[4];

            internal ConnectionInfo(IConnection connection)
            {
                m_connection_0 = new ElnoVan.WeakReference<IConnection>(connection);
   
                m_updatePauseCount_5 = 0;

                // Read once; zero turns off the in-flight limit in TryPopNextToUpdate_5.
                m_connectionMaxOutstanding_0 = connection.MaximumOutstandingMessages;

                m_readPending_5[(int)MessagePriority.Low] = new Dictionary<IReadableValue, ReadUpdateInfo>(RefEqualityComparer<IReadableValue>.Instance);
                m_readPending_5[(int)MessagePriority.Normal] = new Dictionary<IReadableValue, ReadUpdateInfo>(RefEqualityComparer<IReadableValue>.Instance);
                m_readPending_5[(int)MessagePriority.High] = new Dictionary<IReadableValue, ReadUpdateInfo>(RefEqualityComparer<IReadableValue>.Instance);
                m_readPending_5[(int)MessagePriority.Critical] = new Dictionary<IReadableValue, ReadUpdateInfo>(RefEqualityComparer<IReadableValue>.Instance);

                m_toUpdate_5[(int)MessagePriority.Low] = new Queue<ReadUpdateInfo>();
                m_toUpdate_5[(int)MessagePriority.Normal] = new Queue<ReadUpdateInfo>();
                m_toUpdate_5[(int)MessagePriority.High] = new Queue<ReadUpdateInfo>();

                // Clamped to between 5 seconds and 2 minutes: a 1 s timeout gives 5 s, 10 minutes
                // gives 2 minutes, and 30 s stays 30 s.
                TimeSpan watchdogTime = connection.MessageTimeout;
                watchdogTime = Math2.Max(watchdogTime, new TimeSpan(0, 0, 5));
                watchdogTime = Math2.Min(watchdogTime, new TimeSpan(0, 2, 0));

                // The state is a weak reference and the callback is static, so the timer alone
                // does not keep this ConnectionInfo alive.
                m_watchdogTimer_0 = new Timer(WatchdogTimer_4, new WeakReference(this), watchdogTime, watchdogTime);
                #endregion
            }

            /// <summary>
            /// Allows half again the connection's limit, plus one: 4 gives (int)6.0 + 1 = 7, 1
            /// gives 2, and 0 gives 1.
            /// </summary>
            private int MaxPending_0 { get { return (int)(m_connectionMaxOutstanding_0 * 1.5) + 1; } }

            /// <summary>
            /// Pauses nest as a counter: two pauses followed by one resume leave the connection
            /// paused. A resume at zero is ignored, so extra resumes cannot bank credit.
            /// </summary>
            internal void SetIsRunning_5(bool isRunning)
            {
                lock (m_5_connectionLock)
                {
                    if (isRunning)
                    {
                        if (m_updatePauseCount_5 == 0) return;
                        m_updatePauseCount_5--;
                    }
                    else
                    {
                        m_updatePauseCount_5++;
                    }
                }
            }

            /// <summary>
            /// Reports only this connection's pause count; a global pause is not reflected here.
            /// </summary>
            internal bool GetIsRunning_5()
            {
                lock (m_5_connectionLock)
                {
                    return m_updatePauseCount_5 == 0;
                }
            }

            /// <summary>
            /// Sums the Low, Normal and High in-flight dictionaries. Monitor locks are reentrant,
            /// so TryPopNextToUpdate_5 can read this while already holding the lock.
            /// </summary>
            internal int Total_Pending_5
            {
                get
                {
                    lock (m_5_connectionLock)
                    {
                        return m_readPending_5[(int)MessagePriority.Low].Count
                            + m_readPending_5[(int)MessagePriority.Normal].Count
                            + m_readPending_5[(int)MessagePriority.High].Count;
                    }
                }
            }

            /// <summary>
            /// Returns false when the connection has been collected, the in-flight limit is
            /// reached, updates are paused, or nothing is queued. The High queue is taken first,
            /// even while paused. Paused connections skip everything else. Then Normal is taken
            /// while under its share, then Low, then Normal regardless. On success the item gets a
            /// timeout, is marked ResponsePending and is recorded as in flight.
            /// </summary>
            internal bool TryPopNextToUpdate_5(out ReadUpdateInfo toUpdate, out MessagePriority priority)
            {
                priority = MessagePriority.Low;
                toUpdate = null;
                // Weak target; once the connection is collected nothing more is issued for it.
                IConnection connection = m_connection_0.Target;
                if (ReferenceEquals(connection, null)) return false;

                ReadUpdateInfo info = null;

                lock (m_5_connectionLock)
                {
                    // With MaximumOutstandingMessages = 4, MaxPending_0 is 7, so seven reads in
                    // flight across Low, Normal and High stop further pops until some complete.
                    if (Total_Pending_5 >= MaxPending_0
                        && m_connectionMaxOutstanding_0 != 0)
                    {
                        return false;
                    }

                    var normalPriorityQueue = m_toUpdate_5[(int)MessagePriority.Normal];
                    var lowPriorityQueue = m_toUpdate_5[(int)MessagePriority.Low];

                    do
                    {
                        // Counts Normal reads in flight. With MaxPending_0 = 7 and
                        // MaxHighPriorityPct = 0.8 the bounds are 5.6 and 6: a count of 5 still
                        // dequeues from Normal, while 6 falls through to Low, which leaves room
                        // for the other levels.
                        int highPriorityCount = m_readPending_5[(int)MessagePriority.Normal].Count;

                        // Always prefer critically queued items
                        if (m_toUpdate_5[(int)MessagePriority.High].Count > 0)
                        {
                            // Reached before the pause check, so items in this queue are still
                            // issued on a paused connection.
                            info = m_toUpdate_5[(int)MessagePriority.High].Dequeue();
                            priority = MessagePriority.High;

                            info.UpdateStep_5 &= ~ConnectionUpdateStep.InCriticalQueue;
                        }
                            // If all updates are paused, then try to skip them all
                            // This could happen before the item would normally have to be included in an update
                            // ANDNOTE: It could just as easily happen later.
                        else if (!IsAllRunning || m_updatePauseCount_5 != 0)
                        {
                            foreach (ReadUpdateInfo readInfo in normalPriorityQueue)
                            {
                                readInfo.UpdateStep_5 &= ~ConnectionUpdateStep.InHighPriorityQueue;
                                ThreadInvoker.BeginInvoke(new Action(readInfo.SendSkip_2));
                            }
                            normalPriorityQueue.Clear();

                            foreach (ReadUpdateInfo readInfo in lowPriorityQueue)
                            {
                                readInfo.UpdateStep_5 &= ~ConnectionUpdateStep.InNormalPriorityQueue;
                                ThreadInvoker.BeginInvoke(new Action(readInfo.SendSkip_2));
                            }
                            lowPriorityQueue.Clear();
                            return false;
                        }
                            // Try to update at least some high priority updates
                        else if (
                            (highPriorityCount < MaxPending_0 * MaxHighPriorityPct)
                            && (highPriorityCount < MaxPending_0 - 1)
                            && normalPriorityQueue.Count > 0)
                        {
                            info = normalPriorityQueue.Dequeue();
                            priority = MessagePriority.Normal;

                            info.UpdateStep_5 &= ~ConnectionUpdateStep.InHighPriorityQueue;
                        }
                            // If it's available, do low priority
                        else if (lowPriorityQueue.Count > 0)
                        {
                            info = lowPriorityQueue.Dequeue();
                            priority = MessagePriority.Low;

                            info.UpdateStep_5 &= ~ConnectionUpdateStep.InNormalPriorityQueue;
                        }
                        else if (normalPriorityQueue.Count > 0)
                        {
                            // Normal items over their share are still taken once nothing is
                            // waiting at Low, so that queue does not stall.
                            info = normalPriorityQueue.Dequeue();
                            priority = MessagePriority.Normal;

                            info.UpdateStep_5 &= ~ConnectionUpdateStep.InHighPriorityQueue;
                        }
                        else
                        {
                            // All queues are empty.
                            return false;
                        }
                    }
                    // Keep popping until there is something worth updating -- The reason for the zero client count is that something may have
                    // been removed, but the TimedUpdatesInfo is still in a queue); however, if the info is currently in watchdogging, when
                    // it gets returned with an actual value, we should trigger it to update again.
                    while (info.ClientsForInfo_5 == 0 || (info.UpdateStep_5 & ConnectionUpdateStep.ResponsePending) == ConnectionUpdateStep.ResponsePending);

                    // Due time is now plus the connection's message timeout plus 2 s. The setter
                    // keeps the later of the old and new times, so the due time never moves
                    // earlier.
                    info.TimeoutTime_5 = DateTime.UtcNow + info.Info_0.EventSource.Connection.MessageTimeout + TimeSpan.FromSeconds(2);
                    // While this flag is set, InvalidateUpdateInfo_5Unlocked refuses to queue the
                    // item again, and the loop above skips any other queued copy of it.
                    info.UpdateStep_5 |= ConnectionUpdateStep.ResponsePending;

                    // Guards Add against a duplicate key if the value is already recorded at this
                    // level.
                    if (!m_readPending_5[(int)priority].ContainsKey(info.Info_0))
                    {
                        m_readPending_5[(int)priority].Add(info.Info_0, info);
                    }

                    toUpdate = info;
                }
                return true;
            }

            /// <summary>
            /// Runs on a timer thread. It quits when the ConnectionInfo has been collected or a
            /// previous tick is still working.
            /// </summary>
            private static void WatchdogTimer_4(object o)
            {
                ConnectionInfo info = ((WeakReference)o).Target as ConnectionInfo;
                if (ReferenceEquals(info, null)) return;

                if (!Monitor.TryEnter(info.m_4_watchdogThrottle)) return;
                try
                {
                    info.RemoveExpiredPending_5();
                }
                finally
                {
                    Monitor.Exit(info.m_4_watchdogThrottle);
                }
            }

            /// <summary>
            /// Expired entries are collected and then removed after enumeration, because a
            /// dictionary cannot change while it is being enumerated. The failures are sent only
            /// after the lock is released: SendFail_2 reaches TimedUpdates.DataRead_2, which takes
            /// m_2_localLock, and elsewhere that lock is taken before this one.
            /// </summary>
            internal void RemoveExpiredPending_5()
            {
                List<ReadUpdateInfo> removedInfo = new List<ReadUpdateInfo>();
				// One timestamp serves both the expiry test and the failure's time stamp.
				DateTime now = DateTime.UtcNow;
                lock (m_5_connectionLock)
                {
                    // Modify the collection by creating a list of removed items first.
                    List<IReadableValue> timedOutValues = new List<IReadableValue>();
                    foreach (Dictionary<IReadableValue, ReadUpdateInfo> timedOutList in m_readPending_5)
                    {
                        timedOutValues.Clear();
                        foreach (KeyValuePair<IReadableValue, ReadUpdateInfo> val in timedOutList)
                        {
                            // Strictly past due; an entry due exactly now waits for the next tick.
                            if (val.Value.TimeoutTime_5 < now)
                            {
                                if (s_logger_0.IsWarnEnabled) s_logger_0.Warn("Watchdog found timed out value! - " + val.Key);
                                removedInfo.Add(val.Value);
                                timedOutValues.Add(val.Key);
                                // Clearing the flag lets the value be invalidated and queued
                                // again.
                                val.Value.UpdateStep_5 &= ~ConnectionUpdateStep.ResponsePending;
                            }
                        }
                        foreach (IReadableValue value in timedOutValues)
                        {
                            timedOutList.Remove(value);
                        }
                    }
                }

                foreach (ReadUpdateInfo info in removedInfo)
                {
                    info.SendFail_2(now);
                }
            }

            /// <summary>
            /// Reference-counts clients of a value. Only the first registration creates the info
            /// and adds a connection-side count in EventSourceTracker, which subscribes to the
            /// value's event source.
            /// </summary>
            internal void RegisterRead_5(IReadableValue toRead)
            {
                ReadUpdateInfo toReadInfo;

                lock (m_5_connectionLock)
                {
                    if (!m_allReadInfo_5.TryGetValue(toRead, out toReadInfo))
                    {
                        toReadInfo = new ReadUpdateInfo(toRead);
                        m_allReadInfo_5[toRead] = toReadInfo;

                        EventSourceTracker.RegisterConnectionRead_7(toRead);
                    }

                    toReadInfo.ClientsForInfo_5 += 1;
                }
            }

            /// <summary>
            /// The indexer throws if the value was never registered. When the count reaches zero
            /// during a pending read, the entry is kept and DataRead_5 removes it once the response
            /// arrives.
            /// </summary>
            internal void UnregisterRead_5(IReadableValue toRead)
            {
                ReadUpdateInfo readInfo;

                lock (m_5_connectionLock)
                {
                    readInfo = m_allReadInfo_5[toRead];
                    if ((readInfo.ClientsForInfo_5 -= 1) == 0)
                    {
                        // If ResponsePending, the data will be collected once the response is received.
                        if ((readInfo.UpdateStep_5 & ConnectionUpdateStep.ResponsePending) == ConnectionUpdateStep.ResponsePending) return;

                        m_allReadInfo_5.Remove(toRead);

                        EventSourceTracker.UnregisterConnectionRead_7(toRead);
                    }
                }
            }

            private ConnectionUpdateStep GetStepForPriority_0(MessagePriority priority)
            {
                // This class's levels, as TryPopNextToUpdate_5 takes them: the High queue is the
                // critical one, Normal the high and Low the normal one (flags 1, 2 and 4).
                return (ConnectionUpdateStep)(1 << ((int)priority - (int)MessagePriority.High));
            }

            /// <summary>
            /// Used when a item is found to be invalidated.
            /// </summary>
            internal bool InvalidateUpdate_5(IReadableValue value, MessagePriority priority)
            {
                ReadUpdateInfo info;

                bool ret;
                lock (m_5_connectionLock)
                {
                    // Throws if the value was not registered through RegisterRead_5. Returns true
                    // only when the value was newly queued.
                    info = m_allReadInfo_5[value];
                    ret = InvalidateUpdateInfo_5Unlocked(info, priority);
                }
                return ret;
            }

            // Used for DataRead and Invalidation from our update timer
            private bool InvalidateUpdateInfo_5Unlocked(ReadUpdateInfo info, MessagePriority priority)
            {
                // If a response is pending, the information is stale and should not be refreshed
                // Also prevents from updating again.
                if ((info.UpdateStep_5 & ConnectionUpdateStep.ResponsePending) == ConnectionUpdateStep.ResponsePending) return false;

                // A caller's priority onto this class's levels: Critical to High, High to Normal, Normal and Low to Low.
                priority = (MessagePriority)Math.Min((int)priority + 1, (int)MessagePriority.Low);
                // A caller's Normal maps to Low here, whose step is 4 (InNormalPriorityQueue), so
                // the item goes into the Low queue.
                ConnectionUpdateStep step = GetStepForPriority_0(priority);

                // Already waiting at this level, so it is not queued twice. The same item can
                // still sit in queues at two levels; the first pop marks it pending and the later
                // copy is skipped.
                if ((info.UpdateStep_5 & step) == step) return false;

                m_toUpdate_5[(int)priority].Enqueue(info);
                info.UpdateStep_5 |= step;

                // Wakes the update thread to drain the new entry.
                CentralUpdate.UpdateMoreValues_0();

                return true;
            }

            // Used when we get an event from an IReadableValue.
            internal void DataRead_5(object sender, DataChangingInfo e)
            {
                // Handles data for one connection and finishes reads left pending here.
                ReadUpdateInfo info;

                lock (m_5_connectionLock)
                {
                    // Only per-datum updates clear pending reads; a full refresh changes nothing
                    // here.
                    if (e.FullRefresh) return;

                    foreach (DataChangingDatum datum in e.UpdateData)
                    {
                        IReadableValue readable = datum.Source as IReadableValue;
                        if (ReferenceEquals(readable, null)) continue;

                        // The datum does not say which level the read was issued at, so every
                        // level's in-flight entry is removed.
                        foreach (Dictionary<IReadableValue, ReadUpdateInfo> dict in m_readPending_5)
                        {
                            dict.Remove(readable);
                        }

                        // Values this connection does not track, such as values only being
                        // listened to, stop here.
                        if (!m_allReadInfo_5.TryGetValue(readable, out info)) continue;

                        info.UpdateStep_5 &= ~ConnectionUpdateStep.ResponsePending;

                        // Finishes the removal that UnregisterRead_5 put off while the response
                        // was pending.
                        if (info.ClientsForInfo_5 == 0)
                        {
                            m_allReadInfo_5.Remove(readable);

                            EventSourceTracker.UnregisterConnectionRead_7(readable);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps one entry per event source with two counts: registrations per TimedUpdates
        /// instance (weakly keyed) and ConnectionInfo reads. The source is subscribed through
        /// UpdateDirector on the first registration of either kind and unsubscribed when both
        /// counts reach zero.
        /// </summary>
        private static class EventSourceTracker
        {
            private class EventListeners
            {
                // Contains the TimedUpdates listening to the IEventSource
                internal WeakKeyDictionary<TimedUpdates, int> TimedUpdates_7 = new WeakKeyDictionary<TimedUpdates, int>();
                /// <summary>
                /// Count of ConnectionInfo values reading from this source, kept by
                /// RegisterConnectionRead_7 and UnregisterConnectionRead_7.
                /// </summary>
                internal int ConnectionInfoCount_7;
                internal UpdateDirector UpdateDirector_7;
            }

            /// <summary>
            /// Weak keys with reference equality, so a tracked event source can still be collected.
            /// </summary>
            private static WeakKeyDictionary<IEventSource, EventListeners> s_readSources_7 = new WeakKeyDictionary<IEventSource, EventListeners>(RefEqualityComparer<IEventSource>.Instance);

            /// <summary>
            /// Counts per instance: one instance adding two values from the same source stores 2
            /// here.
            /// </summary>
            internal static void RegisterRead_7(IChangingValue item, TimedUpdates updates)
            {
                lock (s_7_eventSourceLock)
                {
                    EventListeners info;

                    if (!s_readSources_7.TryGetValue(item.EventSource, out info))
                    {
                        info = new EventListeners();
                        s_readSources_7[item.EventSource] = info;

                        info.UpdateDirector_7 = UpdateDirector.AddTimedUpdate(item.EventSource, EventSource_DataRead_Async);
                    }

                    if (info.TimedUpdates_7.ContainsKey(updates))
                    {
                        info.TimedUpdates_7[updates]++;
                    }
                    else
                    {
                        info.TimedUpdates_7[updates] = 1;
                    }
                }
            }

            /// <summary>
            /// An unknown source returns silently; an unknown instance is logged as a probable
            /// double unregister.
            /// </summary>
            internal static void UnregisterRead_7(IChangingValue item, TimedUpdates updates)
            {
                lock (s_7_eventSourceLock)
                {
                    EventListeners info;

                    if (!s_readSources_7.TryGetValue(item.EventSource, out info)) return;

                    int count;

                    if (!info.TimedUpdates_7.TryGetValue(updates, out count))
                    {
                        if (s_logger_0.IsErrorEnabled)
                            s_logger_0.Error("Attempt to unregister a TimedUpdate item failed to find TimedUpdate - possibly unregister twice");
                        return;
                    }

                    if (count == 1)
                    {
                        info.TimedUpdates_7.Remove(updates);
                    }
                    else
                    {
                        info.TimedUpdates_7[updates] = count - 1;
                    }

                    // The subscription is dropped only when no instance and no ConnectionInfo
                    // reads from the source.
                    if (info.TimedUpdates_7.Count == 0 && info.ConnectionInfoCount_7 == 0)
                    {
                        info.UpdateDirector_7.RemoveTimedUpdate(EventSource_DataRead_Async);
                        s_readSources_7.Remove(item.EventSource);
                    }
                }
            }

            internal static void RegisterConnectionRead_7(IChangingValue item)
            {
                lock (s_7_eventSourceLock)
                {
                    EventListeners info;

                    if (!s_readSources_7.TryGetValue(item.EventSource, out info))
                    {
                        info = new EventListeners();
                        s_readSources_7[item.EventSource] = info;

                        info.UpdateDirector_7 = UpdateDirector.AddTimedUpdate(item.EventSource, EventSource_DataRead_Async);
                    }

                    info.ConnectionInfoCount_7++;
                }
            }
            /// <summary>
            /// Pairs with RegisterConnectionRead_7, which is called from
            /// ConnectionInfo.RegisterRead_5.
            /// </summary>
            internal static void UnregisterConnectionRead_7(IChangingValue item)
            {
                lock (s_7_eventSourceLock)
                {
                    EventListeners info;

                    if (!s_readSources_7.TryGetValue(item.EventSource, out info)) return;

                    info.ConnectionInfoCount_7--;

                    if (info.TimedUpdates_7.Count == 0 && info.ConnectionInfoCount_7 == 0)
                    {
                        info.UpdateDirector_7.RemoveTimedUpdate(EventSource_DataRead_Async);
                        s_readSources_7.Remove(item.EventSource);
                    }
                }
            }

            /// <summary>
            /// Subscribed through UpdateDirector; it moves the work onto ThreadInvoker instead of
            /// running it on the event source's thread.
            /// </summary>
            internal static void EventSource_DataRead_Async(object sender, DataChangingInfo e)
            {
                ThreadInvoker.BeginInvoke((EventHandler<DataChangingInfo>)EventSource_DataRead_2, sender, e);
            }

            /// <summary>
            /// The listener list is copied under s_7_eventSourceLock and the lock is released
            /// before calling out. UpdateItemAdded_2 holds m_2_localLock while taking
            /// s_7_eventSourceLock, so calling DataRead_2 under it would invert that order.
            /// </summary>
            internal static void EventSource_DataRead_2(object sender, DataChangingInfo e)
            {
                List<TimedUpdates> updatesInstances;
                ConnectionInfo info;

                lock (s_7_eventSourceLock)
                {
                    IEventSource eventSource = sender as IEventSource;
                    if (eventSource == null)
                    {
                        if (s_logger_0.IsErrorEnabled)
                            s_logger_0.Error("Got update whose sender is not an IEventSource.");
                        return;
                    }

                    EventListeners updatesList;

                    if (!s_readSources_7.TryGetValue(eventSource, out updatesList)) return;

                    // This is a snapshot, so registrations made after this point do not get this
                    // event; the null check below skips any null key in it.
                    updatesInstances = new List<TimedUpdates>(updatesList.TimedUpdates_7.Keys);
                }

                if (!e.FullRefresh)
                {
                    // Lookup only, so data from a connection no instance registered does not
                    // create a ConnectionInfo.
                    CentralUpdate.TryGetExistingConnectionInfo_3(((IEventSource)sender).Connection, out info);
                }
                else
                {
                    info = null;
                }

                // The connection side runs first, so ResponsePending is cleared before the
                // instances react. Without that, an instance re-invalidating on this data would be
                // refused by InvalidateUpdateInfo_5Unlocked.
                if (info != null) info.DataRead_5(sender, e);

                foreach (TimedUpdates updates in updatesInstances)
                {
                    if (updates != null)
                    {
                        updates.DataRead_2(sender, e);
                    }
                }

                // In-flight slots may have been freed, so the update thread is woken to issue more
                // reads.
                CentralUpdate.UpdateMoreValues_0();
            }
        }

        /// <summary>
        /// The low bits record queue membership and the top bit records an outstanding read; they
        /// combine, so an item in flight that is also queued at Normal is 0x80000002.
        /// </summary>
        [Flags]
        internal enum ConnectionUpdateStep : uint
        {
            Ready = 0,
            InCriticalQueue = 1,
            InHighPriorityQueue = 2,
            InNormalPriorityQueue = 4,
            ResponsePending = 0x80000000
        }

        /// <summary>
        /// Read state for one value on one connection, guarded by that connection's
        /// m_5_connectionLock.
        /// </summary>
        [DebuggerStepThrough]
        private class ReadUpdateInfo
        {
            readonly IReadableValue m_info_0;
            /// <summary>
            /// Number of registrations of this value; zero marks an entry awaiting removal that the
            /// pop loop passes over.
            /// </summary>
            internal uint ClientsForInfo_5 { get; set; }
            internal ConnectionUpdateStep UpdateStep_5 { get; set; }
            // If we are responsePending, the time after which we should send back a timeout error message.
            private DateTime m_timeoutTime_5 = DateTime.MinValue;

            internal ReadUpdateInfo(IReadableValue info)
            {
                m_info_0 = info;
                UpdateStep_5 = ConnectionUpdateStep.Ready;
                ClientsForInfo_5 = 0;
            }

            internal IReadableValue Info_0 { get { return m_info_0; } }

            /// <summary>
            /// Checked just before BeginRead; if it fails, a failure is sent instead of the read.
            /// </summary>
            internal bool CanUpdate_0()
            {
                return Info_0.CanRead().IsSuccess;
            }

            /// <summary>
            /// Builds a failed datum stamped with failTime and the timed-out message text, then
            /// routes it like real data. Used both when CanRead fails and when the watchdog expires
            /// a read.
            /// </summary>
            internal void SendFail_2(DateTime failTime)
            {
                if (s_loggerDebug_0) s_logger_0.Debug("Sending Fail: " + Info_0);

                EventSourceTracker.EventSource_DataRead_2(Info_0.EventSource,
                    new DataChangingInfo(
                        new DataChangingDatum(
                            new KindredData(failTime), Info_0,
                            new ResultInfo(new ResultInfoErrorText(String.Empty,
                                                                   My.Resources.Resources.MessageTimedOut)))));
            }

            /// <summary>
            /// The SkippedResult makes TimedUpdates.DataRead_2 record UpdateResult.Skipped for the
            /// value instead of a success or a failure.
            /// </summary>
            internal void SendSkip_2()
            {
                if (s_loggerDebug_0) s_logger_0.Debug("Sending Skip: " + Info_0);

                EventSourceTracker.EventSource_DataRead_2(Info_0.EventSource,
                    new DataChangingInfo(
                        new DataChangingDatum(
                            new KindredData(DateTime.UtcNow), Info_0, SkippedResult.Default)));
            }

            internal DateTime TimeoutTime_5
            {
                get { return m_timeoutTime_5; }
                // Keeps the later time: with a stored 12:00:10, setting 12:00:07 leaves 12:00:10
                // in place.
                set { m_timeoutTime_5 = Math2.Max(m_timeoutTime_5, value); }
            }
        }
    }
}
