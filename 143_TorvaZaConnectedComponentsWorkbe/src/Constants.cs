/*
 * Defines the Int32 constants named Sequence_ for the device objects, grouped by blank lines.
 * Because they are const, their values are inlined wherever they are used when the code is
 * compiled.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    static internal class Constants
    {
        /// <summary>
        /// Identity through UPAutoConfig take the consecutive values 0 to 4.
        /// </summary>
        public const Int32 Sequence_Identity = 0;
        public const Int32 Sequence_PortClass = 1;
        public const Int32 Sequence_PortInstance = 2;
        public const Int32 Sequence_IOAutoConfig = 3;
        public const Int32 Sequence_UPAutoConfig = 4;

        /// <summary>
        /// Modbus, DF1, serial port and ASCII objects take 5 to 8 here. The _Upload group below
        /// gives the same four objects a different order.
        /// </summary>
        public const Int32 Sequence_ModbusObject = 5;
        public const Int32 Sequence_DF1Object = 6;
        public const Int32 Sequence_SerialPortObject = 7;
        public const Int32 Sequence_AsciiObject = 8;

        public const Int32 Sequence_SystemStatus = 9;
        public const Int32 Sequence_RealTimeClock = 10;
        public const Int32 Sequence_IOConfig = 11;
        public const Int32 Sequence_UPConfig = 12;
        public const Int32 Sequence_ModbusMap = 13;

        /// <summary>
        /// Numbering resumes at 15, so no constant in this class holds 14.
        /// </summary>
        public const Int32 Sequence_PHI = 15;
        public const Int32 Sequence_MM = 16;

        public const Int32 Sequence_TrimPot = 17;
        public const Int32 Sequence_TSL = 18;
        public const Int32 Sequence_EDS = 19;
        public const Int32 Sequence_LCD = 20;
        public const Int32 Sequence_USB = 21;
        public const Int32 Sequence_TCPIP = 22;
        public const Int32 Sequence_EthernetLink = 23;
        /// <summary>
        /// Sequence_MotionEngine and Sequence_MotionConfig reuse 22 and 23, the values of
        /// Sequence_TCPIP and Sequence_EthernetLink, and Sequence_FBMotionConfig and
        /// Sequence_FBMotionStatus share 25. A switch statement therefore cannot use both constants
        /// of any of these pairs as case labels.
        /// </summary>
        public const Int32 Sequence_MotionEngine = 22;
        public const Int32 Sequence_MotionConfig = 23;
        public const Int32 Sequence_MotionStatus = 24;
        public const Int32 Sequence_FBMotionConfig = 25;
        public const Int32 Sequence_FBMotionStatus = 25;
        public const Int32 Sequence_ExpansionIOAutoConfig = 26;
        public const Int32 Sequence_ExpansionIOConfig = 27;
        public const Int32 Sequence_ExpansionIOInputData = 28;
        public const Int32 Sequence_MotionHSCApplicationCIP = 29;
        public const Int32 Sequence_RemoteLCDConfig = 30;
        public const Int32 Sequence_RemoteLCDBootMessageConfig = 31;
        public const Int32 Sequence_DataProtectionConfig = 32;

        /// <summary>
        /// Against the group above, Modbus moves from 5 to 7 and SerialPort from 7 to 5, while DF1
        /// stays at 6 and Ascii at 8.
        /// </summary>
        public const Int32 Sequence_ModbusObject_Upload = 7;
        public const Int32 Sequence_DF1Object_Upload = 6;
        public const Int32 Sequence_SerialPortObject_Upload = 5;
        public const Int32 Sequence_AsciiObject_Upload = 8;
        
        /// <summary>
        /// These two sit at 98 and 99, well apart from the rest of the range.
        /// </summary>
        public const Int32 Sequence_IXLConfigClass = 98;
        public const Int32 Sequence_IXLConfig = 99;
    }
}
