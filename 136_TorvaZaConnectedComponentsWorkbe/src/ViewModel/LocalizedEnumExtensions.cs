/*
 * Turns serial-port enum values into localized display strings for the configuration UI. Each
 * extension method walks its input lazily and yields exactly one resource string per value, so the
 * output keeps the count and order of the input. Values that no case handles get a fallback string
 * rather than being skipped, which keeps each output position aligned with its input value.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using System;
using System.Collections.Generic;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    public static class LocalizedEnumExtensions
    {
        /// <summary>
        /// Localizes enhanced control lines.
        /// </summary>
        public static IEnumerable<String> GetControlLineLocalizedNames(this IEnumerable<SerialPortViewModel.EnhancedControlLine> enumValues)
        {
            // As an iterator, this loop runs only when the result is enumerated, so a null
            // enumValues throws at enumeration, not at the call.
            foreach (var e in enumValues)
            {
                switch (e)
                {
                    case SerialPortViewModel.EnhancedControlLine.Full_Duplex:
                        yield return PresentationAndUIRes.SerialPortEControlLineFullDuplexRangeValue;
                        break;
                    case SerialPortViewModel.EnhancedControlLine.Half_Duplex:
                        yield return PresentationAndUIRes.SerialPortEControlLineHalfDuplexRangeValue;
                        break;
                    case SerialPortViewModel.EnhancedControlLine.Half_Duplex_Continuous_Carrier:
                        yield return PresentationAndUIRes.SerialPortEControlLineHalfDuplexContinuousCarrierRangeValue;
                        break;
                    case SerialPortViewModel.EnhancedControlLine.No_Handshake:
                        yield return PresentationAndUIRes.SerialPortEControlLineNoHandshakeRangeValue;
                        break;
                    case SerialPortViewModel.EnhancedControlLine.RS485:
                        yield return PresentationAndUIRes.SerialPortEControlLineRS485;
                        break;
                    // Any value outside the named cases, such as an integer cast to the enum,
                    // shows the No Handshake text. This keeps one string per input.
                    default:
                        yield return PresentationAndUIRes.SerialPortEControlLineNoHandshakeRangeValue;
                        break;
                }
            }
        }

        /// <summary>
        /// Localizes serial port media options.
        /// </summary>
        public static IEnumerable<String> GetMediaLocalizedNames(this IEnumerable<ModbusSerialLinkObject.eMedia> enumValues)
        {
            // Same lazy, one-string-per-value pattern as the control line method, so a null input
            // also fails only on enumeration.
            foreach (var e in enumValues)
            {
                switch (e)
                {
                    case ModbusSerialLinkObject.eMedia.RS232:
                        yield return PresentationAndUIRes.ModbusDriverMediaRS2323WireRangeValue;
                        break;
                    case ModbusSerialLinkObject.eMedia.RS232_CTS:
                        yield return PresentationAndUIRes.ModbusDriverRS232RtsCtsRangeValue;
                        break;
                    case ModbusSerialLinkObject.eMedia.RS422:
                        yield return PresentationAndUIRes.ModbusDriverMediaRS2323WireRangeValue;
                        break;
                    // Both RS485 variants map to the same text, so the resulting list can hold
                    // duplicate strings. Code that maps a chosen string back to an enum value
                    // cannot tell these two apart.
                    case ModbusSerialLinkObject.eMedia.RS485_FC:
                        yield return PresentationAndUIRes.ModbusDriverRS4853WireRangeValue;
                        break;
                    case ModbusSerialLinkObject.eMedia.RS485_NoFC:
                        yield return PresentationAndUIRes.ModbusDriverRS4853WireRangeValue;
                        break;
                    // Unlisted media values fall back to the RS232 three-wire text.
                    default:
                        yield return PresentationAndUIRes.ModbusDriverMediaRS2323WireRangeValue;
                        break;
                }
            }
        }
    }
}
