/*
 * Measures elapsed wall-clock time between paired start and stop calls identified by a message
 * string, and logs the result through CCWLogger. Both public methods are marked
 * Conditional("DEBUG"), so calls to them vanish from builds without the DEBUG symbol. Running
 * timers live in a static dictionary keyed by message and guarded by a ReaderWriterLockSlim;
 * starting a message that is already running logs the old timer as not closed properly and
 * replaces it, and stopping logs the elapsed time and removes the entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SELDALOR.Logger;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    public sealed class CCWPerformanceTimer
    {
        [Conditional("DEBUG")]
        public static void StartPerformanceTimer(Type caller, string message)
        {
            CreatePerformanceTimer(caller, message);
        }

        [Conditional("DEBUG")]
        public static void StopPerformanceTimer(string message)
        {
            CCWPerformanceTimer timer = GetPerformanceTimer(message);
            // A stop with no matching start does nothing.
            if (timer != null)
            {
                timer.Close(true);
            }
        }

        private static Dictionary<string, CCWPerformanceTimer> timers;
        private static ReaderWriterLockSlim syncLock;

        /// <summary>
        /// Explicit static constructor to tell the compiler
        /// not to mark this type as before field init.
        /// </summary>
         
        static CCWPerformanceTimer()
        {
            // Recursion is allowed, so a thread already holding the lock may enter it again.
            syncLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            timers = new Dictionary<string, CCWPerformanceTimer>();
        }

        private static CCWPerformanceTimer CreatePerformanceTimer(Type caller, string message)
        {
            CCWPerformanceTimer timer = GetPerformanceTimer(message);
            if (timer != null)
            {
                // The earlier timer is closed without logging its time and drops out of the
                // dictionary before the new one is stored under the same key.
                timer.CloseAbnormal();
            }

            timer = new CCWPerformanceTimer(caller, message);
            syncLock.EnterWriteLock();
            timers[message] = timer;
            syncLock.ExitWriteLock();

            return timer;
        }

        private static CCWPerformanceTimer GetPerformanceTimer(string message)
        {
            CCWPerformanceTimer timer = null;
            syncLock.EnterReadLock();
            if (timers.ContainsKey(message))
            {
                timer = timers[message];    
            }
            syncLock.ExitReadLock();

            return timer;
        }

        private static void RemovePerformanceTimer(string message)
        {
            syncLock.EnterWriteLock();
            if (timers.ContainsKey(message))
            {
                timers.Remove(message);
            }
            syncLock.ExitWriteLock();
        }

        private CCWPerformanceTimer(Type caller, string message)
        {
            Message = message;

            logger_ = CCWLogger.GetLogger(caller);
        }

        private string Message { get; set; }

        /// <summary>
        /// The start time is taken when the instance is created, that is, inside
        /// StartPerformanceTimer.
        /// </summary>
        private DateTime time = DateTime.Now;

        private bool bClosed;

        private void CloseAbnormal()
        {
            logger_.DebugFormat("{0} timer was not closed properly", Message);
            Close(false);
        }

        private void Close(bool bDisplayMessage)
        {
            // bClosed makes Close act once, so a second stop or abnormal close neither logs nor
            // removes the entry again.
            if (bClosed == false)
            {
                if (bDisplayMessage)
                {
                    TimeSpan diff = DateTime.Now - time;
                    logger_.DebugFormat("*** CCWPerformanceTimer - {0} sec, {1}", diff.Seconds, Message);
                }

                RemovePerformanceTimer(Message);

                bClosed = true;
            }
        }

        private CCWLogger logger_ = null;
    }
}
