using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>Represents actions that can be taken on the RTC, when communicated with the device.</summary>
    public enum RTCAction
    {
        /// <summary>Show timestamp on the PC of the device's current RTC.</summary>
        ShowCurrentRTC,

        /// <summary>Download the PC's time-of-day to the device's RTC clock.</summary>
        DownloadRTC,
    }
}
