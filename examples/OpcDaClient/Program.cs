// Plays an OPC DA client against the ZalveLia OPC server in-process: starts the simulated target on the port given,
// runs the server's Main, then browses, reads, writes, subscribes and asks the server to shut down.
// The server reads its project folder and target port from its registry key (see the README).
using System;
using System.Threading;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;

class Program
{
  static int Main(string[] args)
  {
    int port = args.Length > 0 ? int.Parse(args[0]) : 1131;
    using (var target = new EtcpTargetSimulator.TargetSimulator(port))
    {
      var main = typeof(ZalveLia.OPC.DA.OpcForm).GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
      var server = new Thread(() => main.Invoke(null, null));
      server.SetApartmentState(ApartmentState.STA);
      server.Start();
      Thread.Sleep(3000);
      var opc = Application.Instance;
      Browse(opc, "", "");
      Print(opc.Read(new[] { "cfg1.res1.v_dint", "cfg1.res1.v_dint.3", "nosuch.item" }));
      Print(new[] { opc.Write("cfg1.res1.v_dint", 7) });
      Print(opc.Read(new[] { "cfg1.res1.v_dint", "cfg1.res1.v_dint.0", "cfg1.res1.v_dint.1" }));
      const string status = "cfg1.res1.ResourceManagement.Safety.RunningStatus";
      Print(new[] { opc.Write(status, 6) });   // stop the resource
      Print(opc.Read(new[] { status }));
      Print(new[] { opc.Write(status, 8) });   // start it again
      var sub = opc.Subscribe("cfg1.res1.v_int", 200, (id, v) => Console.WriteLine("change " + id + " = " + v));
      Thread.Sleep(1000);
      target.Poke(0x80, new byte[] { 0, 12 });  // v_int changes in the target
      Thread.Sleep(1500);
      opc.Unsubscribe(sub);
      opc.RequestShutdown();
      server.Join(30000);
    }
    return 0;
  }

  static void Browse(Application opc, string branch, string indent)
  {
    foreach (DaAddressSpaceElement e in opc.Browse(branch))
    {
      Console.WriteLine(indent + e.ItemId + (e.HasChildren ? "" : " (" + e.Datatype + ", " + e.AccessRights + ")"));
      if (e.HasChildren && indent.Length < 6) Browse(opc, e.ItemId, indent + "  ");
    }
  }

  static void Print(DaItemResult[] results)
  {
    foreach (var r in results) Console.WriteLine(r);
  }
}
