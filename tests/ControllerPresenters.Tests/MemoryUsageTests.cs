using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.ZalveLia5.DeviceManagement;

namespace ControllerPresenters.Tests
{
    // The memory page (136) over the project's controller: its limits from the target's description, the reservation
    // the user sets kept across a recalculation; what the program takes is known only after a compile. The memory
    // module pages' status base over the controller's memory module and status changes.
    public class MemoryUsageTests
    {
        [Fact]
        public void Memory_page_shows_the_targets_limits_and_keeps_the_reservation()
        {
            string folder = Micro850.NewFolder();
            var target = new Isa5Target("2080-LC50-24QWB");
            target.CustomFields["DeviceCodeLimit"] = "10000";
            target.CustomFields["DeviceDataLimit"] = "4000";
            ShellProject.Open(new AcfCamProject("Controller", Path.Combine(folder, "Controller.ccwsln")), target);

            var page = new MemoryUsageViewModel(CCWBridgeManager.Instance);
            Assert.Equal(10000.ToString("N0", CultureInfo.CurrentUICulture), page.MaxMemory);
            Assert.Equal(PresentationAndUIRes.MemoryCtrlInvalidValue, page.MemoryDataUsage);

            // Setting it stores it and recalculates the page's memory.
            page.TempVariableReservedBytes = 1024;
            Assert.Equal(1024u, page.TempVariableReservedBytes);
            page.CleanUp();
        }

        // A memory module page made with the device info and controller named.
        private class StatusPage : SystemStatusUpdater
        {
            public int StatusChanges;
            public StatusPage(IDeviceInfo info, ConnectedController controller) : base(info, controller) { }
            public MemoryModule Module { get { return MemoryModule; } }
            protected override void ControllerSystemStatusChanged(object sender, EventArgs e) { StatusChanges++; base.ControllerSystemStatusChanged(sender, e); }
        }

        [Fact]
        public void Page_made_with_the_controller_named_reads_the_memory_module_and_follows_status_changes()
        {
            var info = Micro850.OpenConfiguration(Micro850.NewFolder());
            var page = new StatusPage(info, ConnectedController.Instance);

            // the controller reports a status change, as its status upload does
            typeof(ConnectedController).GetMethod("OnSystemStatusChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ConnectedController.Instance,
                new object[] { new SystemStatusChange(info.FindObject<SystemStatus>(SuperTDBConstants.GUID_StatusFile)) });
            page.CleanUp();

            Assert.NotNull(page.Module);
            Assert.Same(info.FindObject(SuperTDBConstants.GUID_MemoryModule, 0xFFFF), page.Module);
            Assert.Equal(1, page.StatusChanges);
        }
    }
}
