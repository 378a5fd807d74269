using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ElnoVan;
using BRIROTO.Comm.Message;
namespace BRIROTO.StdDrive.DPI
{
    using Comm.Message;
    using System.Collections;
    /// <summary>
    /// Translates DPI peripheral messages to and from CIP messages. Classes with a one-to-one
    /// mapping become direct CIP requests; any other class, and a Set to the router's own
    /// instance 1, attribute 1, is wrapped inside a request to the router object.
    /// </summary>
    public static class MessageConverter
    {
        #region DPI To CIP Standard Class Numbers & back

        // Drives < v5.00 D.1 : Other DPI SS Classes to CIP Classes
        // DPI  -  CIP
        //  1   -  146 - Motor Data Object Class
        //  3   -  147 - Control Supervisor Object Class
        // 17   -  148 - AC/DC Drive Object Class
        //  5   -  149 - Discrete Input Point Object Class
        //  6   -  150 - Discrete Output Point Object Class
        // 19   -  151 - S DPI Control Object Class
        // 20   -  152 - S DPI Feedback Object Class
        // 33   -  153 - S DPI AC Drive Parameter Object Class
        // 24   -  155 - Analog Output
        // 25   -  156 - Analog Input Point Object Class
        // 23   -  157 - Standard Drive Overload Object Class
        // 30   -  158 - Port object Class

        // Drives <= v5.00 D.1 : Virtual DPI Classes Converted to CIP Classes
        //  3   - 159
        // 30   - 160
        private static byte DpiToCipClass(byte classNumber, bool isVirtual)
        {
            if (isVirtual)
            // Convert 
            {
                switch (classNumber)
                {
                    case 3: return 159; // S Virtual Control
                    case 30: return 160; // S Virtual Port
                    default: return 0; // error
                }
            }
            else // not virtual
            {
                switch (classNumber)
                {
                    case 1: return 146; // motor data
                    case 3: return 147; // control supervisor
                    case 17: return 148; // AC/DC Drive Object Class
                    case 5: return 149; // Discrete Input
                    case 6: return 150; // Discrete Output
                    case 19: return 151; // S Control
                    case 20: return 152; // S Feedback
                    case 33: return 153; // S AC Drive Parameter
                    case 24: return 155; // Analog Output
                    case 25: return 156; // Analog Input
                    case 23: return 157; // Standard Drive Overload
                    case 30: return 158; // Port Object Class
                    default: return 0; // error
                }
            }
        }
        /// <summary>
        /// ScanPort classes 1..16 map in order onto CIP 146..160, except that 2 is skipped.
        /// CipToScanportClass is the exact inverse.
        /// </summary>
        private static byte ScanportToCipClass(byte classNumber)
        {
            switch (classNumber)
            {
                case 1: return 146;
                case 3: return 147;
                case 4: return 148;
                case 5: return 149;
                case 6: return 150;
                case 7: return 151;
                case 8: return 152;
                case 9: return 153;
                case 10: return 154;
                case 11: return 155;
                case 12: return 156;
                case 13: return 157;
                case 14: return 158;
                case 15: return 159;
                case 16: return 160;
                default: return 0;
            }
        }

        private static byte CipToScanportClass(byte classNumber)
        {
            switch (classNumber)
            {
                case 146: return 1;
                case 147: return 3;
                case 148: return 4;
                case 149: return 5;
                case 150: return 6;
                case 151: return 7;
                case 152: return 8;
                case 153: return 9;
                case 154: return 10;
                case 155: return 11;
                case 156: return 12;
                case 157: return 13;
                case 158: return 14;
                case 159: return 15;
                case 160: return 16;
                default: return 0; // error
            }
        }
        

        // isVirtual - you can ignore this.  it is in there just in case there will be
        //            a need for the caller to know when passing these messages on to a device.

        private static byte CipToDpiClass(byte classNumber, out bool isVirtual)
        {
            isVirtual = false;
            switch (classNumber)
            {
                case 146:
                    return 1; // Motor Data
                case 147:
                    return 3; // Control Supervisor
                case 159:
                    isVirtual = true;
                    return 3; // S Virtual Drive Control
                case 148:
                    return 17; // AC/DC Drive Object Class
                case 149:
                    return 5; // Discrete Input
                case 150:
                    return 6; // Discrete Output
                case 151:
                    return 19; // S Control
                case 152:
                    return 20; // S Feedback
                case 153:
                    return 33; // S AC Drive Parameter
                case 155:
                    return 24; // Analog Output
                case 156:
                    return 25; // Analog Input
                case 157:
                    return 23; // Standard Drive Overload
                case 158:
                    return 30; // Port Object Class
                case 160:
                    isVirtual = true;
                    return 30; // S Virtual Port
                default:
                    return 0; // error
            }
        }

        #endregion

        #region ConvertCipToDpi_ConnectedToPort
        /// <summary>
        /// Converts each message independently. Messages that fail to convert go to unableToParse
        /// in input order, and the returned list keeps the order of the successes.
        /// </summary>
        public static List<DpiMessage> ConvertCipToDpi_ConnectedToPort(System.Collections.Generic.IEnumerable<CipMessage> messages, byte portNumber, out List<CipMessage> unableToParse)
        {
            List<DpiMessage> dpiMessages = new List<DpiMessage>();
            unableToParse = new List<CipMessage>();

            foreach (var message in messages)
            {
                DpiMessage dpiMsg;

                if (ConvertCipToDpi_ConnectedToPort(message, portNumber, out dpiMsg))
                {
                    dpiMessages.Add(dpiMsg);
                }
                else
                {
                    unableToParse.Add(message);
                }
            }

            return dpiMessages;
        }
        /// <summary>
        /// Returns false when the IOI does not parse to a class, instance and attribute, or when a
        /// number exceeds its DPI width. An unsupported service throws instead of returning false.
        /// </summary>
        public static bool ConvertCipToDpi_ConnectedToPort(CipMessage message, byte portNumber, out DpiMessage dpiMessage)
        {
            uint? instanceNumber = null, attributeNumber = null;
            uint classNumber = 0;
            int ioiOffset = 0;
            dpiMessage = null;

            if (
                !message.TryParseIoiToCia(true, ref ioiOffset, out classNumber, out instanceNumber, out attributeNumber)
                || !attributeNumber.HasValue
                || !instanceNumber.HasValue
                )
            {
                //have a problem with the parse.. return
                return false;
            }
            if (classNumber > byte.MaxValue) // the largest DPI Class Number is 255
                return false;
            if (instanceNumber > ushort.MaxValue) // maximum instance number is 65535
                return false;
            if (attributeNumber > byte.MaxValue) // the largest Attribute Number is 255
                return false;

            bool isVirtual;
            // The casts below are safe only because the range checks above rejected oversized
            // values.
            byte dpiClassNumber = CipToDpiClass((byte)classNumber, out isVirtual);
            if (dpiClassNumber == 0) // class has no DPI equivalent
                return false;

            // Called before the router check, so a routed message still needs a Get or Set service
            // number.
            DpiService dpiService = GetDpiService(message.ServiceNumber);

            // The mapped DPI class is compared against the router class number here. A Set to
            // instance 1, attribute 1 carries an embedded DPI request, which is unpacked instead of
            // mapped field by field; a Get there is mapped as it is.
            if (dpiClassNumber == 0x17 // CIP Router Class to DPI Router Class can't translate 1:1
                && instanceNumber == 1
                && attributeNumber == 1
                && dpiService == DpiService.SetAttributeSingle
                )
            {
                dpiMessage = CipToDpiViaRouter(message, portNumber);
                return true;
            }

            dpiMessage = new DpiMessage()
            {
                Path = DpiCommTranslator.MessagePath(portNumber, isVirtual),
                ClassNumber = dpiClassNumber,
                InstanceNumber = (ushort)instanceNumber,
                AttributeNumber = (byte)attributeNumber,
                Priority = message.Priority,
                Timeout = message.Timeout,
                ServiceType = dpiService,
                ServiceData = message.ServiceData,
            };
            
            return true;
        }


        /// <summary>
        /// Layout of ServiceData is the DPI path, then a 1-byte service, then 16-bit class,
        /// instance and attribute fields, then the payload. This mirrors DpiToCipClassViaRouter.
        /// Class and attribute keep only their low byte. A short buffer throws.
        /// </summary>
        static DpiMessage CipToDpiViaRouter(CipMessage message, byte portNumber)
        {
            int index = 0;
            byte[] dpiPath = ReadDpiPath(message.ServiceData, ref index);

            DpiService dpiService = (DpiService)message.ServiceData[index];
            index++;
            byte classNumber = (byte)BitConverter.ToUInt16(message.ServiceData, index);
            index += 2;

            ushort instanceNumber = BitConverter.ToUInt16(message.ServiceData, index);
            index += 2;
            byte attributeNumber = (byte)BitConverter.ToUInt16(message.ServiceData, index);
            index += 2;

            // Everything after the 8-byte header is the payload. For example, a 2-byte path
            // followed by 10 bytes gives index 9 and a 3-byte payload.
            byte[] serviceData = new byte[message.ServiceData.Length - index];
            Array.Copy(message.ServiceData, index, serviceData, 0, serviceData.Length);

            DpiMessage dpiMessage = new DpiMessage()
            {
                ClassNumber = classNumber,
                InstanceNumber = instanceNumber,
                AttributeNumber = attributeNumber,
                ServiceType = dpiService,
                Timeout = message.Timeout,
                Priority = message.Priority,
                Path = dpiPath,
                ServiceData = serviceData,
            };

            return dpiMessage;
        }

        /// <summary>
        /// Reads 2-byte segments until one has bit 7 set in its first byte. Throws if fewer than
        /// two bytes remain before that segment is reached.
        /// </summary>
        private static byte[] ReadDpiPath(IList<byte> readFrom, ref int startIndex)
        {
            List<byte> path = new List<byte>();
            bool readMore = true;

            while (readMore)
            {
                if (startIndex >= readFrom.Count - 1)
                {
                    throw new ArgumentException("readFrom got to end before path finished");
                }

                // the last segment of the path has the high bit set
                readMore = (readFrom[startIndex] & 0x80) == 0;
                path.Add(readFrom[startIndex]);
                path.Add(readFrom[startIndex + 1]);
                startIndex += 2;
            }

            return path.ToArray();
        }
        #endregion

        #region ConvertDpiToCip
        /// <summary>
        /// Conversion stops at the first message that throws, so the caller gets no partial list.
        /// </summary>
        public static List<CipMessage> ConvertDpiToCip(System.Collections.Generic.IEnumerable<DpiMessage> messages, bool usingConnectedMessagesToPort)
        {
            if (!usingConnectedMessagesToPort)
            {
                throw new NotSupportedException("only connected messages to a specific port is implemented.");
            }

            List<CipMessage> cipMessages = new List<CipMessage>();
            foreach (var dpiMessage in messages)
            {
                cipMessages.Add(ConvertDpiToCip_ConnectedToPort(dpiMessage));
            }
            return cipMessages;
        }

        public static CipMessage ConvertDpiToCip_ConnectedToPort(DpiMessage message)
        {
            // DPI paths are built from 2-byte segments.
            if (message.Path.Length % 2 != 0)
            {
                throw new ArgumentException("message has odd length path");
            }

            bool isVirtual;
            byte parameterPort;
            // Throws for any path that is neither the single root segment nor the virtual gateway
            // followed by the root. The port value it returns is not used here.
            isVirtual = GetIsVirtual(message, out parameterPort);

            byte classNumber = DpiToCipClass(message.ClassNumber, isVirtual);
            // Classes with no CIP equivalent are sent through the router object instead of
            // failing, and so is a Set to the router's own instance 1, attribute 1, whose direct
            // form the conversion back would take for a routed request.
            if (classNumber == 0 // class not found
                || (message.ClassNumber == 0x17 && message.InstanceNumber == 1 && message.AttributeNumber == 1
                    && message.ServiceType == DpiService.SetAttributeSingle))
            {
                return DpiToCipClassViaRouter(message);
            }

            byte[] ioiPath = CipMessage.CreateIoi(classNumber, message.InstanceNumber, message.AttributeNumber, true);
            CipMessage msg = new CipMessage()
            {
                IOI = ioiPath,
                Priority = message.Priority,
                Timeout = message.Timeout,
                ServiceData = message.ServiceData,
                ServiceNumber = GetCipServiceNumber(message),
            };
            
            return msg;
        }

        /// <summary>
        /// Packs the whole DPI request into a Set (0x10) to router instance 1, attribute 1. Class,
        /// instance and attribute are each written as 16-bit values in the machine's byte order.
        /// </summary>
        private static CipMessage DpiToCipClassViaRouter(DpiMessage message)
        {

            List<byte> serviceData = new List<byte>();
            serviceData.AddRange(message.Path);
            serviceData.Add((byte)message.ServiceType);
            serviceData.AddRange(BitConverter.GetBytes((ushort)message.ClassNumber));
            serviceData.AddRange(BitConverter.GetBytes(message.InstanceNumber));
            serviceData.AddRange(BitConverter.GetBytes((ushort)message.AttributeNumber));

            if (message.ServiceData.IsNotNull())
            {
                serviceData.AddRange(message.ServiceData);
            }

            // Uses the same class number that the router check compares against, so conversion in
            // either direction follows the same route.
            byte[] ioiPath = CipMessage.CreateIoi(DpiToCipClass(0x17, false), 1, 1, true);
            CipMessage msg = new CipMessage()
            {
                IOI = ioiPath,
                Priority = message.Priority,
                Timeout = message.Timeout,
                ServiceData = serviceData.ToArray(),
                ServiceNumber = 0x10,
            };

            return msg;

        }

        /// <summary>
        /// Only Get Attribute Single and Set Attribute Single have DPI equivalents; any other
        /// service throws.
        /// </summary>
        private static DpiService GetDpiService(byte cipService)
        {
            switch (cipService)
            {
                case 0x0E: return DpiService.GetAttributeSingle;
                case 0x10: return DpiService.SetAttributeSingle;
                default: throw new NotSupportedException("Only DPI Equivalent services are supported for converting from CIP.");
            }
        }
        private static byte GetCipServiceNumber(DpiMessage message)
        {
            switch (message.ServiceType)
            {
                case DpiService.GetAttributeSingle: return 0x0E;
                case DpiService.SetAttributeSingle: return 0x10;
                default: throw new NotSupportedException("Only DPI Get and Set are supported for converting to CIP.");
            }
        }

        /// <summary>
        /// Returns true for the virtual-gateway form, which is 4 bytes long.
        /// </summary>
        private static bool GetIsVirtual(DpiMessage message, out byte port)
        {
            if (message.Path.Length == 2
                && message.Path[0] == 0x81 // Root DPI Class
                )
            {
                port = message.Path[1];
                return false;
            }
            else if (message.Path.Length == 4
                && message.Path[0] == 0x01 // Virtual DPI Gateway
                && message.Path[1] == 0x00
                && message.Path[2] == 0xA1  // Root DPI Class
                )
            {
                port = message.Path[3];
                return true;
            }
            else
            {
                throw new NotSupportedException("Network path & more complex routing is not implemented");
            }
        }
        #endregion




    }
}
