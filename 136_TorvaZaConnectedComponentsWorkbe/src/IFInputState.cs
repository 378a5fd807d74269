using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Enumeration for IF state
    /// </summary>
    public enum IFInputState : byte
    {
        /// <summary>
        /// Disabled
        /// </summary>
        [LocalizableDescription("PresentationAndUIDisabledRangeValue", typeof(PresentationAndUIRes))]
        Disabled = 0,

        /// <summary>
        /// Enabled
        /// </summary>
        [LocalizableDescription("PresentationAndUIEnabledRangeValue", typeof(PresentationAndUIRes))]
        Enabled = 0x80,
    }
}
