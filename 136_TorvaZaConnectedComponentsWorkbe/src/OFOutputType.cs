using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Enumeration for OF type
    /// </summary>
    public enum OFOutputType : byte
    {
        /// <summary>
        /// Voltage range
        /// </summary>
        [LocalizableDescription("PlugInModuleVoltageRangeValue", typeof(PresentationAndUIRes))]
        Voltage = 0,

        /// <summary>
        /// Current range
        /// </summary>
        [LocalizableDescription("PlugInModuleInputTypeCurrentRangeValue", typeof(PresentationAndUIRes))]
        Current = 0x01,
    }
}
