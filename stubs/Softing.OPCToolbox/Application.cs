// Stand-in for Softing's OPC toolbox (.NET layer over the native OTB and DCOM): the server object's lifecycle,
// and in-process the calls an OPC DA client makes (browse, read, write, subscribe, shutdown request).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Softing.OPCToolbox.Server
{
  public delegate uint ShutdownRequestHandler();

  /// <summary>The outcome of one item of a client call.</summary>
  public class DaItemResult
  {
    public string ItemId;
    public EnumResultCode Result;
    public ValueQT Value;
    public override string ToString() { return ItemId + ": 0x" + ((int)Result).ToString("X8") + " " + Value; }
  }

  public sealed class Application
  {
    static Application s_instance;
    static readonly object s_lock = new object();
    readonly Dictionary<string, DaAddressSpaceElement> m_index = new Dictionary<string, DaAddressSpaceElement>(StringComparer.Ordinal);
    bool m_running;

    public static Application Instance
    {
      get { lock (s_lock) { return s_instance ?? (s_instance = new Application()); } }
    }

    public Creator Creator { get; private set; }
    public DaAddressSpaceRoot DaAddressSpaceRoot { get; private set; }
    public event ShutdownRequestHandler ShutdownRequest;
    /// <summary>How long a client call waits for the server's workers to complete its requests.</summary>
    const int RequestTimeout = 10000;

    public int Initialize(Creator creator)
    {
      Creator = creator;
      DaAddressSpaceRoot = creator.CreateDaAddressSpaceRoot();
      return 0;
    }

    /// <summary>
    /// A registration switch registers (or removes) the program that the command line starts as a local server:
    /// HKLM\SOFTWARE\Classes\&lt;program name&gt;\LocalServer32 = its path. Then 1 (S_FALSE), which ends the program;
    /// E_FAIL when the registry refuses.
    /// </summary>
    public int ProcessCommandLine(string commandLine)
    {
      string line = (commandLine ?? "").Trim();
      int end = line.StartsWith("\"") ? line.IndexOf('"', 1) : line.IndexOfAny(new[] { ' ', '\t' });
      if (end < 0) end = line.Length;
      string program = line.Substring(0, end).Trim('"');
      foreach (string arg in line.Substring(end).Split(' ', '\t'))
      {
        string a = arg.Trim('"').ToLowerInvariant();
        bool register = a == "/regserver" || a == "-regserver";
        if (!register && a != "/unregserver" && a != "-unregserver")
          continue;
        string key = @"SOFTWARE\Classes\" + System.IO.Path.GetFileNameWithoutExtension(program);
        try
        {
          if (register)
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key + @"\LocalServer32"))
              k.SetValue("", System.IO.Path.GetFullPath(program));
          else
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }
        catch (Exception) { return (int)EnumResultCode.E_FAIL; }
        return (int)EnumResultCode.S_FALSE;
      }
      return 0;
    }

    public int Start() { m_running = true; return 0; }
    public int Ready() { return 0; }
    public int Stop() { m_running = false; return 0; }

    public int Terminate()
    {
      lock (s_lock) s_instance = null;
      return 0;
    }

    internal void Index(DaAddressSpaceElement element)
    {
      lock (m_index) m_index[element.ItemId] = element;
    }

    // ---- the client's side ----

    /// <summary>The children of a branch (null or "" for the root).</summary>
    public ArrayList Browse(string branchItemId)
    {
      CheckRunning();
      if (string.IsNullOrEmpty(branchItemId)) return DaAddressSpaceRoot.GetChildren();
      DaAddressSpaceElement el;
      lock (m_index) m_index.TryGetValue(branchItemId, out el);
      return el == null ? new ArrayList() : el.GetChildren();
    }

    public DaItemResult[] Read(string[] itemIds, int propertyId = 0)
    {
      return Execute(EnumTransactionType.READ, itemIds, null, propertyId);
    }

    public DaItemResult Write(string itemId, object value)
    {
      return Execute(EnumTransactionType.WRITE, new[] { itemId }, new[] { value }, 0)[0];
    }

    /// <summary>Lists the property ids of an item.</summary>
    public int[] QueryProperties(string itemId)
    {
      DaAddressSpaceElement el;
      if (Resolve(itemId, out el) != 0) return new int[0];
      ArrayList list;
      el.QueryProperties(out list);
      List<int> ids = new List<int>();
      if (list != null) foreach (DaProperty p in list) ids.Add(p.Id);
      return ids.ToArray();
    }

    /// <summary>Activates an item with an update rate; changes of value or quality go to the callback.</summary>
    public object Subscribe(string itemId, int updateRate, Action<string, ValueQT> onChange)
    {
      DaAddressSpaceElement el;
      int rc = Resolve(itemId, out el);
      if (rc != 0) return null;
      Subscription s = new Subscription { ItemId = itemId, Element = el, OnChange = onChange };
      el.Change(true, updateRate);
      el.UpdateRate = updateRate;
      if (el.IoMode == EnumIoMode.REPORT)
      {
        s.ReportHandler = delegate(DaAddressSpaceElement e, ValueQT v) { s.Report(v); };
        el.Reported += s.ReportHandler;
      }
      else
      {
        s.Timer = new Timer(delegate
        {
          if (!Monitor.TryEnter(s)) return;
          try { s.Report(Read(new[] { itemId })[0].Value); }
          catch (InvalidOperationException) { }
          finally { Monitor.Exit(s); }
        }, null, 0, Math.Max(updateRate, 10));
      }
      return s;
    }

    public void Unsubscribe(object subscription)
    {
      Subscription s = subscription as Subscription;
      if (s == null) return;
      if (s.Timer != null) s.Timer.Dispose();
      if (s.ReportHandler != null) s.Element.Reported -= s.ReportHandler;
      s.Element.Change(false, 0);
    }

    /// <summary>The client asks the server to shut down; the handlers run on a thread of their own.</summary>
    public void RequestShutdown()
    {
      ShutdownRequestHandler handler = ShutdownRequest;
      if (handler == null) return;
      Thread t = new Thread(delegate() { handler(); });
      t.Start();
      t.Join();
    }

    class Subscription
    {
      public string ItemId;
      public DaAddressSpaceElement Element;
      public Action<string, ValueQT> OnChange;
      public Timer Timer;
      public Action<DaAddressSpaceElement, ValueQT> ReportHandler;
      ValueQT m_last;

      public void Report(ValueQT v)
      {
        if (v == null) return;
        if (m_last != null && m_last.Quality == v.Quality && Equals(m_last.Data, v.Data)) return;
        m_last = v;
        OnChange(ItemId, v);
      }
    }

    void CheckRunning()
    {
      if (!m_running || DaAddressSpaceRoot == null) throw new InvalidOperationException("The OPC server is not running");
    }

    /// <summary>The tree first, then the root's query; an element accepted there is told it was added.</summary>
    int Resolve(string itemId, out DaAddressSpaceElement element)
    {
      CheckRunning();
      lock (m_index) m_index.TryGetValue(itemId, out element);
      if (element != null) return 0;
      AddressSpaceElement found;
      int rc = DaAddressSpaceRoot.QueryAddressSpaceElementData(itemId, out found);
      DaAddressSpaceElement data = found as DaAddressSpaceElement;
      if (rc != 0 || data == null) return rc != 0 ? rc : (int)EnumResultCode.E_INVALIDITEMID;
      // an element the root keeps under its UserData is served as it is; else the server's creator makes the
      // internal element from the data given, and it is told it was added
      element = DaAddressSpaceRoot.Cached(data.UserData);
      if (element != null) return 0;
      element = Creator.CreateInternalDaAddressSpaceElement(itemId, data.Name, data.UserData, IntPtr.Zero, IntPtr.Zero);
      element.IoMode = data.IoMode;
      element.AccessRights = data.AccessRights;
      element.Datatype = data.Datatype;
      element.HasChildren = data.HasChildren;
      element.RaiseAddedToAddressSpace();
      return 0;
    }

    DaItemResult[] Execute(EnumTransactionType type, string[] itemIds, object[] values, int propertyId)
    {
      DaItemResult[] results = new DaItemResult[itemIds.Length];
      List<DaRequest> requests = new List<DaRequest>();
      List<int> slots = new List<int>();
      for (int i = 0; i < itemIds.Length; i++)
      {
        results[i] = new DaItemResult { ItemId = itemIds[i] };
        DaAddressSpaceElement el;
        int rc = Resolve(itemIds[i], out el);
        if (rc == 0 && el.IoMode == EnumIoMode.NONE && propertyId == 0) rc = (int)EnumResultCode.E_INVALIDITEMID;
        if (rc != 0)
        {
          results[i].Result = (EnumResultCode)rc;
          continue;
        }
        DaRequest r = Creator.CreateRequest(type, IntPtr.Zero, el, propertyId, (IntPtr)(i + 1));
        if (values != null) r.Value = new ValueQT(ToDatatype(values[i], el.Datatype), EnumQuality.GOOD, DateTime.UtcNow);
        requests.Add(r);
        slots.Add(i);
      }
      if (requests.Count == 0) return results;
      DaTransaction tx = Creator.CreateTransaction(type, requests.ToArray(), IntPtr.Zero);
      ThreadPool.QueueUserWorkItem(delegate
      {
        if (type == EnumTransactionType.READ) tx.HandleReadRequests(); else tx.HandleWriteRequests();
      });
      tx.WaitEmpty(RequestTimeout);
      for (int k = 0; k < requests.Count; k++)
      {
        DaRequest r = requests[k];
        DaItemResult res = results[slots[k]];
        if (!r.IsCompleted)
        {
          r.Complete();
          res.Result = EnumResultCode.E_FAIL;
          res.Value = new ValueQT(null, EnumQuality.BAD, DateTime.UtcNow);
        }
        else
        {
          res.Result = r.Result;
          res.Value = r.Value;
        }
      }
      return results;
    }

    static object ToDatatype(object value, Type type)
    {
      if (value == null || type == null || type.IsInstanceOfType(value) || !(value is IConvertible)) return value;
      try { return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture); }
      catch (Exception) { return value; }
    }
  }
}
