// "change [folder]": plays the workbench for the change-controller part (106): the shell (VsShellHost) with the
// controller project open, a Micro830 configuration with its serial baud rate set, backed up through
// ControllerChangeManager; then the Micro850 configuration the new project gets, the backup converted into it, the
// serial and Ethernet settings and the messages of the output window's conversion pane printed.
using System;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.ControllerChange;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using VsShellHost;

static class ChangeControllerMode
{
    public static void Run(string folder)
    {
        Directory.CreateDirectory(folder);
        var project = new SELDALOR.Vsx.Micro800CamLibrary("Controller", Path.Combine(folder, "Controller.ccwsln"));
        var resource = ShellProject.Open(project);
        var dte = (Dte)CCWBridgeManager.Instance.GetValue(CCWBridgeManagerConstants.ApplicationObject);
        ShellHost.Instance.Add(typeof(Microsoft.VisualStudio.Shell.Interop.SVsStatusbar), new Statusbar());
        CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.Resource, resource);
        CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.IAcfServiceProviderElement, project);

        var info = (DeviceInfo)DeviceInfo.Instance;
        info.Initialize(CIPProductID.ABPLCProductID("2080-LC30-24QWB", 128, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));
        info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).BaudRate = 19200;

        ControllerChangeManager.Instance.BackupConfiguration("Micro850");
        info.Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));
        ControllerChangeManager.Instance.ConvertConfiguration();
        Console.WriteLine("Serial port: {0} baud", info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).BaudRate);
        Console.WriteLine("TCP/IP (the Micro830 has none; the Micro850's own): address 0x{0:X8}", info.FindObject<TCPIPObject>(SuperTDBConstants.GUID_TCPIP).InterfaceConfiguration.IPAddress);
        foreach (DteOutputWindowPane pane in ((DteToolWindows)dte.ToolWindows).DteOutputWindow.OutputWindowPanes)
            Console.WriteLine("{0}:{1}{2}", pane.Name, Environment.NewLine, pane.Text);
    }
}
