using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net.Appender;
using Microsoft.Win32;
using Softing.OPCToolbox.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OpcDa.Tests
{
  /// <summary>
  /// Runs the server's Main on a thread against the simulated target, with the sample project in the registry key.
  /// </summary>
  public class ServerFixture : IDisposable
  {
    public readonly EtcpTargetSimulator.TargetSimulator Target = new EtcpTargetSimulator.TargetSimulator(0);
    public readonly MemoryAppender Log = new MemoryAppender();
    readonly Thread main;

    public ServerFixture()
    {
      // on the server's logger, which its XML configuration leaves alone
      ((log4net.Repository.Hierarchy.Logger)log4net.LogManager.GetLogger(typeof(ZalveLia.OPC.DA.OpcForm)).Logger).AddAppender(Log);
      string dir = AppDomain.CurrentDomain.BaseDirectory;
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZalveLia\CAMOPCServer"))
      {
        key.SetValue("ProjectPath", Path.Combine(dir, "SampleProject"));
        key.SetValue("TargetType", "1");
        key.SetValue("TargetTcpPort", Target.Port.ToString());
        key.SetValue("HideMessageBox", "1");
      }
      MethodInfo entry = typeof(ZalveLia.OPC.DA.OpcForm).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
      main = new Thread(() => entry.Invoke(null, null));
      main.SetApartmentState(ApartmentState.STA);
      main.Start();
      for (int i = 0; i < 200 && !Logged("Variable added"); i++) Thread.Sleep(100);
    }

    public Application Opc { get { return Application.Instance; } }

    public bool Logged(string text)
    {
      return Log.GetEvents().Any(e => e.RenderedMessage.Contains(text));
    }

    /// <summary>Reads until the value has the quality wanted or 10 s pass.</summary>
    public DaItemResult ReadUntil(string itemId, Func<DaItemResult, bool> done)
    {
      DaItemResult r = null;
      for (int i = 0; i < 50; i++)
      {
        r = Opc.Read(new[] { itemId })[0];
        if (done(r)) break;
        Thread.Sleep(200);
      }
      return r;
    }

    /// <summary>Asks the server to shut down; true when Main has returned.</summary>
    public bool Shutdown()
    {
      Opc.RequestShutdown();
      return main.Join(20000);
    }

    public void Dispose()
    {
      if (main.IsAlive) Shutdown();
      Target.Dispose();
      ((log4net.Repository.Hierarchy.Logger)log4net.LogManager.GetLogger(typeof(ZalveLia.OPC.DA.OpcForm)).Logger).RemoveAppender(Log);
    }
  }
}
