using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.LCDModule
{
    /// <summary>
    /// BackLightModes enumeration to control the BackLightMode of LCD to always on, always off and interval.
    /// </summary>
    public enum BacklightMode
    {
        /// <summary>
        /// Always off backlight mode
        /// </summary>
        [LocalizableDescription("BacklightModeAlwaysOffText", typeof(PresentationAndUIRes))]
        AlwaysOff,

        /// <summary>
        /// Interval backlight mode
        /// </summary>
        [LocalizableDescription("BacklightModeIntervalText", typeof(PresentationAndUIRes))]
        Interval,

        /// <summary>
        /// Always on backlight mode
        /// </summary>
        [LocalizableDescription("BacklightModeAlwaysOnText", typeof(PresentationAndUIRes))]
        AlwaysOn
    }
}
