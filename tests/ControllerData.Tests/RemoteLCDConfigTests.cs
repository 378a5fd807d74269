using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Xunit;

namespace ControllerData.Tests
{
    // The remote LCD configuration file (143): its control word packs the backlight mode (bits 0-1), the colour
    // (bits 3-4), the boot message (bit 6) and the serial port use (bit 10).
    public class RemoteLCDConfigTests
    {
        [Fact]
        public void Unconfiguring_the_remote_LCD_clears_only_the_serial_port_bit()
        {
            var lcd = new RemoteLCDConfig();
            lcd.ControlWord = (ushort)(lcd.ControlWord | (1 << 4)); // red backlight

            lcd.UserConfigured = false;

            Assert.Equal((ushort)0x0051, lcd.ControlWord);
        }
    }
}
