using System;
using System.Threading;
using SELDALOR.CommServer;
using SELDALOR.PipeBase;
using SELDALOR.PipeClient;
using SELDALOR.PipeServer;

// Runs "SELDALOR.CommServer.exe -diag" and a pipe client in one process (Mono keeps named events
// inside the process that makes them), then stops the server the way "-kill" does.
// Usage: CommServerClient.exe [cip paths]
class CommServerClient
{
    static void Main(string[] args)
    {
        string server = typeof(PipeServerHost).Assembly.Location;
        Thread diag = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(server, new[] { "-diag" }));
        diag.Start();
        while (!EventWaitHandle.TryOpenExisting(Server.CCWServerReadyEvent, out EventWaitHandle ready))
            Thread.Sleep(100);

        Client client = new Client();
        Console.WriteLine("GetCIPPath: \"{0}\"", client.GetCIPPath());

        // A good path (the simulated device) and a bad one, each followed by a CIP request:
        // Get_Attribute_Single of the identity object's product name (class 1, instance 1, attribute 7).
        string[] paths = (args.Length > 0) ? args : new[] { @"AB_ETH-1\127.0.0.1", @"AB_ETH-1\127.0.0.2" };
        foreach (string path in paths)
        {
            PipeTransaction setPath = new SetCIPPathTransaction(path);
            bool set = client.SendMessage(ref setPath);
            Console.WriteLine("SetCIPPath({0}): {1} {2}", path, set, setPath.ErrorObject);
            Console.WriteLine("GetCIPPath: \"{0}\"", client.GetCIPPath());

            PipeTransaction identity = new CIPMessageTransaction(1, 1, 7, 0x0E);
            bool sent = client.SendMessage(ref identity);
            Console.WriteLine("CIP reply: {0} [{1}] {2}", sent,
                              BitConverter.ToString(((CIPMessageTransaction)identity).Data.ToArray()), identity.ErrorObject);
        }

        AppDomain.CurrentDomain.ExecuteAssembly(server, new[] { "-kill" });
        diag.Join();
    }
}
