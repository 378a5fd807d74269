using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Enumeration for IF type
    /// </summary>
    public enum IFInputType : byte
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
        Current = 0x04,
    }
}
