using System.IO;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

namespace ControllerPresenters.Tests
{
    // The serial port page's presenter (136) over a Micro850 configuration of the data model (143).
    public class SerialPortPresenterTests
    {
        [Fact]
        public void Baud_rate_change_is_written_with_the_device_info_and_a_rate_off_the_list_is_refused()
        {
            string folder = Micro850.NewFolder();
            var info = Micro850.OpenConfiguration(folder);

            var presenter = SerialPortPresenter.GetInstance(PPICDConstants.COMMSChannelID_EMBD_SERIAL_1);
            IdentifiedValue rate = presenter.BaudRateProp.GetWrappedValue(9600u, PropDescriptor.GetWrappedValueOption.Null);
            Assert.NotNull(rate);
            presenter.ChangeValue(rate, this);
            Assert.Equal(9600u, presenter.GetValue(presenter.BaudRateProp).Value);

            string file = Path.Combine(folder, "Micro850.cfg");
            info.Write(file);
            info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).BaudRate = 38400;
            info.Read(file);
            Assert.Equal(9600u, info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).BaudRate);

            // A rate the port does not offer has no value in the presenter's range, so the page cannot set it.
            Assert.Null(presenter.BaudRateProp.GetWrappedValue(12345u, PropDescriptor.GetWrappedValueOption.Null));
        }
    }
}
