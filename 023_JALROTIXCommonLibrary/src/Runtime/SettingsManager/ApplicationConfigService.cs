using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.CommonLibrary.Runtime.SettingsManager
{
    /// <summary>
    /// Settings the designer carries for a terminal, each property tagged with the name it has in
    /// the runtime. Every value except IsSetTerminalOnFirstLoad is nullable, and null means no
    /// value has been given for that setting.
    /// </summary>
    public class ApplicationConfigService
    {
        /// <summary>
        /// Gets or sets the is set terminal on first load.
        /// </summary>
        /// <value>The is set terminal on first load.</value>
        [RuntimeProperty(Name = "IsSetTerminalOnFirstLoad")]
        public bool IsSetTerminalOnFirstLoad { get; set; }

        /// <summary>
        /// Gets the brightness.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueIntensity")]
        public uint? Brightness { get; set; }

        /// <summary>
        /// Gets the contrast.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueContrast")]
        public uint? Contrast { get; set; }

        /// <summary>
        /// Gets the screen saver mode.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueSSModeConfig")]
        public EnumScreenSaverMode? ScreenSaverMode { get; set; }

        /// <summary>
        /// Gets the screen saver timeout.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueSSTimeout")]
        public uint? ScreenSaverTimeout { get; set; }

        /// <summary>
        /// Gets the key repeat rate.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueKeyRepeatRate")]
        public uint? KeyRepeatRate { get; set; }

        /// <summary>
        /// Gets the key repeat delay.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueKeyRepeatDelay")]
        public uint? KeyRepeatDelay { get; set; }

        /// <summary>
        /// Gets the name of the network dev.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueNetworkDevName")]
        public string NetworkDevName { get; set; }

        /// <summary>
        /// Gets the USBIP address.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueUSBIPAddress")]
        public string USBIPAddress { get; set; }

        /// <summary>
        /// Gets the USBIP subnet.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueUSBIPSubnet")]
        public string USBIPSubnet { get; set; }

        /// <summary>
        /// Gets the USBIP default gateway.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueUSBIPDefaultGateway")]
        public string USBIPDefaultGateway { get; set; }

        /// <summary>
        /// Gets the static IP dhcp.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueStaticIPDhcp")]
        public bool? StaticIPDhcp { get; set; }

        /// <summary>
        /// Gets the static IP address.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueStaticIPAddress")]
        public string StaticIPAddress { get; set; }

        /// <summary>
        /// Gets the static IP subnet.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueStaticIPSubnet")]
        public string StaticIPSubnet { get; set; }

        /// <summary>
        /// Gets the static IP default gateway.
        /// </summary>
        /// <returns></returns>
        [RuntimeProperty(Name = "ValueStaticIPDefaultGateway")]
        public string StaticIPDefaultGateway { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationConfigService"/> class.
        /// </summary>
        public ApplicationConfigService()
        {
            // The only non-null default is this flag. Everything below starts as null, so a new
            // instance holds no terminal values until a caller sets them.
            IsSetTerminalOnFirstLoad = false;
            Brightness = null;
            Contrast = null;
            ScreenSaverMode = null;
            ScreenSaverTimeout = null;
            KeyRepeatRate = null;
            KeyRepeatDelay = null;
            NetworkDevName = null;
            USBIPAddress = null;
            USBIPSubnet = null;
            USBIPDefaultGateway = null;
            // StaticIPDhcp is a nullable bool, so it has three states: true, false, or not set.
            // Callers must check HasValue before they read Value.
            StaticIPDhcp = null;
            StaticIPAddress = null;
            StaticIPSubnet = null;
            StaticIPDefaultGateway = null;
        }
    }
}
