/*
 * Runs a list of transactions against a connected controller, each at its own rate, from one
 * self-rearming timer. The timer is one-shot. Each tick copies the item list under listLock_,
 * then, while holding timeLock_, evaluates every item and arms the timer for one more interval, so
 * ticks never overlap. The controller's online-changed event calls Start or Stop, and callers may
 * also call them directly. Each ScanItem decides on each tick whether its period has elapsed. If
 * so, it runs its transaction on a new thread unless the previous run is still busy.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.ScanManager
{
  public class ScanManager : IDisposable, IScanManager
  {
    public static long TIMER_INTERVAL_QUANTUM = 166;

    /// <summary>
    /// Rates are in milliseconds, because ScanItem turns the rate given to Add into a period with
    /// TimeSpan.FromMilliseconds.
    /// </summary>
    public static long SCAN_RATE_FAST_INTERNAL = 300;
    public static long SCAN_RATE_FAST_DATA = 400;
    public static long SCAN_RATE_SLOW_DATA = 900;
    public static long SCAN_RATE_FAST_CLOCK = 500;
    public static long SCAN_RATE_SLOW_CLOCK = 1000;
    public static long SCAN_ACD_DETECT = 20000;

    public static long SCAN_PORT_SETTING = 10000;
    public static long SCAN_IP_UPDATE = 10000;
    /// <summary>The trim pot page's value refresh; no file gives its rate: the fast data rate.</summary>
    public static long SCAN_TRIMPOT_VALUE_UPDATE = SCAN_RATE_FAST_DATA;

    private List<ScanItem> scanList_ = new List<ScanItem>();
    private static CCWLogger logger_ = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    private object listLock_ = new object();
    private long interval_;
    /// <summary>
    /// Written only under timeLock_, and true from construction, so the first Start is what arms
    /// the timer.
    /// </summary>
    private volatile bool bStopped_;

    private object timeLock_ = new object();
    private Timer timer_;

    private TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.IMicro800ConnectedController device_;

    public ScanManager(TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.IMicro800ConnectedController device,
      long interval)
    {
      interval_ = interval;
      device_ = device;
      // Created disarmed. Scan is the callback, and nothing fires until StartTimer calls Change.
      timer_ = new Timer(Scan, null, Timeout.Infinite, Timeout.Infinite);
      bStopped_ = true;
      // Subscribing here lets the controller going online start scanning with no explicit Start.
      SubscribeToIsOnlineChanged();
    }

    ~ScanManager()
    {
      // The timer is another finalizable object: a finalizer that runs while the runtime shuts
      // down must not call into it.
      Dispose(false);
    }

    public void Start()
    {
      logger_.Debug("Start scan");
      StartTimer();
    }

    public void Stop()
    {
      StopTimer();
      logger_.Debug("Stop scan");
    }

    public void Add(long rate, ScanItemTransaction txn, Object state)
    {
      lock (listLock_)
      {
        scanList_.Add(new ScanItem(rate, txn, state));
      }
    }

    public void Remove(ScanItemTransaction txn)
    {
      lock (listLock_)
      {
        // Takes the first item whose transaction equals txn, so a transaction added twice needs
        // two Remove calls.
        var item = scanList_.Find(o => o.Transaction == txn);
        if (item != null)
        {
          scanList_.Remove(item);
        }
        else
        {
          logger_.ErrorFormat("Can't find Transaction to remove: {0}", txn.Name);
        }
      }
    }

    private void Clear()
    {
      lock (listLock_)
      {
        scanList_.Clear();
      }
    }

    private void StartTimer()
    {
      lock (timeLock_)
      {
        // An interval of zero or less never arms the timer. A Start while already running neither
        // rearms nor delays the pending tick.
        if (bStopped_ && interval_ > 0)
        {
          bStopped_ = false;
          timer_.Change(interval_, Timeout.Infinite);
        }
      }
    }

    private void StopTimer()
    {
      lock (timeLock_)
      {
        // Setting the flag under timeLock_ makes a Scan already waiting on that lock see the stop
        // and skip rearming.
        bStopped_ = true;
        timer_.Change(Timeout.Infinite, Timeout.Infinite);
      }
    }

    private void Scan(Object state)
    {
      ScanItem[] scanItemArray = null;
      lock (listLock_)
      {
        // Evaluating a snapshot keeps the loop unaffected by Add or Remove calls made while a pass
        // runs.
        scanItemArray = scanList_.ToArray();
      }
      lock (timeLock_)
      {
        if (bStopped_ == false)
        {
          if (scanItemArray != null)
          {
            foreach (ScanItem obj in scanItemArray)
            {
              obj.Evaluate(interval_);
            }
          }
          // The timer is rearmed only after the pass, so the next tick comes interval ms after
          // this pass ends.
          timer_.Change(interval_, Timeout.Infinite);
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Stops the timer and clears the items only on an explicit Dispose.
    /// </summary>
    public void Dispose(bool bDisposing)
    {
      // A second Dispose does nothing. The finalizer path skips all cleanup.
      if (bDisposed_ == false)
      {
        if (bDisposing == true)
        {
          UnSubscribeToIsOnlineChanged();
          Stop();
          Clear();
        }
      }
      bDisposed_ = true;
    }

    private bool bDisposed_;

    private void SubscribeToIsOnlineChanged()
    {
      // -= to assure it's subscribed only once
      if (device_ != null)
      {
        device_.IsOnlineChanged -= IsOnlineChangedEventHandler;
        device_.IsOnlineChanged += IsOnlineChangedEventHandler;
      }
    }

    private void UnSubscribeToIsOnlineChanged()
    {
      if (device_ != null)
      {
        device_.IsOnlineChanged -= IsOnlineChangedEventHandler;
      }
    }

    public void IsOnlineChangedEventHandler(object sender, EventArgs e)
    {
      // Acts on the controller's current IsOnline value, not on anything in the event arguments.
      if (true == device_.IsOnline)
      {
        Start();
      }
      else
      {
        Stop();
      }
    }
  }

  internal class ScanItem
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static CCWLogger Logger
    {
      get
      {
        if (logger == null)
        {
          logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
        return logger;
      }
    }
    private static CCWLogger logger;

    /// <summary>
    /// Sentinel periods. A rate of zero or less becomes ExecuteOnce and runs on the first Evaluate.
    /// It then becomes AlreadyExecuted, which matches neither branch of Evaluate, so it never runs
    /// again.
    /// </summary>
    private static readonly TimeSpan ExecuteOnce = TimeSpan.Zero;
    private static readonly TimeSpan AlreadyExecuted = TimeSpan.MinValue;

    public ScanItem(long executionPeriod, ScanItemTransaction txn, Object state)
    {
      this.Transaction = txn;
      this.State = state;
      this.busy_ = new BoolRefType();

      if (executionPeriod > 0)
      {
        this.Period = TimeSpan.FromMilliseconds(executionPeriod);
        // The first run waits one full period. With a rate of 900, the first tick at or after
        // creation plus 900 ms runs it.
        nextScheduledExecution = DateTime.Now + this.Period;
      }
      else
      {
        this.Period = ExecuteOnce;
      }

    }

    public ScanItemTransaction Transaction { get; private set; }
    public TimeSpan Period { get; private set; }
    public Object State { get; private set; }

    DateTime nextScheduledExecution;

    public void Evaluate(long interval)
    {
      if (this.Period == ExecuteOnce)
      {
        this.Execute();
        this.Period = AlreadyExecuted;
      }
      else if (this.Period > TimeSpan.Zero)
      {
        DateTime now = DateTime.Now;
        if (now >= nextScheduledExecution)
        {
          Execute();
          // Missed periods are skipped, not caught up. With a period of 400 ms, next due at 1000
          // and a tick at 1900, the item runs once and next moves to 1400, 1800, then 2200.
          while (now >= nextScheduledExecution)
          {
            nextScheduledExecution += this.Period;
          }
        }
      }
    }

    private void Execute()
    {
      // Reads the current busy flag. A run still in progress makes this period be dropped, not
      // queued.
      var exchanged = new BoolRefType();
      Interlocked.Exchange(ref exchanged, busy_);
      if (!exchanged.Value)
      {
        // Busy is set before the thread starts, and the thread clears it after the transaction
        // returns.
        Interlocked.Exchange(ref busy_, BoolRefType.TRUE_);
        Thread t = new Thread(o =>
        {
          Transaction.Execute(State);
          Interlocked.Exchange(ref busy_, BoolRefType.FALSE_);
        });
        t.Start();
        Logger.DebugFormat("Executing {0}", ToString());
      }
    }

    /// <summary>
    /// Wraps a bool in a reference type so Interlocked.Exchange can swap the whole flag. FALSE_ and
    /// TRUE_ hand out a new instance on each read.
    /// </summary>
    class BoolRefType
    {
      public static BoolRefType FALSE_
      {
        get { return new BoolRefType(); }
      }
      public static BoolRefType TRUE_
      {
        get { return new BoolRefType(true); }
      }
      public BoolRefType()
        : this(false)
      { }
      public BoolRefType(bool b)
      {
        Value = b;
      }
      public bool Value { get; set; }
      public override string ToString()
      {
        return Value.ToString();
      }
    }
    private BoolRefType busy_;


    public override string ToString()
    {
      return string.Format("ScanItem: Period = {0} ms; next = {1}; txn={2}", Period.TotalMilliseconds, nextScheduledExecution.TimeOfDay, Transaction.Name);
    }
  }
}
