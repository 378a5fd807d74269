/*
 * Runs the controller change manager in the VsShellHost shell. The test opens a project, registers
 * it and its resource with the bridge manager, and initializes the process's single DeviceInfo as
 * a Micro830. It then backs up that configuration, initializes the same file as a Micro850 and
 * converts. BackupConfiguration has to run while the old controller is loaded, and
 * ConvertConfiguration only after the new one is initialized. The results are read back from the
 * device info, from the resource and from the output panes of the DTE.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.ControllerChange;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using VsShellHost;
using Xunit;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Core.Authoring;

// Both test classes share the one DeviceInfo of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ControllerPresenters.Tests
{
    // The change-controller part (106) in the shell (VsShellHost) with the controller project open.
    public class ControllerChangeManagerTests
    {
        [Fact]
        public void Micro830_converted_to_Micro850_keeps_the_serial_port_and_reports_no_error()
        {
            string folder = Micro850.NewFolder();
            var project = new AcfCamProject("Controller", Path.Combine(folder, "Controller.ccwsln"));
            var resource = ShellProject.Open(project);
            // The project hands out the workbench's services, and its task structure is what the change carries over.
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.IAcfServiceProviderElement, project);
            var program = resource.Add(new AcfPou("Main"));
            ShellHost.Instance.Add(typeof(Microsoft.VisualStudio.Shell.Interop.SVsStatusbar), new Statusbar());
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.Resource, resource);
            // This DTE is the one whose output panes are read at the end of the test.
            var dte = (Dte)CCWBridgeManager.Instance.GetValue(CCWBridgeManagerConstants.ApplicationObject);

            var info = (DeviceInfo)DeviceInfo.Instance;
            // The Micro830 has no TCP/IP object, which is what makes its appearance after the
            // change meaningful.
            info.Initialize(CIPProductID.ABPLCProductID("2080-LC30-24QWB", 128, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));
            Assert.Null(info.FindObject<TCPIPObject>(SuperTDBConstants.GUID_TCPIP));
            // The baud rate is moved off its default, so that only a value carried over by the
            // conversion can pass the check further down.
            info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).BaudRate = 19200;
            // The backup is taken before the second Initialize replaces the device info's objects.
            ControllerChangeManager.Instance.BackupConfiguration("Micro850");
            resource.Remove(program); // the new controller's configuration starts without it
            info.Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));
            ControllerChangeManager.Instance.ConvertConfiguration();

            Assert.Equal(19200u, info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).BaudRate);
            Assert.Contains(resource.GetCollectionsItems<IAcfElement>(), (IAcfElement e) => e.Name == "Main");
            // The converted Micro850 configuration gains the TCP/IP object that the Micro830
            // lacked.
            Assert.NotNull(info.FindObject<TCPIPObject>(SuperTDBConstants.GUID_TCPIP));
            // The text of every pane is joined, so the check does not depend on which pane the
            // conversion writes to.
            string output = string.Concat(((DteToolWindows)dte.ToolWindows).DteOutputWindow.OutputWindowPanes.Cast<DteOutputWindowPane>().Select(p => p.Text));
            Assert.NotEmpty(output);
            Assert.DoesNotContain("Error", output);
        }

        [Fact]
        public void A_plain_text_message_is_written_to_the_output_pane_as_it_is()
        {
            // A fresh DTE is registered, so its panes hold only what this test writes.
            var dte = new Dte();
            ShellHost.Instance.Add(typeof(EnvDTE.DTE), dte);
            Assert.NotNull(SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance); // registers the shell utilities, as the workbench does

            ControllerChangeOutput.Instance.WriteToOutputWindowPane(new List<OutputMessage> { new OutputMessage("Plain line", MessageType.Text) }, true, string.Empty);

            string output = string.Concat(((DteToolWindows)dte.ToolWindows).DteOutputWindow.OutputWindowPanes.Cast<DteOutputWindowPane>().Select(p => p.Text));
            // An exact match: the plain text message gets no prefix, no suffix and no line break.
            Assert.Equal("Plain line", output);
        }
    }
}
