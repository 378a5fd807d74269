using System.Linq;
using Microsoft.Win32;
using Moq;
using SELDALOR.AboutBox;
using SELDALOR.Core.Globalization;
using SELDALOR.DeviceManager;
using VsShellHost;
using ZalveLia.Acf.Core.Shell;
using Xunit;

namespace ShellPackages.Tests
{
    /// <summary>
    /// The about box's data (019's AboutBoxViewModel, the window's DataContext) made with the workbench shell: the
    /// product name from the shell's registry root, the standard edition (the licence stand-in refuses), no serial
    /// number (the security client gives none) and the components of the catalog providers registered with the shell.
    /// </summary>
    [Collection("Shell")]
    public class AboutBoxTests
    {
        private const string Root = @"Software\Fenlevio\ShellPackagesTests";

        [Fact]
        public void ShowsTheProductTheStandardEditionNoSerialAndTheRegisteredCatalogsComponents()
        {
            // the device manager package registered with the shell (its [CcwCatalogService]), and the product's name
            LocalRegistry.Register(typeof(SeldaLorDeviceManagerPackage));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Root))
                key.SetValue("AppName", "CCW");

            AboutBoxViewModel about;
            try
            {
                about = new AboutBoxViewModel(Mock.Of<IAcfShell>(s => s.LocalRegistryRoot == Root));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Root);
            }

            Assert.Equal("About CCW", about.WindowTitle);
            Assert.Equal("CCW", about.ProductName);
            Assert.Equal(AboutBoxRes.AboutBoxStandardEditionCaption, about.ProductEdition);
            Assert.Null(about.SerialNumber);
            Component udc = about.ComponentInfo.Single(c => c.Name == "Unified Device Configuration");
            Assert.Equal(0, udc.ComponentLevel);
            Assert.Equal(typeof(BRIROTO.BasicObjects.ResultInfo).Assembly.GetName().Version.Major, udc.FullVersion.Major);
        }
    }
}
