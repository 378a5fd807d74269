// Plays the host's build command for the project build checks (009): the shell with the workbench's Micro850 project
// open as its compiler leaves it, the shell utilities registered, a Micro850 configuration from the device database;
// CCWBuildManager.BuildAll runs on the default configuration, then with a Modbus slave at unit address 0 on the
// serial port, printing what it hands to the error list.
using System;
using System.Collections.Generic;
using System.IO;
using HabProImport;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.BuildTask;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using VsShellHost;
using SELDALOR.Vsx;

class Program
{
    // First: the shell hands the SDK its stand-in for WPF before anything asks for it.
    static readonly ShellHost shell = ShellHost.Instance;

    static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "BuildChecks");
        Directory.CreateDirectory(folder);
        ShellProject.Open(new Micro800CamLibrary("Controller", Path.Combine(folder, "Controller.ccwsln")));
        shell.Add(typeof(SVsOutputWindow), new VsShellHost.OutputWindow());
        string resourceFolder = Path.Combine(folder, "Micro850", "RES");
        Directory.CreateDirectory(resourceFolder);
        File.WriteAllText(Path.Combine(resourceFolder, "RES_SymbolsDebug.xtc"), string.Empty);
        HabProInvoke.Databases[folder + "\\PrjLibrary.mdb"] = new List<HabProInvoke.Resource> { new HabProInvoke.Resource { Name = "RES" } };
        var info = (DeviceInfo)DeviceInfo.Instance;
        info.Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));
        Console.WriteLine("Shell utilities registered: {0}", CCWShellUtilities.Instance != null);

        Build("Default configuration");
        info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).ComDriver = SerialPortObject.eComDriver.Modbus;
        var modbus = (ModbusSerialLinkObject)info.FindObject(SuperTDBConstants.GUID_Modbus, 2);
        modbus.ModbusRole = ModbusSerialLinkObject.eModbusRole.ModbusSlave;
        modbus.UnitAddress = 0;
        Build("Modbus slave at unit address 0");
    }

    // The error list the host hands to the build.
    class ErrorList : IErrorTaskService
    {
        public void Clear() { }
        public void ClearByFeature(Guid catId) { }
        public int AddErrorTask(CCWBuildError task) { Console.WriteLine("  error list: {0}", task.Description); return 0; }
    }

    static void Build(string name)
    {
        int errors = 0, warnings = 0;
        bool passed = new CCWBuildManager().BuildAll(null, "Controller", new ErrorList(), false, ref errors, ref warnings);
        Console.WriteLine("{0}: build {1}, {2} errors, {3} warnings", name, passed ? "passed" : "failed", errors, warnings);
    }
}
