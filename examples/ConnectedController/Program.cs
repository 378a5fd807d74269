using System;
using System.IO;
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
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using VsShellHost;
using static TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard;

// Runs the communication server (003) in this process and authenticates to the simulated Micro800
// controller (FENLERO_SIM_DEVICES entry ending in ":M800", here AB_ETH-1\127.0.0.2): access with no
// password, set one, a wrong and the right password, change it and clear it; read the mode, change
// it to run and back to program; go online through the connected controller (072) and change
// the mode there, then go offline; find the shell utilities (004) through the singleton and check a
// good and a bad variable name against the project. The shell (VsShellHost) is there first, with
// the project open in it, as the workbench's shell would be.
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
        GC.KeepAlive(ShellHost.Instance); // the shell is there first, as in the workbench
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
        GoOnline();
        Console.WriteLine("shell utilities found through the singleton: {0}",
            ReferenceEquals(CCWShellUtilities.Instance, CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities)));
        foreach (string name in new[] { "Motor_Speed", "TON", "1st" })
        {
            CCWShellUtilities.Instance.ValidateVariableCreation(name, "DINT", out string error);
            Console.WriteLine("variable {0} DINT: {1}", name, error ?? "valid");
        }

        AppDomain.CurrentDomain.ExecuteAssembly(server, new[] { "-kill" });
        diag.Join();
    }

    const string target = "2080-LC50-24QWB";

    // Goes online through the connected controller (072) from this thread as the workbench's UI
    // thread (its context runs the connection manager's requests in place), with the project's
    // controller a Micro850 like the simulated one, open in the shell; then program and run mode.
    static void GoOnline()
    {
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        string folder = Path.Combine(Path.GetTempPath(), "ConnectedController");
        Directory.CreateDirectory(folder);
        CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
        CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
        ((DeviceInfo)DeviceInfo.Instance).Initialize(CIPProductID.ABPLCProductID(target, 136, new MajorMinorRevision("8.1")),
            "Controller", Path.Combine(folder, "Controller.cfg"));
        ShellProject.OpenWithDataTypes(Path.Combine(folder, "Controller.ccwsln"));
        var controller = SELDALOR.Micro800Controller.ConnectedController.Instance;
        controller.IsOnlineChanged += (s, e) => Console.WriteLine("IsOnlineChanged: online {0}", controller.IsOnline);
        controller.ControllerStateChanged += (s, e) => Console.WriteLine("ControllerStateChanged: {0}", controller.GetCurrentControllerMode());
        controller.SetSelectedPath(@"AB_ETH-1\127.0.0.2");
        controller.GoOnline(UserAction.Online);
        Console.WriteLine("online: {0}, mode: {1}", controller.IsOnline, controller.GetCurrentControllerMode());
        Console.WriteLine("to program: {0}, mode: {1}", controller.ProgramMode(), controller.GetCurrentControllerMode());
        Console.WriteLine("to run: {0}, mode: {1}", controller.RunMode(), controller.GetCurrentControllerMode());
        controller.GoOffline();
    }

    static void Show(string step, AuthenticationErrorObject error)
    {
        Console.WriteLine("{0}: {1}", step, error == null ? "ok"
            : string.Format("{0} / {1} (delivered {2})", error.GeneralStatus, error.ExtendedError, error.MessageDelivered));
    }
}

