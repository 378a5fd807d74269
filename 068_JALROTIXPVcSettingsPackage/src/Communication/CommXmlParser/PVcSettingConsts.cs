/*
 * Lists the fixed choices for serial link settings, all held as display strings in the order they
 * are offered.
 */
using System;
using System.Collections.Generic;

namespace JALROTIX.PVcSettingsPackage.Communication.CommXmlParser
{
    public class PVcSettingConsts
    {
        #region Port
        /// <summary>
        /// The lists are static and not readonly, so they are shared across the process, and any
        /// caller that edits one changes it for every other reader.
        /// </summary>
        public static List<string> Ports = new List<string> { "RS232", "RS422/485 (Full Duplex)", "RS422/485 (Half Duplex)" };
        #endregion

        #region BaudRate
        /// <summary>
        /// Rates are kept as text in rising order, so callers must parse an entry to get a number.
        /// </summary>
        public static List<string> BaudRates = new List<string> { "300", "600", "1200", "2400", "4800", "9600", "14400", "19200", "28800", 
                                                                  "38400", "56000", "57600", "115200", "128000", "256000" };
        #endregion

        #region DataBit
        public static List<string> DataBits = new List<string> { "5", "6", "7", "8" };
        #endregion

        #region Parity
        public static List<string> Parities = new List<string> { "None", "Odd", "Even" };   
        #endregion

        #region StopBit
        public static List<string> StopBits = new List<string> { "1", "2" };
        #endregion

        #region FlowControl
        public static List<string> FlowControls = new List<string> { "None", "DTR", "RTS", "DTS, DTR", "RTS Always" };
        #endregion
    }
}
