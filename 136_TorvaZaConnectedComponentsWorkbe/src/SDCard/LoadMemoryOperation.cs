using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard
{
    /// <summary>
    /// Enumeration for different memory load options
    /// </summary>
    public enum LoadMemoryOperation
    {
        /// <summary>
        /// Overwrites the memory with contents of SD card.
        /// </summary>
        [LocalizableDescription("PresentationAndUILoadAlwaysCaption", typeof(PresentationAndUIRes))]
        LoadAlways,

        /// <summary>
        /// Loads the memory from SD card on memory error.
        /// </summary>
        [LocalizableDescription("PresentationAndUILoadOnMemoryErrorCaption", typeof(PresentationAndUIRes))]
        LoadonmemoryError,

        /// <summary>
        /// Loads nothing from SD card.
        /// </summary>
        [LocalizableDescription("PresentationAndUILoadNothingCaption", typeof(PresentationAndUIRes))]
        LoadNothing
    }
}
