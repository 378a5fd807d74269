/*
 * Wraps one value so that clients can subscribe to its changes and a server side can be told of
 * commits. BridgedObject holds two events: NotifyClientChanged, raised by Update or a subclass
 * setter, and NotifyServerCommit, raised by Commit. BridgedObjectCached stores the value and
 * raises NotifyClientChanged after each assignment. BridgedObjectViaDelegate computes the value
 * from a function on every read and rejects assignment. Both subclasses guard access with the base
 * class's non-recursive reader/writer lock, and AddEvents expects the caller to hold that lock for
 * writing.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading;
using log4net;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWSingletons
{
  //---------------------------------------------------------------|
  public abstract class BridgedObject : IBridgedObjectServer, IBridgedObject
  //---------------------------------------------------------------|
  {
    //---------------------------------------------------------------|
    private static ILog logger_ = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    //---------------------------------------------------------------|

    //---------------------------------------------------------------|
    public event Action<object> NotifyClientChanged;
    //---------------------------------------------------------------|

    //---------------------------------------------------------------|
    public event Action<object> NotifyServerCommit;
    //---------------------------------------------------------------|

    [SuppressMessage("Microsoft.Security", "CA2104:Do not declare read only mutable reference types", Justification = "Field type is immutable.")]
    protected readonly ReaderWriterLockSlim lock_ = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
    //---------------------------------------------------------------|
    protected BridgedObject()
    //---------------------------------------------------------------|
    {
    }

    //---------------------------------------------------------------|
    public void AddEvents(BridgedObject other)
    //---------------------------------------------------------------|
    {
      // The caller must have taken this object's write lock beforehand; the check does not take
      // it, and without it nothing is copied.
      if (!lock_.IsWriteLockHeld)
      {
        throw new Exception("Write lock must be held when calling AddEvents()");
      }

      // A null event means the other object has no subscribers. Only client-change handlers are
      // copied; handlers on the other object's NotifyServerCommit are not.
      if (other.NotifyClientChanged == null)
      {
        return;
      }

      // Handlers are added one by one, so two handlers on other plus one here leave three here; a
      // handler already present is added again and runs twice.
      foreach (Delegate del in other.NotifyClientChanged.GetInvocationList())
      {
        Action<object> action = (Action<object>)del;
        NotifyClientChanged += action;
      }
    }

    //---------------------------------------------------------------|
    public BridgedObject(object value)
    //---------------------------------------------------------------|
    {
      // Assigning through the virtual property runs a subclass setter here; BridgedObjectCached
      // stores the value and raises NotifyClientChanged, which has no handlers yet.
      Object = value;
    }

    //---------------------------------------------------------------|
    public void Update()
    //---------------------------------------------------------------|
    {
      // Re-announces the current value without changing it; for BridgedObjectViaDelegate this
      // calls the function again, so subscribers get a freshly computed value.
      FireNotifyClientChanged(Object);
    }

    //---------------------------------------------------------------|
    protected void FireNotifyClientChanged(object value)
    //---------------------------------------------------------------|
    {    
      // Logs the runtime type and the current context ID as eight hex digits, e.g. ID 1 gives
      // 0x00000001.
      logger_.InfoFormat(String.Format("{0}-ThreadID: 0x{1:X8}", this.GetType().ToString() , Thread.CurrentContext.ContextID));

      Action<object> args = null;
      // The delegate is read once into a local, so handlers added or removed while this call runs
      // do not change which handlers it invokes.
      Interlocked.Exchange(ref args, NotifyClientChanged);
      if (args != null)
      {
        args(value);
      }
    }

    //---------------------------------------------------------------|
    public void Commit(object value)
    //---------------------------------------------------------------|
    {
      FireNotifyServerCommit(value);
    }

    //---------------------------------------------------------------|
    protected void FireNotifyServerCommit(object value)
    //---------------------------------------------------------------|
    {
      logger_.InfoFormat(String.Format("{0}-ThreadID: 0x{1:X8}", this.GetType().ToString(), Thread.CurrentContext.ContextID));
  
      Action<object> args = null;
      Interlocked.Exchange(ref args, NotifyServerCommit);
      if (args != null)
      {
        args(value);
      }
    }

    //---------------------------------------------------------------|
    public virtual object Object { get; set; }
    //---------------------------------------------------------------|
  }


  //---------------------------------------------------------------|
  public class BridgedObjectCached : BridgedObject
  //---------------------------------------------------------------|
  {
    //---------------------------------------------------------------|
    public BridgedObjectCached(object value) : base(value)
    //---------------------------------------------------------------|
    {
    }

    object value_;
    //---------------------------------------------------------------|
    public override object Object
    //---------------------------------------------------------------|
    {
      get
      {
        // The lock does not allow recursion, so reading Object on a thread that already holds it
        // for writing, e.g. around AddEvents, throws.
        lock_.EnterReadLock();
        object result = value_;
        lock_.ExitReadLock();
        return result;
      }

      set
      {
        // The write lock covers only the store; the event is raised after release, so a handler
        // can read Object on the same thread.
        lock_.EnterWriteLock();
        value_ = value;
        lock_.ExitWriteLock();
        FireNotifyClientChanged(value);
      }
    }
  }

  //-----------------------------------------------------------------|
  public class BridgedObjectViaDelegate : BridgedObject
  //-----------------------------------------------------------------|
  {
    //---------------------------------------------------------------|
    public BridgedObjectViaDelegate(Func<object> getValue)
    //---------------------------------------------------------------|
    {
      getValue_ = getValue;
    }

    Func<object> getValue_;
    //---------------------------------------------------------------|
    public override object Object
    //---------------------------------------------------------------|
    {
      get
      {
        lock_.EnterReadLock();
        // The function runs on every read while the read lock is held; a null function yields
        // null.
        object result = getValue_ == null ? null : getValue_();
        lock_.ExitReadLock();
        return result;
      }

      set
      {
        // There is no stored value to replace; any assignment, including CCWBridgeManager.SetValue
        // on a key holding this object, ends here.
        throw new NotSupportedException("Set not supported");
      }
    }
  }
}
