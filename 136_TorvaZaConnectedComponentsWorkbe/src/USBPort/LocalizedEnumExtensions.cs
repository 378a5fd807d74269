namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.USBPort
{
    using System;
    using System.Collections.Generic;
    using Micro800DeviceDetailsDataModel;
    using SELDALOR.Micro800.Globalization;
    
    /// <summary>
    /// Brief tag description for LocalizedEnumExtensions
    /// </summary>
    public static class LocalizedEnumExtensions
    {
        /// <summary>
        /// Converts a list of values into a list of strings.
        /// The values in the strings are
        /// </summary>
        /// <param name="enumValues"> gets the BuSpeed localized names</param>
        /// <returns>String name of the bus speed</returns>
        public static IEnumerable<string> GetBuSpeedLocalizedNames(this IEnumerable<USBComDriverObject.eBus_Speed> enumValues)
        {
            // Every input value yields exactly one string, so the output lines up with the input
            // one for one.
            foreach (var value in enumValues)
            {
                switch (value)
                {
                    case USBComDriverObject.eBus_Speed.Full_Speed:
                        yield return PresentationAndUIRes.USBBusSpeedFullSpeedRangeValue;
                        break;
                    case USBComDriverObject.eBus_Speed.High_Speed:
                        yield return PresentationAndUIRes.USBBusSpeedHighSpeedRangeValue;
                        break;
                    case USBComDriverObject.eBus_Speed.Low_Speed:
                        yield return PresentationAndUIRes.USBBusSpeedLowSpeedRangeValue;
                        break;
                    default:
                        // Speeds without a localized name show as an empty string rather than the
                        // raw enum name.
                        yield return string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// Converts a list of values into a list of strings.
        /// The values in the strings are
        /// </summary>
        /// <param name="enumValues"> gets the Mode localized names</param>
        /// <returns>String name of the Mode</returns>
        public static IEnumerable<string> GetModeLocalizedNames(this IEnumerable<USBComDriverObject.eMode> enumValues)
        {
            foreach (var value in enumValues)
            {
                switch (value)
                {
                    case USBComDriverObject.eMode.Slave:
                        yield return PresentationAndUIRes.USBModeSlaveModeRangeValue;
                        break;
                    case USBComDriverObject.eMode.Host:
                        yield return PresentationAndUIRes.USBModeHostModeRangeValue;
                        break;
                    default:
                        // Modes other than Slave and Host show as an empty string.
                        yield return string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// Converts a list of values into a list of strings.
        /// The values in the strings are
        /// </summary>
        /// <param name="enumValues"> gets the State localized names</param>
        /// <returns>String name of the State</returns>
        public static IEnumerable<string> GetModeLocalizedNames(this IEnumerable<USBComDriverObject.eState> enumValues)
        {
            foreach (var value in enumValues)
            {
                switch (value)
                {
                    case USBComDriverObject.eState.configured:
                        yield return PresentationAndUIRes.USBStateConfiguredRangeValue;
                        break;
                    case USBComDriverObject.eState.Fault:
                        yield return PresentationAndUIRes.USBStateFaultRangeValue;
                        break;
                    case USBComDriverObject.eState.initializing:
                        yield return PresentationAndUIRes.USBStateInitializingRangeValue;
                        break;
                    case USBComDriverObject.eState.initialized:
                        yield return PresentationAndUIRes.USBStateInitializedRangeValue;
                        break;
                    case USBComDriverObject.eState.ready:
                        yield return PresentationAndUIRes.USBStateReadyRangeValue;
                        break;
                    default:
                        // States without a localized name show as an empty string.
                        yield return string.Empty;
                        break;
                }
            }
        }
    }
}
