using System.Collections.Generic;
using System.Threading;
using SELDALOR.IXL;
using SELDALOR.Micro800Controller;
using SELDALOR.PipeBase;
using SELDALOR.PipeClient;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using Xunit;

namespace ConnectedController.Tests
{
    [Collection("Controller")]
    public class GoOnlineTests
    {
        // Going online from the workbench's UI thread, inside the shell (its global service provider),
        // after the client had the server open a connection: going online disposes that one and opens
        // its own, whose FenleRo thread serves it. The connection manager (026) takes this thread's
        // context when first used and sends its mutex request there (run in place here: this thread
        // pumps no messages). The state
        // machine selects the path, connects, checks the identity against the project's controller,
        // takes keyed access, checks the password and reads the status file, then reports online;
        // the mode changes go through that file.
        [Fact]
        public void GoingOnlineReadsTheModeAndReportsTheModeChanges()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var controller = SELDALOR.Micro800Controller.ConnectedController.Instance;
            var modes = new List<ControllerMode>();
            var online = new List<bool>();
            controller.ControllerStateChanged += (s, e) => modes.Add(((IControllerStateChange)e).CurrentControllerMode);
            // The module keeper (124) hands the controller's state changes on to the module editors.
            var keeperModes = new List<ControllerMode>();
            new SELDALOR.IOFramework.ModuleKeeper().ControllerStateChanged += (s, e) => keeperModes.Add(e.CurrentControllerMode);
            controller.IsOnlineChanged += (s, e) => online.Add(controller.IsOnline);
            controller.SetSelectedPath(@"AB_ETH-1\127.0.0.2");
            PipeTransaction setPath = new SetCIPPathTransaction(@"AB_ETH-1\127.0.0.2");
            Assert.True(new IXLClient().SendMessage(ref setPath));
            try
            {
                controller.GoOnline(UserAction.Online);
                Assert.True(Assert.Single(online));
                Assert.Equal(ControllerMode.Program, Assert.Single(modes));

                Assert.True(controller.ProgramMode());
                Assert.True(controller.RunMode());
                Assert.Equal(ControllerMode.Run, modes[modes.Count - 1]);
                Assert.Equal(ControllerMode.Run, controller.GetCurrentControllerMode());
                Assert.True(controller.ProgramMode());
                Assert.Equal(ControllerMode.Program, controller.GetCurrentControllerMode());
                Assert.Equal(modes, keeperModes);

                // the transaction manager (060) takes the next stream once going online has ended
                controller.GoOffline();
                Assert.Equal(new[] { true, false }, online);
            }
            finally
            {
                if (controller.IsOnline)
                    controller.GoOffline();
            }
        }
    }
}
