/*
 * Runs many timers on one shared background thread. Each Timer keeps its own next tick and
 * interval, and a static priority queue keyed by tick time holds weak references to the armed
 * ones. Change checks the times and, under the queue lock, replaces the timer's queue entry and
 * wakes the thread through the shared reset event. The thread sleeps until the earliest tick,
 * dequeues that timer and lets BeginInvoke hand the event to ThreadInvoker and compute the
 * following tick. It then re-enqueues the timer unless its interval is infinite. The queue holds
 * only weak references, so the collector can reclaim a timer nothing else references, and the
 * thread then drops its entry.
 */
using TELVEVIO.ThreadingUtilities.Collections;
using TELVEVIO.ThreadingUtilities.Invocation;
using TELVEVIO.ThreadingUtilities.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace ElnoVan
{
    public class Timer
    {
        // Private Fields \\

        private TimeSpan Interval;
        /// <summary>
        /// NextTick is DateTime.MinValue while the timer is disarmed, and Add uses that value to
        /// skip enqueueing it.
        /// </summary>
        private DateTime NextTick;
        /// <summary>
        /// The queue stores this reference, not the timer itself, and Remove matches entries by its
        /// target.
        /// </summary>
        private WeakReference<Timer> m_self;

        /// <summary>
        /// Shared by every timer and the timer thread; all access takes a lock on this queue
        /// object.
        /// </summary>
        private static PriorityQueue<DateTime, WeakReference<Timer>> s_timerQueue;
        /// <summary>
        /// Set by Add so that a waiting timer thread rechecks the head of the queue, for example
        /// when a new timer is due earlier than the one it was sleeping for.
        /// </summary>
        private static AutoResetEvent s_resetEvent;

        // Public Properties \\

        public object UserToken { get; set; }

        // Events \\

        public event EventHandler<TimerEventArgs> TimerEvent;

        // Constructor \\ 

        public Timer(EventHandler<TimerEventArgs> timerEvent, object userToken, TimeSpan dueTime, TimeSpan period)
        {
            TimerEvent += timerEvent;
            UserToken = userToken;
            // m_self must exist before Change runs, since Add enqueues it.
            m_self = new WeakReference<Timer>(this);
            Change(dueTime, period);
        }
        /// <summary>
        /// Has no handler, no token and both times infinite, so the timer stays out of the queue
        /// until Change arms it.
        /// </summary>
        public Timer()
            : this(null, null, ThreadInvoker.InfiniteTimeout, ThreadInvoker.InfiniteTimeout)
        {
        }

        // Public Methods \\

        public void Change(TimeSpan dueTime, TimeSpan period)
        {
            // Valid ranges: dueTime is zero or positive, or InfiniteTimeout to disarm; period is
            // positive or InfiniteTimeout.
            if (dueTime < TimeSpan.Zero && dueTime != ThreadInvoker.InfiniteTimeout)
            {
                throw new ArgumentOutOfRangeException("dueTime");
            }
            if (period <= TimeSpan.Zero && period != ThreadInvoker.InfiniteTimeout)
            {
                throw new ArgumentOutOfRangeException("period");
            }
            // The queue's lock is held throughout, so the timer thread never dispatches this timer
            // between the new values and the new entry.
            lock (s_timerQueue)
            {
                Interval = period;
                if (dueTime == ThreadInvoker.InfiniteTimeout)
                {
                    NextTick = DateTime.MinValue;
                }
                else
                {
                    NextTick = DateTime.UtcNow.Add(dueTime);
                }

                // Removing first keeps at most one entry per timer, and Add skips a disarmed
                // timer, so Change with an infinite dueTime just takes the timer out of the queue.
                Remove(this);
                Add(this);
            }
        }

        // Private Methods \\

        private DateTime BeginInvoke()
        {
            DateTime nextNextTick;

            if (Interval > TimeSpan.Zero)
            {
                DateTime now = DateTime.UtcNow;
                // When the thread fell more than one interval behind, NextTick moves forward by
                // whole intervals to the last tick not after now, skipping the missed ticks.
                // Example: Interval 100 ms, NextTick at 0 and now at 350 ms give 350/100 = 3 whole
                // intervals, so NextTick becomes 300 ms and the next tick 400 ms.
                if (now > NextTick.Add(Interval))
                {
                    //probably inside the debugger, align NextTick to Now
                    NextTick = NextTick.AddTicks(((now.Ticks - NextTick.Ticks) / Interval.Ticks) * Interval.Ticks);
                }

                nextNextTick = NextTick.Add(Interval);
            }
            else
            {
                // Without a positive interval there is no following tick, and MinValue marks the
                // timer as disarmed after this one.
                nextNextTick = DateTime.MinValue;
            }

            // The handler runs through ThreadInvoker, not on the timer thread, and it receives the
            // scheduled tick rather than the moment it ran.
            ThreadInvoker.BeginInvoke(new Action<DateTime>(dt =>
            {
                ThreadInvoker.InvokeEvent(TimerEvent, this, new TimerEventArgs(dt, UserToken));
            }), NextTick);
            NextTick = nextNextTick;

            // Returned so the timer thread can re-enqueue the timer under its new time.
            return nextNextTick;
        }

        // Static Constructor \\

#pragma warning disable CA2207 // Initialize value type static fields inline
        static Timer()
        {
            // Both statics are created before the thread starts, because the thread uses them at
            // once.
            s_timerQueue = new PriorityQueue<DateTime, WeakReference<Timer>>();
            s_resetEvent = new AutoResetEvent(false);

            // A background thread does not keep the process alive.
            Thread thread = new Thread(TimerThread)
            {
                IsBackground = true,
                Name = "ElnoVan.Timer Thread"
            };
            // The cultures of the thread running this static constructor are captured here, and
            // the timer thread adopts them.
            thread.Start(new TimerThreadData());
        }
#pragma warning restore CA2207 // Initialize value type static fields inline

        // Private Static Methods \\

        private static void TimerThread(object o)
        {
            TimerThreadData threadData = o as TimerThreadData;
            Thread.CurrentThread.CurrentCulture = threadData.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = threadData.CurrentUICulture;
            // With this value the thread waits without a timeout until the first Add sets the
            // event.
            TimeSpan wait = ThreadInvoker.InfiniteTimeout;

            while (true)
            {
                // A zero wait means the head of the queue needs another look right away, so the
                // thread does not wait.
                if (wait != TimeSpan.Zero)
                {
                    s_resetEvent.WaitOne(wait);
                }

                Timer t;
                DateTime now;

                lock (s_timerQueue)
                {
                    if (s_timerQueue.Count == 0)
                    {
                        wait = ThreadInvoker.InfiniteTimeout;
                        continue;
                    }

                    KeyValuePair<DateTime, WeakReference<Timer>> kvp = s_timerQueue.Peek();
                    t = kvp.Value.Target;
                    // The timer was collected: drop its entry and look at the next one without
                    // waiting.
                    if (t == null)
                    {
                        wait = TimeSpan.Zero;
                        s_timerQueue.Dequeue();
                        continue;
                    }

                    now = DateTime.UtcNow;
                    // The timer is not yet due, so the thread sleeps until its tick, or until Add
                    // sets the event.
                    if (t.NextTick > now)
                    {
                        wait = t.NextTick.Subtract(now);
                        continue;
                    }

                    s_timerQueue.Dequeue();

                    // BeginInvoke runs inside the lock, between the dequeue and the re-enqueue, so a
                    // Change from another thread cannot find the timer out of the queue; it only posts
                    // the tick to the thread pool.
                    now = t.BeginInvoke();
                    // A timer with an infinite period is not re-enqueued, so it fires only once.
                    if (t.Interval != ThreadInvoker.InfiniteTimeout)
                    {
                        s_timerQueue.Enqueue(now, t.m_self);
                    }
                }

                // Drops the strong reference, so the timer can be collected while this thread
                // waits.
                t = null;
                wait = TimeSpan.Zero;
            }
        }

        private static void Add(Timer timer)
        {
            if (timer.NextTick == DateTime.MinValue)
            {
                return;
            }
            // Monitor locks are reentrant, so this lock is taken again without blocking when
            // Change already holds it.
            lock (s_timerQueue)
            {
                s_timerQueue.Enqueue(timer.NextTick, timer.m_self);
            }
            s_resetEvent.Set();
        }

        private static void Remove(Timer timer)
        {
            lock (s_timerQueue)
            {
                // Gives -1 when the timer is not queued, for example when it is disarmed.
                int indexOfItem = s_timerQueue.IndexOfValue(timer.m_self, WeakRefEquCmp.Instance);
                if (indexOfItem < 0)
                {
                    return;
                }
                s_timerQueue.RemoveAt(indexOfItem);
            }
        }

        /// <summary>
        /// Matches queue entries by their targets; GetHashCode gives 0 for a collected target.
        /// </summary>
        private class WeakRefEquCmp : IEqualityComparer<WeakReference<Timer>>
        {
            public static WeakRefEquCmp Instance = new WeakRefEquCmp();

            public bool Equals(WeakReference<Timer> x, WeakReference<Timer> y)
            {
                Timer xItem = x.Target;
                Timer yItem = y.Target;
                return xItem.RefEquals(yItem);
            }

            public int GetHashCode(WeakReference<Timer> obj)
            {
                Timer item = obj.Target;
                if (item.IsNull())
                {
                    return 0;
                }
                return item.GetHashCode();
            }
        }
    }

    // TimerEventArgs \\

    public class TimerEventArgs : EventArgs
    {
        // Constructor \\

        public TimerEventArgs(DateTime idealTick, object userToken)
        {
            // IdealTick is the scheduled tick the thread dispatched, which can be earlier than
            // when the handler runs.
            IdealTick = idealTick;
            UserToken = userToken;
        }

        // Public Properties \\

        public DateTime IdealTick { get; private set; }
        public object UserToken { get; private set; }
    }

    /// <summary>
    /// The field initializers read the cultures of whichever thread constructs the object.
    /// </summary>
    public class TimerThreadData
    {
        public CultureInfo CurrentCulture = CultureInfo.CurrentCulture;
        public CultureInfo CurrentUICulture = CultureInfo.CurrentUICulture;
    }
}
