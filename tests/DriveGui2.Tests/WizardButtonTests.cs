using BRIROTO.GUI.DpiDiagrams;
using BRIROTO.GUI.DpiWizards;
using BRIROTO.GUI.IBaseUserControl;
using Xunit;

namespace DriveGui2.Tests
{
    // J081/J100: the Wizards and Diagrams buttons are offered only when a wizard browser is installed.
    public class WizardButtonTests
    {
        [Fact]
        public void WithoutAWizardBrowserNeitherButtonIsOffered()
        {
            var port = new ModulePort(0, true, null, null, null);
            var wizards = new DpiWizardsActionButton { CurrentModulePort = port };
            var diagrams = new DpiDiagramsActionButton { CurrentModulePort = port };
            Assert.False(wizards.Supported);
            Assert.False(diagrams.Supported);
        }
    }
}
