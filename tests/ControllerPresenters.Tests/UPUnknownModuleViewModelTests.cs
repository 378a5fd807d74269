using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.UPModule;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

namespace ControllerPresenters.Tests
{
    // The unknown plug-in page (136) over a plug-in module that the I/O configuration (143) holds under its UP type.
    public class UPUnknownModuleViewModelTests
    {
        [Fact]
        public void Page_finds_the_plug_in_of_the_slot_and_shows_its_vendor()
        {
            var info = Micro850.OpenConfiguration(Micro850.NewFolder());
            var ioConfig = info.FindObject<IOConfig>(SuperTDBConstants.GUID_IOConfig);
            // The module goes into slot 1 under the UP type, the slot the page is built for below.
            ioConfig.AddUPModule(1, new UPIOModule { VendorID = 1, PhysicalID = 0xC0, ProductType = 7, ProductCode = 0xC0 });

            var page = new UPUnknownModuleViewModel(1);

            // The page holds the configuration's own module object, not a copy.
            Assert.Same(ioConfig.FindModule(IOObjectStructureElement.eIOType.UP, 1), page.IOObjectUP);
            // Vendor ID 1 is shown as the vendor name constant.
            Assert.Equal(PPICDConstants.Vender_Name_RA, page.VendorName);
        }
    }
}
