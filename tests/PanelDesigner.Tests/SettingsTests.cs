using JALROTIX.CommonLibrary.Runtime.SettingsManager;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcSettingsPackage.VM;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The settings package's view model over the bridge, as its settings pages use it.</summary>
    public class SettingsTests
    {
        [Fact]
        public void TerminalSettingChangedThroughTheViewModelReadsBack()
        {
            IPVcSettingsManager settings = BridgeTests.StartBridge();
            var vm = new VMRunTimeSettingService { m_Service = settings };
            vm.Brightness = 60;

            var stored = new ApplicationConfigService();
            Assert.True(settings.GetRuntimeProperties(ref stored));
            var reread = new VMRunTimeSettingService();
            reread.Initialize(stored);
            Assert.Equal(60u, reread.Brightness);
        }
    }
}
