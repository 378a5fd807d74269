using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using ElnoVan;
using log4net;
using BRIROTO.Comm.Message.Properties;

namespace BRIROTO.Comm.Message
{
    /// <summary>
    /// A DPI Message for communication with TI devices via Format 0x48
    /// </summary>
#pragma warning disable 3009
    [Guid("aede0de9-9b90-4583-9b60-7713d6307192")]
#pragma warning restore 3009
    public class DpiMessage : BasicObjects.OnlineMessage
    {
        /// <summary>
        /// The logger
        /// </summary>
        private static log4net.ILog logger = LogManager.GetLogger(typeof(DpiMessage));


        #region Properties
        /// <summary>
        /// The route path for the message
        /// </summary>
        public Byte[] Path
        {
            get;
            set;
        }
        

        /// <summary>
        /// The TI message service type
        /// </summary>
        public DpiService ServiceType
        {
            get;
            set;
        }
        

        /// <summary>
        /// The TI message class number
        /// </summary>
        public Byte ClassNumber
        {
            get;
            set;
        }
        

        /// <summary>
        /// The TI message instance number
        /// </summary>
        public UInt16 InstanceNumber
        {
            get;
            set;
        }


        /// <summary>
        /// The TI message attribute number
        /// </summary>
        public Byte AttributeNumber
        {
            get;
            set;
        }


        /// <summary>
        /// Any service-related data
        /// </summary>
        public Byte[] ServiceData
        {
            get;
            set;
        }
        #endregion //Properties

        #region Static Methods
        /// <summary>
        /// Create the bytes needed for an path segment
        /// </summary>
        /// <param name="pathSegmentType">The type (Device-Individual, Device Network, Serial link</param>
        /// <param name="lastSegment">True if this is the last (in this case, maybe only) path segment</param>
        /// <param name="segmentAddress">The address byte on this segment</param>
        /// <returns>A new byte array containing the path segment data</returns>
        public static byte[] GetDpiPathSegment(PathSegmentType pathSegmentType, bool lastSegment, Byte segmentAddress)
        {
            List<byte> pathData = new List<byte>();
            switch (pathSegmentType)
            {
                // The address byte follows the type byte. The high bit (0x80) marks the last
                // segment, so for example 0x01 becomes 0x81.
                case PathSegmentType.Dpi:
                    {
                        if (lastSegment)
                        {
                            pathData.Add(0x81);
                            pathData.Add(segmentAddress);
                        }
                        else
                        {
                            pathData.Add(0x01);
                            pathData.Add(segmentAddress);
                        }
                        break;
                    }
                case PathSegmentType.Network:
                    {
                        if (lastSegment)
                        {
                            pathData.Add(0xC1);
                            pathData.Add(segmentAddress);
                        }
                        else
                        {
                            pathData.Add(0x41);
                            pathData.Add(segmentAddress);
                        }
                        break;
                    }
                case PathSegmentType.SI:
                    {
                        if (lastSegment)
                        {
                            pathData.Add(0xA1);
                            pathData.Add(segmentAddress);
                        }
                        else
                        {
                            pathData.Add(0x21);
                            pathData.Add(segmentAddress);
                        }
                        break;
                    }
                default:
                    {
                        // Only the three path segment types have an encoding here.
                        throw new ArgumentOutOfRangeException("pathSegmentType", "pathSegmentType must be one of PathSegmentType.Dpi, PathSegmentType.Network or PathSegmentType.SI");
                    }
            }
            
            return pathData.ToArray();
        }


        /// <summary>
        /// Try to parse out the data needed for a DPI Path SSegment
        /// </summary>
        /// <param name="pathSegment">The byte array to parse</param>
        /// <param name="pathSegmentType">The path segment type</param>
        /// <param name="lastSegment">True of there are more path segments</param>
        /// <param name="segmentAddress">The DPI address</param>
        /// <returns>True if the value could be parsed</returns>
        public static bool TryParseDpiPathSegment(byte[] pathSegment, out PathSegmentType pathSegmentType, out bool lastSegment, out Byte segmentAddress)
        {
            // These defaults are what the out parameters hold when the method returns false.
            pathSegmentType = PathSegmentType.Dpi;
            lastSegment = true;
            segmentAddress = 0;
            // Only the first two bytes are read; any extra bytes are ignored.
            if (pathSegment == null || pathSegment.Length < 2)
            {
                return false;
            }

            // The address is set before the type byte is checked, so an unknown type still returns
            // it with false.
            segmentAddress = pathSegment[1];
            // These must stay the exact inverse of the codes in GetDpiPathSegment.
            switch (pathSegment[0])
            {
                case 0x81:
                    {
                        pathSegmentType = PathSegmentType.Dpi;
                        lastSegment = true;
                        break;
                    }
                case 0x01:
                    {
                        pathSegmentType = PathSegmentType.Dpi;
                        lastSegment = false;
                        break;
                    }
                case 0xC1:
                    {
                        pathSegmentType = PathSegmentType.Network;
                        lastSegment = true;
                        break;
                    }
                case 0x41:
                    {
                        pathSegmentType = PathSegmentType.Network;
                        lastSegment = false;
                        break;
                    }
                case 0xA1:
                    {
                        pathSegmentType = PathSegmentType.SI;
                        lastSegment = true;
                        break;
                    }
                case 0x21:
                    {
                        pathSegmentType = PathSegmentType.SI;
                        lastSegment = false;
                        break;
                    }
                default:
                    {
                        return false;
                    }
            }
            return true;
        }


        /// <summary>
        /// Interprets a base DPI Response
        /// </summary>
        /// <typeparam name="TData">The expected data</typeparam>
        /// <param name="response">The raw response messaged returned from DpiModule.SendMessage</param>
        /// <param name="userToken">User token for asynchronous response, null for synchronous</param>
        /// <param name="expectedDataSize">The expect size for the data</param>
        /// <param name="startIndex">The starting index into the raw message.</param>
        /// <returns>
        /// A parsed ResponseMessage
        /// </returns>
        /// <remarks>This function checks to see if ResultInfo.IsSuccess is true or false and either returns the result, or lets the
        /// calling routine interpret the data about it.
        /// </remarks>
        public static ResponseMessage<TData> InterpretBaseDpi<TData>(ResponseMessage<byte[]> response, object userToken, int expectedDataSize, ref int startIndex)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            // The data stays at its default value; callers read the payload from the raw response
            // themselves.
            ResponseMessage<TData> interpretedResponse = new ResponseMessage<TData>(userToken, response.ResultInfo, default(TData), response.ReceiveTimeStamp);

            if (!interpretedResponse.ResultInfo.IsSuccess)
            {
                // DPI Error - can't parse data
                return interpretedResponse;
            }
            // The ResultInfo is replaced so that a short reply shows up as an error on the typed
            // response.
            ResultInfo resultInfo = InterpretBaseDpi(response, expectedDataSize, ref startIndex);
            interpretedResponse.ResultInfo = resultInfo;
            return interpretedResponse;
        }


        /// <summary>
        /// Interprets a base DPI Response
        /// </summary>
        /// <param name="response">The raw response messaged returned from DpiModule.SendMessage</param>
        /// <param name="expectedDataSize">The expect size for the data</param>
        /// <param name="startIndex">The starting index into the raw message.</param>
        /// <returns>
        /// True if the message could be interpreted.
        /// </returns>
        /// <remarks>This function checks to see if ResultInfo.IsSuccess is true or false and either returns the result, or lets the
        /// calling routine interpret the data about it.
        /// </remarks>
        public static ResultInfo InterpretBaseDpi(ResponseMessage<Byte[]> response, int expectedDataSize, ref int startIndex)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            if (!response.ResultInfo.IsSuccess)
            {
                // DPI Error - can't parse data
                return response.ResultInfo;
            }

            // A negative expected size skips the length checks, so only the three-byte header is
            // skipped.
            if (expectedDataSize >= 0)
            {
                // we expect data
                if (response.ResponseData.Length < (startIndex + expectedDataSize + 3) || (response.ResponseData[startIndex + 0] < (expectedDataSize + 2)))
                {
                    if (logger.IsWarnEnabled)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("DPI Response message is shorter than expected");
                        sb.Append("\t");
                        foreach (byte b in response.ResponseData)
                        {
                            sb.AppendFormat(CultureInfo.InvariantCulture, "0x{0:X2} ", b);
                        }
                        logger.Warn(sb.ToString());
                    }
                    // Device returned a malformed message
                    return new DpiResultInfo(0xE1);
                }
            }

            // all good
            startIndex += 3;
            return ResultInfo.GetSuccessResult();
        }


        /// <summary>
        /// Converts a string into a DPI Message-Formattable byte array
        /// </summary>
        /// <param name="value">The string to convert</param>
        /// <param name="bytesPerCharacter">The number of bytes to use to represent each character. If this is left as 
        ///  zero, the function tries to fit West European, then UCS-2, then UTF-32.</param>
        /// <returns>
        /// A byte array containing the StringN in byte[] form.
        /// </returns>
        public static byte[] StringNToBytes(String value, ushort bytesPerCharacter)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            List<byte> bytes = new List<byte>();
            // Zero means choose the smallest width that holds every character: 1, then 2, then 4.
            if (bytesPerCharacter == 0)
            {
                if (OtherEncoding.WestEurope.MeetsEncoding(value))
                {
                    bytesPerCharacter = 1;
                }
                else if (OtherEncoding.UCS2.MeetsEncoding(value))
                {
                    bytesPerCharacter = 2;
                }
                else
                {
                    bytesPerCharacter = 4;
                }
            }

            if (bytesPerCharacter == 1)
            {
                bytes.AddRange(BitConverter.GetBytes(bytesPerCharacter));
                // Every form writes the character count as its length field. TryGetStringN
                // multiplies the length by the character size, so each form reads back as written.
                bytes.AddRange(BitConverter.GetBytes((ushort)value.Length));
                bytes.AddRange(OtherEncoding.WestEurope.GetBytes(value));
                return bytes.ToArray();
            }

            if (bytesPerCharacter == 2)
            {
                bytes.AddRange(BitConverter.GetBytes(bytesPerCharacter));
                // The ushort cast wraps strings longer than 65535 characters.
                bytes.AddRange(BitConverter.GetBytes((ushort)value.Length));
                bytes.AddRange(OtherEncoding.UCS2.GetBytes(value));
                return bytes.ToArray();
            }

            if (bytesPerCharacter == 4)
            {
                bytes.AddRange(BitConverter.GetBytes(bytesPerCharacter));
                // The count comes from the UTF-32 byte count, so a surrogate pair counts as one
                // 4-byte character.
                bytes.AddRange(BitConverter.GetBytes((ushort)(Encoding.UTF32.GetByteCount(value) / bytesPerCharacter)));
                bytes.AddRange(Encoding.UTF32.GetBytes(value));
                return bytes.ToArray();
            }

            if (logger.IsErrorEnabled)
            {
                logger.Error("Cannot get bytes for StringN - illegal Bytes Per Character");
            }
            // Widths other than 0, 1, 2 and 4 log an error and return null instead of throwing.
            return null;
        }


        /// <summary>
        /// Tries to get the StringN data in this array
        /// </summary>
        /// <param name="byteData">The raw (formatted) data</param>
        /// <param name="startIndex">The start index to get the data from</param>
        /// <param name="stringData">The parsed data (upon successful termination</param>
        /// <returns>
        /// True if the data could be parsed. false otherwise.
        /// </returns>
        /// <remarks>
        /// Upon successful termination, startIndex will be set to the next data byte after the StringN message's data.
        /// </remarks>
        public static bool TryGetStringN(byte[] byteData, ref int startIndex, out String stringData)
        {
            if (byteData == null)
            {
                throw new ArgumentNullException("byteData");
            }

            stringData = string.Empty;
            // At least five bytes must remain, so an empty string with only its four-byte header
            // is rejected.
            if (byteData.Length <= (startIndex + 3))
            {
                return false;
            }

            // first should be a 16-bit size of bytes per character (should be 1, 2 or 4)
            UInt16 characterSize = BitConverter.ToUInt16(byteData, startIndex);
            UInt16 length = BitConverter.ToUInt16(byteData, startIndex + 2);
            // The index moves past the header before the width is checked, so a failure after this
            // point leaves it moved.
            startIndex += 4;
            if (characterSize != 1 && characterSize != 2 && characterSize != 4)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Cannot parse bytes to get StringN - invalid Bytes Per Character");
                }
                return false;
            }

            // now the length should indicate the rest of the characters
            int totalLength = characterSize * length;
            if (byteData.Length < (startIndex + totalLength))
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Cannot parse bytes to get StringN - not enough data for the characters");
                }
                return false;
            }

            // check to see if the characters are 1-byte
            if (characterSize == 1)
            {
                if (!OtherEncoding.WestEurope.MeetsEncoding(byteData, startIndex, totalLength))
                {
                    if (logger.IsErrorEnabled)
                    {
                        logger.Error("Cannot parse bytes to get StringN - invalid West Europe encoding");
                    }
                    return false;
                }
                
                stringData = OtherEncoding.WestEurope.GetString(byteData, startIndex, totalLength);
            }
            // check for UCS2
            else if (characterSize == 2)
            {
                if (!OtherEncoding.UCS2.MeetsEncoding(byteData, startIndex, totalLength))
                {
                    if (logger.IsErrorEnabled)
                    {
                        logger.Error("Cannot parse bytes to get StringN - invalid UCS2 encoding");
                    }
                    return false;
                }
                stringData = OtherEncoding.UCS2.GetString(byteData, startIndex, totalLength);
            }
            else
            {
                // UTF-32 data is not checked against its encoding first, unlike the 1-byte and
                // 2-byte forms.
                stringData = Encoding.UTF32.GetString(byteData, startIndex, totalLength);
            }

            startIndex += totalLength;
            return true;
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
                // Path is used without a null check, and ToString does the same.
                sb.AppendFormat("{0} @ {1}", this.ServiceType, this.Path.ToByteString());
                sb.AppendLine();
                sb.AppendFormat("CIA={0}.{1}.{2}; sent: ", this.ClassNumber, this.InstanceNumber, this.AttributeNumber);
                if (this.ServiceData == null || this.ServiceData.Length == 0)
                {
                    sb.Append("No Data");
                }
                else if (this.ServiceData.Length > 15)
                {
                    // Only the first 15 bytes are logged, so large payloads do not flood the log.
                    sb.AppendFormat("{0}...", this.ServiceData.ToByteString(15));
                }
                else
                {
                    sb.Append(this.ServiceData.ToByteString());
                }
                return sb.ToString();
            }
        }


        /// <summary>
        /// To convert to a string
        /// </summary>
        /// <returns>
        /// A string
        /// </returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "DPI: {0} :: {1}.{2}.{3}", this.Path.ToByteString(), this.ClassNumber, this.InstanceNumber, this.AttributeNumber);
        }
        #endregion //Instance Methods
    }
}
