using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Moq;
using SELDALOR.AboutBox;
using SELDALOR.CatalogService;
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
            // the shell's configuration root, where the device manager package's [CcwCatalogService] registers its catalog
            uint handle = unchecked((uint)__VsLocalRegistryRootHandle.RegHandle_CurrentUser);
            string root = Root;
            Mock<ILocalRegistry4> registry = new Mock<ILocalRegistry4>();
            registry.Setup(r => r.GetLocalRegistryRootEx(It.IsAny<uint>(), out handle, out root)).Returns(0);
            ShellHost.Instance.Add(typeof(SLocalRegistry), registry.Object);
            CcwCatalogServiceAttribute catalog = typeof(SeldaLorDeviceManagerPackage).GetCustomAttribute<CcwCatalogServiceAttribute>();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Root + @"\" + CcwCatalogServiceAttribute.RegKeyName + @"\" + catalog.CatalogTypeGuid.ToString("B")))
            {
                key.SetValue("Class", catalog.CcwCatalogType.FullName);
                key.SetValue("Assembly", catalog.CcwCatalogType.Assembly.FullName);
                key.SetValue("Priority", catalog.Priority);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Root))
                key.SetValue("AppName", "Connected Components Workbench");

            AboutBoxViewModel about;
            try
            {
                about = new AboutBoxViewModel(Mock.Of<IAcfShell>(s => s.LocalRegistryRoot == Root));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(Root + @"\" + CcwCatalogServiceAttribute.RegKeyName);
                Registry.LocalMachine.DeleteSubKeyTree(Root);
            }

            Assert.Equal("About Connected Components Workbench", about.WindowTitle);
            Assert.Equal("Connected Components Workbench", about.ProductName);
            Assert.Equal(AboutBoxRes.AboutBoxStandardEditionCaption, about.ProductEdition);
            Assert.Null(about.SerialNumber);
            Component udc = about.ComponentInfo.Single();
            Assert.Equal("Unified Device Configuration", udc.Name);
            Assert.Equal(0, udc.ComponentLevel);
            Assert.Equal(typeof(BRIROTO.BasicObjects.ResultInfo).Assembly.GetName().Version.Major, udc.FullVersion.Major);
            Assert.NotNull(about.CopyInfoCommand);
        }
    }
}
