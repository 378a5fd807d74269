using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using ElnoVan;

namespace BRIROTO.Comm.Message
{
    /// <summary>
    /// A Cip message encapsulation for Explicit Messages
    /// </summary>
    /// <remarks>The path portion of the message is contained in the IOI (Item Object Instance) portion of the message</remarks>
    [Guid("fae54bf5-f1dc-4793-ab72-f0a713b25ae8")]
    public class CipMessage : BasicObjects.OnlineMessage
    {
        // Private Constants
        private const byte LogicalTypeMask = 28;
        /// <summary>
        /// The low two bits of a logical segment header hold the value width.
        /// </summary>
        private const byte LogicalFormatMask = 3;
        /// <summary>
        /// The top three bits of a segment header hold the segment type; 224 is 0xE0.
        /// </summary>
        private const byte SegmentTypeMask = 224;

        #region Enumerations
        /// <summary>
        /// Values fit the low two header bits, so they can be ORed straight into the header byte.
        /// </summary>
        private enum LogicalFormat : int
        {
            _08Bit = 0x0,
            _16Bit = 0x1,
            _32Bit = 0x2,
        };

        /// <summary>
        /// Values are already shifted into bits 2 to 4, so they OR into the header without further
        /// shifting.
        /// </summary>
        private enum LogicalType : byte
        {
            ClassID = 0x00,
            InstanceID = 0x04,
            MemberID = 0x08,
            ConnectionPoint = 0x0C,
            AttributeID = 0x10,
            Special = 0x14,
            ServiceID = 0x18,
        }

        /// <summary>
        /// Values are already in the top three bits, so they OR directly into a segment header.
        /// </summary>
        private enum SegmentType : byte
        {
            PortSegment = 0x00, // (unconnected only)
            LogicalSegment = 0x20,
            NetworkSegment = 0x40,
            SymbolicSegment = 0x60,
            DataSegment = 0x80,
            DataType_Constructed = 0xA0, // (unconnected only)
            DataType_Elementary = 0xC0 // (unconnected only)
        }
        #endregion Enumerations

        #region Properties
        /// <summary>
        /// The service portion of the message.
        /// </summary>
        public byte ServiceNumber
        {
            get;
            set;
        }

        /// <summary>
        /// The Item Object Instance portion of the message
        /// </summary>
        public byte[] IOI
        {
            get;
            set;
        }

        /// <summary>
        /// The Service Data portion of the message.
        /// </summary>
        public byte[] ServiceData
        {
            get;
            set;
        }
        #endregion //Properties

        #region Static Methods
        /// <summary>
        /// Creates an Item Object Instance byte array from a set of parameters
        /// </summary>
        /// <param name="classNumber">The (required) Class Number.</param>
        /// <param name="instanceNumber">The (optional) Instance Number.</param>
        /// <param name="padded">Causes logical data to be padded, forcing 16 - and 32-bit logical data to be aligned on 16-bit boundaries.</param>
        /// <returns>A byte array of the Item Object Instance data.</returns>
        public static byte[] CreateIoi(uint classNumber, uint? instanceNumber, bool padded)
        {
            // The class segment always comes first, then the instance segment if given; the parser
            // relies on this order.
            List<Byte> path = new List<byte>();

            // add the class number
            path.AddRange(CreateData(LogicalType.ClassID, classNumber, padded));

            //add the instance number, if provide
            if (instanceNumber.HasValue)
            {
                path.AddRange(CreateData(LogicalType.InstanceID, instanceNumber.Value, padded));
            }

            return path.ToArray();
        }

        /// <summary>
        /// Creates an Item Object Instance byte array from a set of parameters
        /// </summary>
        /// <param name="classNumber">The (required) Class Number.</param>
        /// <param name="instanceNumber">The (optional) Instance Number.</param>
        /// <param name="attributeNumber">The Attribute Number.</param>
        /// <param name="padded">Causes logical data to be padded, forcing 16 - and 32-bit logical data to be aligned on 16-bit boundaries.</param>
        /// <returns>A byte array of the Item Object Instance data.</returns>
        public static byte[] CreateIoi(uint classNumber, uint? instanceNumber, uint attributeNumber, bool padded)
        {
            // Segments are written in the order class, optional instance, attribute, which is the
            // order the parser expects.
            List<Byte> path = new List<byte>();

            // add the class number
            path.AddRange(CreateData(LogicalType.ClassID, classNumber, padded));

            //add the instance number, if provide
            if (instanceNumber.HasValue)
            {
                path.AddRange(CreateData(LogicalType.InstanceID, instanceNumber.Value, padded));
            }

            // add the attribute number
            path.AddRange(CreateData(LogicalType.AttributeID, attributeNumber, padded));

            return path.ToArray();
        }

        /// <summary>
        /// Picks the smallest width that holds the value, so small numbers stay in two bytes.
        /// </summary>
        private static List<byte> CreateData(LogicalType logicalType, uint value, bool padded)
        {
            return CreateData(logicalType, GetFormat(value), value, padded);
        }

        /// <summary>
        /// For example 0x42 is 8-bit, 0x1234 is 16-bit and 0x10000 is 32-bit.
        /// </summary>
        private static LogicalFormat GetFormat(uint value)
        {
            if (value <= 0x00ff)
            {
                return LogicalFormat._08Bit;
            }

            if (value <= 0xffff)
            {
                return LogicalFormat._16Bit;
            }

            return LogicalFormat._32Bit;
        }

        /// <summary>
        /// Builds one logical segment: a header byte, an optional pad byte, then the value in
        /// little-endian order. For example class 0x1234 padded gives 0x21, 0x00, 0x34, 0x12.
        /// </summary>
        private static List<Byte> CreateData(LogicalType logicalType, LogicalFormat logicalFormat, uint value, bool padded)
        {
            List<byte> data = new List<byte>();

            // add the logical type segment header
            byte header = (byte)((byte)SegmentType.LogicalSegment | (byte)logicalType | (byte)logicalFormat);
            data.Add(header);

            // The 8-bit form never gets a pad byte, because header plus value already fill one
            // 16-bit word.
            if (logicalFormat == LogicalFormat._08Bit)
            {
                data.Add((byte)(value));
            }
            else if (logicalFormat == LogicalFormat._16Bit)
            {
                if (padded)
                {
                    // If data is padded, write a dummy byte to ensure this value starts
                    // at a 16-bit word boundary.
                    data.Add(0);
                }

                // The low byte is written first, so the value is little-endian; 0x1234 gives 0x34
                // then 0x12.
                data.Add((byte)(value % 0x100));
                data.Add((byte)(value / 0x100));
            }
            else
            {
                if (padded)
                {
                    // If data is padded, write a dummy byte to ensure this value starts
                    // at a 16-bit word boundary.
                    data.Add(0);
                }

                // BitConverter follows the machine byte order, which is little-endian on the usual
                // .NET platforms; this matches the parser, which also reads with BitConverter.
                data.AddRange(BitConverter.GetBytes(value));
            }
            return data;
        }
        #endregion //Static Methods

        #region Instance Methods
        /// <summary>
        /// The logging message
        /// </summary>
        protected override string LoggingMessage
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Service: {0}", ServiceNumber);
                sb.AppendLine();
                if (IOI == null)
                {
                    sb.Append("no IOI");
                }
                else
                {
                    sb.AppendFormat("IOI: {0}", IOI.ToByteString());
                }
                sb.AppendLine();
                if (ServiceData == null)
                {
                    sb.Append("no Service Data");
                }
                else
                {
                    sb.AppendFormat("Data: {0}", ServiceData.ToByteString());
                }
                return sb.ToString();
            }
        }


        /// <summary>
        /// Create a user-targeted string
        /// </summary>
        /// <returns>
        /// User-targeted string
        /// </returns>
        public override string ToString()
        {
            // IOI is not checked for null here, unlike in LoggingMessage.
            return string.Format(CultureInfo.InvariantCulture, "CIP Msg: {0} - {1}",
                this.ServiceNumber, this.IOI.ToByteString(10));
        }


        /// <summary>
        /// Convert the message to a byte array
        /// </summary>
        /// <returns>
        /// The message represented as a byte array
        /// </returns>
        public byte[] ToArray()
        {
            List<byte> Message = new List<byte>();
            // The wire layout is the service byte, then the path size in 16-bit words, then the
            // IOI, then the service data.
            Message.Add(this.ServiceNumber);

            // if we have a valid IOI, add its path length and value
            if (IOI.IsNull())
            {
                // With no IOI the path size is written as zero words and no path bytes follow.
                Message.Add(0);
            }
            else
            {
                // The path size is counted in 16-bit words, so the IOI should have an even length.
                // An odd byte is dropped from the count; for example 5 bytes gives a size of 2.
                // The byte cast also wraps sizes of 512 bytes or more.
                Message.Add((byte)(this.IOI.Length / sizeof(UInt16)));
                Message.AddRange(this.IOI);
            }

            // add any service data
            if (this.ServiceData != null)
            {
                Message.AddRange(this.ServiceData);
            }

            return Message.ToArray();
        }


        /// <summary>
        /// To break the IOI into its component parts.
        /// </summary>
        /// <param name="padded">if true, forces 16 - and 32-bit logical data to be aligned on 16-bit boundaries.</param>
        /// <param name="startIndex">The starting segment position. Upon exit, returns the ending position</param>
        /// <param name="classNumber">The Class Number.</param>
        /// <param name="instanceNumber">The Instance Number.</param>
        /// <param name="attributeNumber">The Attribute Number.</param>
        /// <returns>True if successful.</returns>
        public bool TryParseIoiToCia(bool padded, ref int startIndex, out uint classNumber, out uint? instanceNumber, out uint? attributeNumber)
        {
            classNumber = 0;
            instanceNumber = null;
            attributeNumber = null;

            // There must be at least a Class Number (CIP Book Vol 1, Pgs C-1-18)
            LogicalType type;
            uint data;
            // Saved so that a segment of the wrong type can rewind the caller's index.
            int savedStartIndex = startIndex;
            // The index is not rewound when this first segment fails, so on that path it may
            // already have moved past the class segment.
            if (!TryParseLogicalSegment(padded, ref startIndex, out type, out classNumber) || type != LogicalType.ClassID)
            {
                return false;
            }

            //Next field can only be an Instance Number or an Attribute Number
            if (!TryParseLogicalSegment(padded, ref startIndex, out type, out data))
            {
                return false;
            }

            // An attribute segment straight after the class segment ends the path, so a
            // class.attribute path with no instance is accepted.
            switch (type)
            {
                case LogicalType.InstanceID:
                    {
                        instanceNumber = data;
                        break;
                    }
                case LogicalType.AttributeID:
                    {
                        attributeNumber = data;
                        return true;
                    }
                default:
                    {
                        // Rewinds the index so the caller can try to parse these segments another
                        // way.
                        startIndex = savedStartIndex;
                        return false;
                    }
            }

            // There may be an Attribute Number
            if (!TryParseLogicalSegment(padded, ref startIndex, out type, out data))
            {
                // this isn't an error case, some messages don't have an Attribute Number
                return true;
            }

            if (type == LogicalType.AttributeID)
            {
                attributeNumber = data;
                return true;
            }

            // A logical segment that is not an attribute rewinds the index and fails the whole
            // parse.
            startIndex = savedStartIndex;
            return false;
        }

        /// <summary>
        /// Returns the width and type even when the result is false, but the caller uses them only
        /// when the byte is a logical segment.
        /// </summary>
        private static bool TryGetLogicalSegmentType(byte data, out LogicalFormat format, out LogicalType type)
        {
            // Segment specifier is the most-significant three bits.
            SegmentType segmentType = (SegmentType)(byte)(data & SegmentTypeMask);

            // Format specifier is the least-significant two bits.
            format = (LogicalFormat)(data & LogicalFormatMask);

            // Logical Type is bits 2 through 4.
            type = (LogicalType)(byte)(data & LogicalTypeMask);

            // For example header 0x25 is logical segment 0x20, instance type 0x04 and 16-bit
            // format 0x1.
            return (segmentType == SegmentType.LogicalSegment);
        }

        private bool TryParseLogicalSegment(bool padded, ref int startIndex, out LogicalType type, out uint number)
        {
            number = 0;
            // The default type is returned with false only to satisfy the out parameter.
            if (IOI.Length <= startIndex)
            {
                type = LogicalType.ClassID;
                return false;
            }

            LogicalFormat format;
            if (!TryGetLogicalSegmentType(IOI[startIndex], out format, out type))
            {
                return false;
            }

            // The pad byte goes only before 16-bit and 32-bit values, matching how CreateData
            // writes them.
            int paddingOffset = padded ? 1 : 0;
            switch (format)
            {
                case LogicalFormat._08Bit:
                    {
                        if (IOI.Length < (startIndex + 2))
                        {
                            return false;
                        }

                        number = IOI[startIndex + 1];
                        startIndex += 2;
                        return true;
                    }
                case LogicalFormat._16Bit:
                    {
                        // A 16-bit segment needs the header, an optional pad byte and two value
                        // bytes.
                        if (IOI.Length < (startIndex + 3 + paddingOffset))
                        {
                            return false;
                        }

                        number = BitConverter.ToUInt16(IOI, startIndex + 1 + paddingOffset);
                        startIndex += (3 + paddingOffset);
                        return true;
                    }
                case LogicalFormat._32Bit:
                    {
                        // A 32-bit segment needs the header, an optional pad byte and four value
                        // bytes.
                        if (IOI.Length < (startIndex + 5 + paddingOffset))
                        {
                            return false;
                        }

                        number = BitConverter.ToUInt32(IOI, startIndex + 1 + paddingOffset);
                        startIndex += (5 + paddingOffset);
                        return true;
                    }
            }
            // Reached for format value 3, which has no logical width defined here; the index is
            // left unchanged.
            return false;
        }
        #endregion //Instance Methods
    }
}
