using System;
using System.Security;
using System.Threading;
using SELDALOR.CCWShellUtilities;
using SELDALOR.CommServer;
using SELDALOR.Micro800.AuthenticationProtocol;
using SELDALOR.PipeBase;
using SELDALOR.PipeClient;
using SELDALOR.PipeServer;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.IXL;
using static TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard;

// Runs the communication server (003) in this process and authenticates to the simulated Micro800
// controller (FENLERO_SIM_DEVICES entry ending in ":M800", here AB_ETH-1\127.0.0.2): access with no
// password, set one, a wrong and the right password, change it and clear it; read the mode, change
// it to run and back to program; find the shell utilities (004) through the singleton.
// Usage: ConnectedController.exe [password]
class ConnectedControllerExample
{
    static SecureString Secure(string text)
    {
        var secure = new SecureString();
        foreach (char c in text)
            secure.AppendChar(c);
        return secure;
    }

    static void Main(string[] args)
    {
        string password = args.Length > 0 ? args[0] : "secret";
        Environment.SetEnvironmentVariable("FENLERO_SIM_DEVICES", @"AB_ETH-1\127.0.0.2:M800");
        string server = typeof(PipeServerHost).Assembly.Location;
        Thread diag = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(server, new string[0]));
        diag.Start();
        while (!EventWaitHandle.TryOpenExisting(Server.CCWServerReadyEvent, out EventWaitHandle ready))
            Thread.Sleep(100);

        IXLClient client = new IXLClient();
        PipeTransaction setPath = new SetCIPPathTransaction(@"AB_ETH-1\127.0.0.2");
        Console.WriteLine("SetCIPPath: {0} {1}", client.SendMessage(ref setPath), setPath.ErrorObject);
        string owner = OwnerID.MyOwnerID.ToString();
        const string target = "2080-LC50-24QWB";
        Show("access, no password", client.Authenticate_UnverifiedAccess(KeyedState.NotSecured, owner));
        Show("set password", client.Authenticate_SetPassword(KeyedState.PartiallySecured, owner, target, Secure(password)));
        PipeTransaction end = IXLConfigMessageTransactions.EndKeyedAccessPacket();
        Console.WriteLine("end keyed access: {0}", client.SendMessage(ref end));
        Show("access, wrong password", client.Authenticate_VerifiedAccess(KeyedState.Secured, owner, target, Secure(password + "x")));
        Show("access, right password", client.Authenticate_VerifiedAccess(KeyedState.Secured, owner, target, Secure(password)));
        Show("change password", client.Authenticate_ChangePassword(KeyedState.PartiallyUnlocked, owner, target, Secure(password), Secure("new" + password)));
        Show("clear password", client.Authenticate_ClearPassword(KeyedState.PartiallyUnlocked, owner, target, Secure("new" + password)));
        Console.WriteLine("mode: {0}", client.GetControllerMode());
        Console.WriteLine("to run: {0}, mode: {1}", client.RunMode(), client.GetControllerMode());
        Console.WriteLine("to program: {0}, mode: {1}", client.ProgramMode(), client.GetControllerMode());
        Console.WriteLine("shell utilities found through the singleton: {0}",
            ReferenceEquals(CCWShellUtilities.Instance, CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities)));

        AppDomain.CurrentDomain.ExecuteAssembly(server, new[] { "-kill" });
        diag.Join();
    }

    static void Show(string step, AuthenticationErrorObject error)
    {
        Console.WriteLine("{0}: {1}", step, error == null ? "ok"
            : string.Format("{0} / {1} (delivered {2})", error.GeneralStatus, error.ExtendedError, error.MessageDelivered));
    }
}
