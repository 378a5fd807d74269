// "serial <baud> [folder]": plays the serial port page's view over the presenter (136): sets the embedded serial
// port's baud rate through SerialPortPresenter, saves the configuration, reads it back and prints the rate; a rate
// the port does not offer is refused (it has no value in the presenter's range).
using System;
using System.IO;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

static class SerialPortMode
{
    public static void Run(DeviceInfo info, string folder, uint baudRate)
    {
        var presenter = SerialPortPresenter.GetInstance(PPICDConstants.COMMSChannelID_EMBD_SERIAL_1);
        IdentifiedValue value = presenter.BaudRateProp.GetWrappedValue(baudRate, PropDescriptor.GetWrappedValueOption.Null);
        if (value == null)
        {
            Console.WriteLine("Baud rate {0} refused: the serial port offers {1}", baudRate, string.Join(", ", SerialPortObject.eBaudRate));
            return;
        }
        presenter.ChangeValue(value, null);
        string file = Path.Combine(folder, "Micro850.cfg");
        info.Write(file);
        info.Read(file);
        Console.WriteLine("{0}: {1} baud, read back from {2}", presenter.BaudRateProp.Text, info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).BaudRate, file);
    }
}
