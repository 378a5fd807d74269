/*
 * Turns a UserAction value into its localized display text, returned as a lazily evaluated
 * sequence of strings.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800.Globalization;
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.DeviceView
{
    /// <summary>
    /// Localization containing string that supports the ToString()
    /// </summary>
    public static class LocalizedEnumExtensions
    {
        /// <summary>
        /// Returns a list of Localized enum names for specified UserAction
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetLocalizedUserActionNames(this UserAction enumValue)
        {
            // Build, Online, Download, OnlineChange and Upload each yield exactly one resource
            // string, and any other value yields an empty sequence. The switch runs only when the
            // sequence is enumerated.
            switch (enumValue)
            {
                case UserAction.Build:
                    yield return PresentationAndUIRes.ConnectionUserActionBuildingRangeValue;
                    break;
                case UserAction.Online:
                    yield return PresentationAndUIRes.ConnectionIsOnlineConnectedRangeValue;
                    break;
                case UserAction.Download:
                    yield return PresentationAndUIRes.ConnectionUserActionDownloadingRangeValue;
                    break;
                case UserAction.OnlineChange:
                    // OnlineChange takes its caption from the controller status resources, not the
                    // presentation resources.
                    yield return ControllerStatusRes.DownloadUploadManagerUserActionNameOnlineChangeCaption;
                    break;
                case UserAction.Upload:
                    yield return PresentationAndUIRes.ConnectionUserActionUploadingRangeValue;
                    break;
            }
        }
    }
}
