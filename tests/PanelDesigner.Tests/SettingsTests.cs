using JALROTIX.CommonLibrary.Runtime.SettingsManager;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcSettingsPackage.Languages.VM;
using JALROTIX.PVcSettingsPackage.VM;
using VsShellHost;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The settings package's view model over the bridge, as its settings pages use it.</summary>
    [Collection("Shell")]
    public class SettingsTests
    {
        [Fact]
        public void TerminalSettingChangedThroughTheViewModelReadsBack()
        {
            IPVcSettingsManager settings = BridgeTests.StartBridge();
            // With the service set, changing Brightness writes through to the bridge.
            var vm = new VMRunTimeSettingService { m_Service = settings };
            vm.Brightness = 60;

            var stored = new ApplicationConfigService();
            // The stored properties are read into a new object, so the check does not read the
            // first view model.
            Assert.True(settings.GetRuntimeProperties(ref stored));
            var reread = new VMRunTimeSettingService();
            reread.Initialize(stored);
            // Brightness is unsigned, hence 60u.
            Assert.Equal(60u, reread.Brightness);
        }

        [Fact]
        public void LanguagesOpenOnAnApplicationWithNoTerminalLanguages()
        {
            ShellHost.Instance.Add(typeof(SPVcBridgeServices), BridgeTests.StartBridge());
            var languages = new LanguagesVM();
            // An application without terminal languages gives an empty list and no startup
            // language, and does not throw.
            Assert.Empty(languages.TerminalLanguageList);
            Assert.Null(languages.StartupAppLang);
        }
    }
}
