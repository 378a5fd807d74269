/*
 * Keeps a process-wide table from string keys to bridged objects, through which callers read,
 * write, commit and watch shared values. The static constructor builds the single instance. If a
 * shell DTE object can be obtained, the instance also builds a ServiceProvider from it and
 * registers itself in CCWSingleton under both bridge manager keys. SetValue creates
 * BridgedObjectCached entries on first use, while AddBridgedObject installs any IBridgedObject and
 * can attach a commit handler. Commit, Update, Subscribe and Unsubscribe find the entry with
 * GetBridgedObject and act on it after the table lock is released.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using log4net;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWSingletons
{
  //-----------------------------------------------------------------|
  public class CCWBridgeManager: ICCWBridgeManagerServer, ICCWBridgeManager
  //-----------------------------------------------------------------|
  {
    //---------------------------------------------------------------|
    private static ILog logger_ = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    //---------------------------------------------------------------|
    static CCWBridgeManager()
    //---------------------------------------------------------------|
    {
      Instance = new CCWBridgeManager();
    }

    //---------------------------------------------------------------|
    public Microsoft.VisualStudio.Shell.ServiceProvider ServiceProvider { get; private set; }
    /// <summary>
    /// Recursive so that a NotifyClientChanged handler fired from SetValue, which runs while this
    /// write lock is held, can call GetValue on the same thread.
    /// </summary>
    private readonly ReaderWriterLockSlim lock_ = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    private Dictionary<string, IBridgedObject> dataDict_ = new Dictionary<string, IBridgedObject>();

    //---------------------------------------------------------------|
    private CCWBridgeManager()
    //---------------------------------------------------------------|
    {
      EnvDTE.DTE dte = null;
      try
      {
        dte = GetShellDTE();
      }
      catch (System.IO.FileNotFoundException)
      {
        // Without the shell's WPF assemblies (Mono) there is no shell to ask: no DTE.
      }

      // Without a DTE the manager still exists through Instance but is not registered, so
      // CCWSingleton lookups for it return null.
      if (dte != null)
      {
        EnvDTE80.DTE2 dte2 = dte as EnvDTE80.DTE2;
        ServiceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte2);

        CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, this);
        CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManagerServer, this);
      }
    }
    /// <summary>
    /// Kept out of line so that the shell assemblies are resolved when this method is compiled,
    /// inside the constructor's try, where a missing assembly becomes the caught
    /// FileNotFoundException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static EnvDTE.DTE GetShellDTE()
    {
      return (EnvDTE.DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE));
    }

    //---------------------------------------------------------------|
    public static CCWBridgeManager Instance { get; private set; }
    //---------------------------------------------------------------|

    //---------------------------------------------------------------|
    public object GetValue(string key)
    //---------------------------------------------------------------|
    {
      object result = null;

      lock_.EnterReadLock();

      // A missing key and a stored null both return null.
      if (dataDict_.ContainsKey(key))
      {
        result = dataDict_[key].Object;
      }

      lock_.ExitReadLock();

      return result;
    }

    //---------------------------------------------------------------|
    public void SetValue(string key, object value)
    //---------------------------------------------------------------|
    {
      IBridgedObject bridgedObj = null;

      lock_.EnterWriteLock();
      try
      {

      dataDict_.TryGetValue(key, out bridgedObj);

      // First use of a key creates a cached object; its constructor raises NotifyClientChanged
      // before anyone can have subscribed.
      if (bridgedObj == null)
      {
        bridgedObj = new BridgedObjectCached(value);
        dataDict_[key] = bridgedObj;
      }
      else
      {
        // The object's own setter decides what happens: a cached object notifies subscribers while
        // this lock is still held, and a delegate-backed one throws, with finally releasing the
        // lock.
        bridgedObj.Object = value;
      }
      }
      finally
      {
        lock_.ExitWriteLock();
      }
    }

    //---------------------------------------------------------------|
    public void Commit(string key, object value)
    //---------------------------------------------------------------|
    {
      // Commit handlers run after the table lock is released; a missing key, or an object without
      // IBridgedObjectServer, is ignored.
      IBridgedObject bridgedObj = GetBridgedObject(key);

      if (bridgedObj != null)
      {
        IBridgedObjectServer bridgedObjectServer = bridgedObj as IBridgedObjectServer;

        if (bridgedObjectServer != null)
        {
          bridgedObjectServer.Commit(value);
        }
      }
    }

    //---------------------------------------------------------------|
    public void Update(string key)
    //---------------------------------------------------------------|
    {
      IBridgedObject bridgedObj = GetBridgedObject(key);

      if (bridgedObj != null)
      {
        bridgedObj.Update();
      }
    }

    //---------------------------------------------------------------|
    public void AddBridgedObject(string key, IBridgedObject bridgedObj, Action<object> notifyServerCommit)
    //---------------------------------------------------------------|
    {
      lock_.EnterWriteLock();

      // The old entry is dropped, and handlers added to it through Subscribe stay on the old
      // object.
      if (dataDict_.ContainsKey(key))
      {
        IBridgedObject prevBridgedObj = dataDict_[key];
        dataDict_.Remove(key);
      }

      if (notifyServerCommit != null)
      {
        IBridgedObjectServer bridgedObjectServer = bridgedObj as IBridgedObjectServer;

        // The old entry is already removed here, so the key is left absent when this throws.
        if (bridgedObjectServer == null)
        {
          lock_.ExitWriteLock();
          throw new NotSupportedException("Unable to add server commit notification to IBridgeObject");
        }

        bridgedObjectServer.NotifyServerCommit += notifyServerCommit;
      }

      dataDict_[key] = bridgedObj;

      lock_.ExitWriteLock();
    }

    //---------------------------------------------------------------|
    private IBridgedObject GetBridgedObject(string key)
    //---------------------------------------------------------------|
    {
      lock_.EnterReadLock();
      try
      {
        if (dataDict_.ContainsKey(key))
        {
          // Returning from inside try still runs finally, so the read lock is released on both
          // paths.
          return dataDict_[key];
        }
      }
      finally
      {
        lock_.ExitReadLock();
      }

      return null;
    }

    //---------------------------------------------------------------|
    public bool Subscribe(string key, Action<object> changed)
    //---------------------------------------------------------------|
    {
      // The lock statement uses the lock object as a plain monitor, separate from its
      // reader/writer locking. A handler is attached only if the key already exists; subscribing
      // before SetValue or AddBridgedObject attaches nothing, and the result is false either way.
      lock (lock_)
      {
        IBridgedObject bridgedObj;

        bridgedObj = GetBridgedObject(key);

        if (bridgedObj != null)
        {
          bridgedObj.NotifyClientChanged += changed;
        }

        return false;
      }
    }

    //---------------------------------------------------------------|
    public bool Unsubscribe(string key, Action<object> changed)
    //---------------------------------------------------------------|
    {
      lock (lock_)
      {
        IBridgedObject bridgedObj;

        bridgedObj = GetBridgedObject(key);

        if (bridgedObj != null)
        {
          // As in Subscribe, an unknown key does nothing and the result is false.
          bridgedObj.NotifyClientChanged -= changed;
        }

        return false;
      }
    }
  }
}
