using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

namespace ControllerPresenters.Tests
{
    // The DF1 driver page's presenter (136) over the DF1 driver of a Micro850 configuration's serial port (143).
    public class DF1DriverPresenterTests
    {
        [Fact]
        public void Mode_change_is_written_to_the_driver()
        {
            var info = Micro850.OpenConfiguration(Micro850.NewFolder());
            // The DF1 driver of the first embedded serial channel, fetched before the presenter is
            // made.
            var driver = (DF1ComDriverObject)info.FindObject(SuperTDBConstants.GUID_DF1, PPICDConstants.COMMSChannelID_EMBD_SERIAL_1);
            var presenter = new DF1DriverPresenter(PPICDConstants.COMMSChannelID_EMBD_SERIAL_1);

            // The new mode goes in through the presenter, the way a page edit does.
            presenter.ChangeValue(new IdentifiedValue(presenter.DF1ModeProp, DF1ComDriverObject.eDF1Mode.HD_Slave), this);

            // The object fetched before the change sees the new mode, so the presenter writes to
            // that same data model object.
            Assert.Equal(DF1ComDriverObject.eDF1Mode.HD_Slave, driver.DF1Mode);
            Assert.Equal(DF1ComDriverObject.eDF1Mode.HD_Slave, presenter.GetValue(presenter.DF1ModeProp).Value);
        }
    }
}
