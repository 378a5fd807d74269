using System;
using System.Collections.Generic;
using System.IO;
using HabProImport;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.BuildTask;
using SELDALOR.CCWShellUtilities;
using SELDALOR.Vsx;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using VsShellHost;
using Xunit;

namespace BuildChecks.Tests
{
    // The project build checks (009): CCWBuildManager composes the build tasks and hands what they report to the
    // error list, as the host's build command does; here over a Micro850 configuration from the device database.
    public class BuildManagerTests
    {
        // Plays the error list the host hands to BuildAll.
        private class ErrorList : IErrorTaskService
        {
            public readonly List<CCWBuildError> Tasks = new List<CCWBuildError>();

            public void Clear() { Tasks.Clear(); }

            public void ClearByFeature(Guid catId) { }

            public int AddErrorTask(CCWBuildError task) { Tasks.Add(task); return Tasks.Count - 1; }
        }

        // The shell comes first: it hands the SDK its stand-in for WPF before anything asks for it.
        private readonly ShellHost shell = ShellHost.Instance;

        private DeviceInfo InitializeMicro850()
        {
            string folder = Path.Combine(Path.GetTempPath(), "BuildChecks.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The shell with the workbench's solution open (a Micro850 project, its configuration and resource), and
            // the shell utilities the build tasks reach through the singleton, as the host registers them.
            ShellProject.Open(new Micro800CamLibrary("Controller", Path.Combine(folder, "Controller.ccwsln")));
            shell.Add(typeof(SVsOutputWindow), new VsShellHost.OutputWindow());
            // The project as the workbench's compiler leaves it: the resource's symbol table and project database.
            string resourceFolder = Path.Combine(folder, "Micro850", "RES");
            Directory.CreateDirectory(resourceFolder);
            File.WriteAllText(Path.Combine(resourceFolder, "RES_SymbolsDebug.xtc"), string.Empty);
            HabProInvoke.Databases[folder + "\\PrjLibrary.mdb"] = new List<HabProInvoke.Resource> { new HabProInvoke.Resource { Name = "RES" } };
            var info = (DeviceInfo)DeviceInfo.Instance;
            info.Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));
            Assert.NotNull(CCWShellUtilities.Instance);
            return info;
        }

        private static bool Build(ErrorList errors, out int errorCount)
        {
            int warningCount = 0;
            errorCount = 0;
            return new CCWBuildManager().BuildAll(null, "Controller", errors, false, ref errorCount, ref warningCount);
        }

        private static void ModbusOnSerialPort(DeviceInfo info, ModbusSerialLinkObject.eModbusRole role, byte unitAddress)
        {
            info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).ComDriver = SerialPortObject.eComDriver.Modbus;
            var modbus = (ModbusSerialLinkObject)info.FindObject(SuperTDBConstants.GUID_Modbus, 2);
            modbus.ModbusRole = role;
            modbus.UnitAddress = unitAddress;
        }

        [Fact]
        public void Default_configuration_passes_and_an_invalid_serial_address_fails_with_one_error()
        {
            var info = InitializeMicro850();
            var errors = new ErrorList();
            int errorCount;

            Assert.True(Build(errors, out errorCount));
            Assert.Equal(0, errorCount);
            Assert.Empty(errors.Tasks);

            ModbusOnSerialPort(info, ModbusSerialLinkObject.eModbusRole.ModbusSlave, 0);
            Assert.False(Build(errors, out errorCount));

            Assert.Equal(1, errorCount);
            var error = Assert.Single(errors.Tasks);
            Assert.Equal(CCWBuildErrorType.Error, error.Type);
            Assert.Equal("Controller", error.Document);
        }

        [Fact]
        public void A_Modbus_master_needs_no_unit_address()
        {
            var info = InitializeMicro850();
            var errors = new ErrorList();
            int errorCount;
            ModbusOnSerialPort(info, ModbusSerialLinkObject.eModbusRole.ModbusMaster, 0);

            Assert.True(Build(errors, out errorCount));
            Assert.Empty(errors.Tasks);
        }
    }
}
