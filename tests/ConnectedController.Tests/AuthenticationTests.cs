using System;
using System.IO;
using System.Security;
using System.Threading;
using SELDALOR.CommServer;
using SELDALOR.IXL;
using SELDALOR.Micro800.AuthenticationProtocol;
using SELDALOR.PipeBase;
using SELDALOR.PipeClient;
using SELDALOR.PipeServer;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Xunit;
using static TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectedController.Tests
{
    // SELDALOR.CommServer.exe's Main runs once in this process (Mono keeps named events inside the
    // process that makes them); the simulated Micro800 controller sits at 127.0.0.2. The project's
    // controller, a Micro850 like the simulated one, is opened first, as the workbench does before
    // its shell utilities (004) run.
    [CollectionDefinition("Controller")]
    public class ControllerCollection : ICollectionFixture<CommServerFixture>
    {
    }

    public sealed class CommServerFixture : IDisposable
    {
        /// <summary>
        /// This is the assembly that holds PipeServerHost. ExecuteAssembly runs its entry point in
        /// this AppDomain.
        /// </summary>
        static readonly string Exe = typeof(PipeServerHost).Assembly.Location;
        readonly Thread server_;

        public CommServerFixture()
        {
            // The shell is there before the workbench's parts run (Mono never retries an assembly
            // reference that once failed to load, such as the SDK's to WPF).
            VsShellHost.ShellHost shell = VsShellHost.ShellHost.Instance;
            // The server and the workbench parts resolve relative paths against the current
            // directory, so it is pinned to the test output folder first.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Environment.SetEnvironmentVariable("FENLERO_SIM_DEVICES", @"AB_ETH-1\127.0.0.1;AB_ETH-1\127.0.0.2:M800");
            // ExecuteAssembly returns only when Main does, so the server gets its own thread.
            server_ = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(Exe, new[] { "-diag" }));
            server_.Start();
            // This polls every 50 ms until the server has created its ready event. There is no
            // timeout, so a server that never gets ready hangs the fixture.
            while (!EventWaitHandle.TryOpenExisting(Server.CCWServerReadyEvent, out EventWaitHandle ready))
                Thread.Sleep(50);
            string folder = Path.Combine(Path.GetTempPath(), "ConnectedController.Tests");
            // CreateDirectory does nothing if the folder is left from an earlier run.
            Directory.CreateDirectory(folder);
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
            ((DeviceInfo)DeviceInfo.Instance).Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")),
                "Controller", Path.Combine(folder, "Controller.cfg"));
            ShellProject.OpenWithDataTypes(Path.Combine(folder, "Controller.ccwsln"));
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.ExecuteAssembly(Exe, new[] { "-kill" });
            // Join waits at most 10 s. Disposal ends even if the server thread is still running.
            server_.Join(10000);
        }
    }

    [Collection("Controller")]
    public class AuthenticationTests : IDisposable
    {
        static readonly string Owner = TorvaZa.ConnectedComponentsWorkbench.IXL.OwnerID.MyOwnerID.ToString();
        const string Target = "2080-LC50-24QWB";
        readonly IXLClient client_ = new IXLClient();

        /// <summary>
        /// xUnit builds one instance per test, so the path is set before every test. The fixture
        /// parameter makes the server start first.
        /// </summary>
        public AuthenticationTests(CommServerFixture server)
        {
            PipeTransaction setPath = new SetCIPPathTransaction(@"AB_ETH-1\127.0.0.2");
            // Prefixing with "" gives a message string even when ErrorObject is null.
            Assert.True(client_.SendMessage(ref setPath), "" + setPath.ErrorObject);
        }

        // Each test leaves the controller idle with no password.
        public void Dispose()
        {
            EndKeyedAccess();
        }

        static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (char c in text)
                secure.AppendChar(c);
            return secure;
        }

        // Runs one protocol as the IXLClient extensions do; true when it ran to its end.
        bool Run(Action<Authenticator> initialize, out AuthenticationErrorObject error)
        {
            // The error is read before the authenticator is disposed.
            using (var authenticator = new Authenticator(client_))
            {
                initialize(authenticator);
                bool done = authenticator.ExecuteProtocol();
                error = authenticator.AuthenticationErrorObject;
                return done;
            }
        }

        void EndKeyedAccess()
        {
            PipeTransaction end = IXLConfigMessageTransactions.EndKeyedAccessPacket();
            Assert.True(client_.SendMessage(ref end));
        }

        [Fact]
        public void RightPasswordSucceedsWrongOneIsAPrivilegeViolation()
        {
            AuthenticationErrorObject error;
            // A password can only be set inside keyed access. Ending that access lets the next
            // step find the controller Idle_Protected.
            Assert.True(Run(a => a.Initialize(KeyedState.Idle_Unprotected, Owner), out error));
            Assert.True(Run(a => a.InitializeSetPassword(KeyedState.Active_Unprotected, Owner, Target, Secure("secret")), out error));
            EndKeyedAccess();

            // A wrong password still reaches the controller, which refuses it with a privilege
            // violation.
            AuthenticationErrorObject wrong = client_.Authenticate_VerifiedAccess(KeyedState.Idle_Protected, Owner, Target, Secure("guess"));
            Assert.True(wrong.MessageDelivered);
            Assert.Equal(CIPResponse_GeneralStatus.PrivilegeViolation, wrong.GeneralStatus);
            Assert.Equal(PrivilegeViolation_ExtendedError.VerifiedAccessAuthenticationFailure, wrong.ExtendedError);

            Assert.True(Run(a => a.Initialize(KeyedState.Idle_Protected, Owner, Target, Secure("secret")), out error));
            Assert.Null(error);
            // Clearing the password is needed because Dispose only ends keyed access, and the next
            // test expects no password.
            Assert.True(Run(a => a.InitializeClearPassword(KeyedState.Active_Verified, Owner, Target, Secure("secret")), out error));
        }

        [Fact]
        public void SetChangeAndClearAPassword()
        {
            AuthenticationErrorObject error;
            Assert.True(Run(a => a.Initialize(KeyedState.NotSecured, Owner), out error));
            Assert.True(Run(a => a.InitializeSetPassword(KeyedState.PartiallySecured, Owner, Target, Secure("first")), out error));
            // The change needs the password in force: a wrong old one is refused.
            Assert.False(Run(a => a.InitializeChangePassword(KeyedState.PartiallyUnlocked, Owner, Target, Secure("other"), Secure("second")), out error));
            // On a refusal the error object is filled, so it is not null here.
            Assert.Equal(CIPResponse_GeneralStatus.PrivilegeViolation, error.GeneralStatus);
            Assert.True(Run(a => a.InitializeChangePassword(KeyedState.PartiallyUnlocked, Owner, Target, Secure("first"), Secure("second")), out error));
            Assert.True(Run(a => a.InitializeClearPassword(KeyedState.PartiallyUnlocked, Owner, Target, Secure("second")), out error));
            // With no password left, access with the default key passes again.
            EndKeyedAccess();
            Assert.True(Run(a => a.Initialize(KeyedState.NotSecured, Owner), out error));
        }

        [Fact]
        public void AStateThatDoesNotFitTheOperationSendsNothing()
        {
            AuthenticationErrorObject error;
            Assert.False(Run(a => a.InitializeSetPassword(KeyedState.Secured, Owner, Target, Secure("x")), out error));
            // False with a null error means the protocol stopped before any message went out.
            Assert.Null(error);
        }

        [Fact]
        public void TheControllerModeIsReadAndChanged()
        {
            Assert.True(client_.RunMode());
            Assert.Equal(ControllerOperatingState.Run, client_.GetControllerMode());
            Assert.True(client_.ProgramMode());
            Assert.Equal(ControllerOperatingState.Program, client_.GetControllerMode());
        }
    }
}
