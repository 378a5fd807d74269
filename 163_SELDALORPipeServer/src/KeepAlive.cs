using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using SELDALOR.CCWCommsExceptions;
using SELDALOR.Logger;
using SELDALOR.PipeBase;

namespace SELDALOR.PipeServer
{
  public class KeepAlive
  {
    public const UInt32 DEFAULT_KEEPALIVE_TIMEOUT = 8000;
    /// <summary>
    /// 8000 * 2 / 5 = 3200 ms; multiplying first keeps the integer result exact. With a check every
    /// 3200 ms, a keep-alive goes out between just over 8000 and 11200 ms after the last send.
    /// </summary>
    private const UInt32 TIMER_QUANTUM = DEFAULT_KEEPALIVE_TIMEOUT*2/5; // quantize timer to 2/5th of the timeout

    /***************************************************************************
     * KeepAlive Logger                                                        *
     ***************************************************************************/

    private static CCWLogger logger_;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static CCWLogger Logger
    {
      get
      {
        if (logger_ == null)
        {
          // DeclaringType here is KeepAlive, so the log4net logger is named after this class.
          logger_ = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
        return logger_;
      } // get
    } // Logger


    private DateTime lastSent_ = DateTime.Now;
    private ReaderWriterLockSlim keepAliveLock_ = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
    private ReaderWriterLockSlim idleLock_ = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
    private ReaderWriterLockSlim statusLock_ = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
    private bool bIdle_ = true;
    private Timer keepAliveTimer_;
    private Server server_;
    private Int64 generalStatus_ = 0;

    public KeepAlive(Server server)
    {
      server_ = server;
      // Created disarmed, so nothing fires until Start.
      keepAliveTimer_ = new Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);
    } // KeepAlive

    public Int64 GeneralStatus
    {
      get
      {
        try
        {
          statusLock_.EnterReadLock();
          var generalStatus = generalStatus_;
          return generalStatus;
        } // try
        finally
        {
          statusLock_.ExitReadLock();
        } // finally
      } // get
      set
      {
        try
        {
          statusLock_.EnterWriteLock();
          generalStatus_ = value;
        } // try
        finally
        {
          statusLock_.ExitWriteLock();
        } // finally
      } // set
    }


    public void Start()
    {
      // Each Start clears the status reported by the previous run.
      GeneralStatus = 0;
      try
      {
        idleLock_.EnterWriteLock();
        // Calling Start while already running leaves the pending check as it is.
        if (bIdle_)
        {
          bIdle_ = false;
          // The timer is one-shot; the callback re-arms it after each check, so checks never
          // overlap.
          keepAliveTimer_.Change(TIMER_QUANTUM, Timeout.Infinite);
        } // if
      }
      finally
      {
        idleLock_.ExitWriteLock();
      }
    }
    
    public void Stop()
    {
      try
      {
        idleLock_.EnterWriteLock();
        if (!bIdle_)
        {
          bIdle_ = true;
          keepAliveTimer_.Change(Timeout.Infinite, Timeout.Infinite);
        } // if
      }
      finally
      {
        idleLock_.ExitWriteLock();
      }

    }
    private void TimerCallback(object state)
    {
      bool isIdle;
      try
      {
        // check idle
        idleLock_.EnterReadLock();
        isIdle = bIdle_;
      }
      finally
      {
        idleLock_.ExitReadLock();
      }

      // if not idle, check if we need to send keep alive
      if (!isIdle)
      {
        DateTime lastSent;
        try
        {
          keepAliveLock_.EnterReadLock();
          lastSent = lastSent_;
        }
        finally
        {
          keepAliveLock_.ExitReadLock();
        }

        var idleTime = DateTime.Now - lastSent;
        // Strictly greater, so exactly 8000 ms of silence does not send anything yet.
        if ((int)idleTime.TotalMilliseconds > DEFAULT_KEEPALIVE_TIMEOUT)
        {
          PipeTransaction cipMessage = CIPMessageTransaction.GeneralStatusTransaction;
          var policyKeepAlive = new PipeCommsExceptionPolicy();
          policyKeepAlive.Process(() =>
                                    Server.SendPipeMessage(ref cipMessage, server_.ServerReadyEvent, 60000)
            );
          server_.Trace(MessageType.INFO, string.Format("KeepAlive: {0}", idleTime));
          // Status is refreshed only on checks that actually sent a keep-alive.
          GeneralStatus = cipMessage.GeneralStatus;
        }

        // Start timer for next go-around
        keepAliveTimer_.Change(TIMER_QUANTUM, Timeout.Infinite);
      }
    }

    /// <summary>
    /// Pushes the next keep-alive back to more than 8000 ms from now.
    /// </summary>
    public void UpdateLastSent()
    {
      try
      {
        keepAliveLock_.EnterWriteLock();
        lastSent_ = DateTime.Now;
      }
      finally
      {
        keepAliveLock_.ExitWriteLock();
      }
    }
  }
} // namespace SELDALOR.PipeServer
