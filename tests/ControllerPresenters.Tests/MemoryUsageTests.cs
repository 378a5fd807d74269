using System.Globalization;
using System.IO;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion;
using Xunit;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.ZalveLia5.DeviceManagement;

namespace ControllerPresenters.Tests
{
    // The memory page (136) over the project's controller: its limits from the target's description, the reservation
    // the user sets kept across a recalculation; what the program takes is known only after a compile.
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
    }
}
