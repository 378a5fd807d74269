/*
 * Holds one process-wide registry that maps string keys to service objects, so components can
 * reach each other through shared keys. The static constructor creates Instance. Providers
 * register with AddServiceProvider and are found with GetServiceProvider or with the typed
 * getters, which cast the result. A reader/writer lock lets lookups run together while
 * registrations run alone.
 */
using System.Collections.Generic;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System.Threading;


namespace TorvaZa.ConnectedComponentsWorkbench.CCWSingletons
{
  //-----------------------------------------------------------------|
  public class CCWSingleton
  //-----------------------------------------------------------------|
  {
    //---------------------------------------------------------------|
    public static readonly string Provider_IOModuleKeeper = "IOModuleKeeper";
    public static readonly string Provider_DeviceInfo = "DeviceInfo";

    /// <summary>
    /// CCWBridgeManager registers the same object under both of these keys, one for each of its two
    /// interfaces.
    /// </summary>
    public static readonly string Provider_CCWBridgeManager = "CCWBridgeManager";
    public static readonly string Provider_CCWBridgeManagerServer = "CCWBridgeManagerServer"; 
    public static readonly string Provider_CCWShellUtilities = "CCWShellUtilities";
    //---------------------------------------------------------------|
    public static readonly string Provider_Micro800ConnectedController = "Micro800ConnectedController";

    //---------------------------------------------------------------|
    public IDeviceInfo GetDeviceInfo()
    //---------------------------------------------------------------|
    {
      // An unregistered key gives null, which the cast passes through; an object of another type
      // makes the cast throw InvalidCastException.
      return (IDeviceInfo)GetServiceProvider(CCWSingleton.Provider_DeviceInfo);
    }

    //---------------------------------------------------------------|
    public ICCWBridgeManager GetCCWBridgeManager()
    //---------------------------------------------------------------|
    {
      return (ICCWBridgeManager)GetServiceProvider(CCWSingleton.Provider_CCWBridgeManager);
    }

    //---------------------------------------------------------------|
    public ICCWBridgeManagerServer GetCCWBridgeManagerServer()
    //---------------------------------------------------------------|
    {
      return (ICCWBridgeManagerServer)GetServiceProvider(CCWSingleton.Provider_CCWBridgeManagerServer);
    }

    //---------------------------------------------------------------|
    static CCWSingleton()
    //---------------------------------------------------------------|
    {
      Instance = new CCWSingleton();
    }

    private Dictionary<string, object> providers_ = new Dictionary<string, object>();
    private ReaderWriterLockSlim lock_ = new ReaderWriterLockSlim();
      
    //---------------------------------------------------------------|
    private CCWSingleton()
    //---------------------------------------------------------------|
    {
    }

    //---------------------------------------------------------------|
    public object GetServiceProvider(string key)
    //---------------------------------------------------------------|
    {
      object result = null;

      // Lookups share the lock and can run at once, but they wait for any registration in
      // progress.
      lock_.EnterReadLock();

      if (providers_.ContainsKey(key))
      {
        result = providers_[key];
      }

      lock_.ExitReadLock();

      return result;
    }

    //---------------------------------------------------------------|
    public void AddServiceProvider(string key, object provider)
    //---------------------------------------------------------------|
    {
        lock_.EnterWriteLock();

        // A later registration under the same key replaces the earlier provider.
        if (providers_.ContainsKey(key))
        {
          providers_.Remove(key);
        }

        providers_[key] = provider;

        lock_.ExitWriteLock();
    }

    //---------------------------------------------------------------|
    public static CCWSingleton Instance { get; private set; }
    //---------------------------------------------------------------|
  }
}
