using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Enumeration for OF state
    /// </summary>
    public enum OFOutputState : byte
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
