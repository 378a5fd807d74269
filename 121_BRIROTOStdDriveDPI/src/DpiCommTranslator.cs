namespace BRIROTO.StdDrive.DPI {
  using System;
  using System.Collections.Generic;
  using System.Text;
  using BRIROTO.BasicObjects;
  using BRIROTO.DataModel;
  using BRIROTO.DataModel.UseComm;
  using BRIROTO.StdDrive;
  using ElnoVan;
  using BRIROTO.Comm.Message;
  using BRIROTO.StdDrive.DPI.Properties;

  /// <summary>
  /// The base translator for communication with DPI devices.
  /// </summary>
  public abstract class DpiCommTranslator : CommTranslator {
    /// <summary>
    /// The version of the DataModel that this module supports.
    /// </summary>
    public override Version DataSourceVersion {
      get { return DpiModuleData.Version1; }
    }

    /// <summary>
    /// Gives the CIP path reference for a port.
    /// </summary>
    /// <param name="port">The number of the port to convert.</param>
    /// <param name="virtualPort">True if this is a virtual port.</param>
    /// <returns>The bytes that make up the message path.</returns>
    public static byte[] MessagePath(byte port, bool virtualPort) {
      // A virtual port is addressed with a 4-byte path segment and a physical port with a 2-byte
      // one; the port number is always the last byte.
      if (virtualPort) {
        return new byte[] { 0x01, 0x00, 0xA1, port } ;
      } else {
        return new byte[] { 0x81, port };
      }
    }

    /// <summary>
    /// Interprets the response from the device, looking for base DPI errors.
    /// </summary>
    /// <typeparam name="TData">The type of the data.</typeparam>
    /// <param name="response">The response that came back from the device.</param>
    /// <param name="userToken">The user token.</param>
    /// <param name="expectedDataSize">The expected size of the data.</param>
    /// <param name="startIndex">The start index in the resulting data.</param>
    /// <returns>The response message.</returns>
    protected ResponseMessage<TData> InterpretBaseDpi<TData>(OnlineResponseMessage response, object userToken, int expectedDataSize, ref int startIndex) {
      ResponseMessage<TData> ret = DpiMessage.InterpretBaseDpi<TData>(response, userToken, expectedDataSize, ref startIndex);
      // A CRC failure reported by the device marks the connection itself as faulty, as corrupted
      // bytes point to the link rather than to the request; other DPI errors are only returned to
      // the caller.
      if (!ret.ResultInfo.IsSuccess && ret.ResultInfo is DpiResultInfo) {
        DpiResultInfo dpiResult = ret.ResultInfo as DpiResultInfo;
        switch (dpiResult.ErrorCode) {
          case DpiError.InvalidCrc:
            SetConnectionError(Connection);
            break;
        }
      }
      return ret;
    }

    /// <summary>
    /// Interprets the response from the device, looking for base DPI errors.
    /// </summary>
    /// <typeparam name="TData">The type of the data.</typeparam>
    /// <param name="response">The response that came back from the device.</param>
    /// <param name="userToken">The user token.</param>
    /// <param name="expectedDataSize">The expected size of the data.</param>
    /// <param name="startIndex">The start index in the resulting data.</param>
    /// <param name="connection">The connection that was used with this message.</param>
    /// <returns>The response message.</returns>
    public static ResponseMessage<TData> InterpretBaseDpi<TData>(OnlineResponseMessage response, object userToken, int expectedDataSize, 
      ref int startIndex, IConnection connection) {
      ResponseMessage<TData> ret = DpiMessage.InterpretBaseDpi<TData>(response, userToken, expectedDataSize, ref startIndex);
      // Same handling as the instance overload, but for callers with no translator instance, so
      // the connection is passed in explicitly.
      if (!ret.ResultInfo.IsSuccess && ret.ResultInfo is DpiResultInfo) {
        DpiResultInfo dpiResult = ret.ResultInfo as DpiResultInfo;
        switch (dpiResult.ErrorCode) {
          case DpiError.InvalidCrc:
            SetConnectionError(connection);
            break;
        }
      }
      return ret;
    }

    /// <summary>
    /// Calls the basic accessor to read the Supported Bits.
    /// </summary>
    /// <param name="portNumber">The port number of the target to try to get supported bits from.</param>
    /// <param name="virtualPort">True if this is a virtual port.</param>
    /// <param name="priority">The priority to handle the Supported Bits.</param>
    /// <returns>A messge object to send to the device.</returns>
    protected DpiMessage MessageSupportBits(byte portNumber, bool virtualPort, MessagePriority priority) {
      DpiMessage sendData = new DpiMessage();
      sendData.Path = MessagePath(portNumber, virtualPort);
      sendData.ServiceType = DpiService.GetAttributeSingle;
      sendData.ClassNumber = 0x01;
      sendData.InstanceNumber = 0x0000; //This is a class level call and always requests the instance to be 0.
      // Attribute 0x0e of class 1 is the supported-bits attribute; MessageExtendedSupportBits
      // differs only in asking for attribute 0x1d.
      sendData.AttributeNumber = 0x0e;
      sendData.Priority = priority;
      return sendData;
    }

    /// <summary>
    /// Calls the basic accessor to read the Extended Supported Bits.
    /// </summary>
    /// <param name="portNumber">The port number of the target to try to get supported bits from.</param>
    /// <param name="virtualPort">True if this is a virtual port.</param>
    /// <param name="priority">The priority to handle the Supported Bits.</param>
    /// <returns>A messge object to send to the device.</returns>
    protected DpiMessage MessageExtendedSupportBits(byte portNumber, bool virtualPort, MessagePriority priority) {
      DpiMessage sendData = new DpiMessage();
      sendData.Path = MessagePath(portNumber, virtualPort);
      sendData.ServiceType = DpiService.GetAttributeSingle;
      sendData.ClassNumber = 0x01;
      sendData.InstanceNumber = 0x0000; //This is a class level call and always requests the instance to be 0.
      sendData.AttributeNumber = 0x1d;
      sendData.Priority = priority;
      return sendData;
    }

    /// <summary>
    /// Performs the read for a StringN parameter.
    /// </summary>
    /// <param name="response">The response received from the blade with 
    /// data that should be interpreted.</param>
    /// <param name="clientToken">The user's request token that is handed back on the response.</param>
    /// <param name="translatorToken">A token to be returned by the translator</param>
    /// <returns>A response message with the value in it if success, or no value in it if error.</returns>
    protected ResponseMessage<string> InterpretStringNRead(OnlineResponseMessage response, object clientToken, object translatorToken) {
      // The translator token is ignored; this overload exists to fit the three-argument handler
      // shape.
      return InterpretStringNRead(response, clientToken);
    }

    /// <summary>
    /// Performs the read for a StringN parameter.
    /// </summary>
    /// <param name="response">The response received from the blade with 
    /// data that should be interpreted.</param>
    /// <param name="userToken">The user's request token that is handed back on the response.</param>
    /// <returns>A response message with the value in it if success, or no value in it if error.</returns>
    protected ResponseMessage<string> InterpretStringNRead(OnlineResponseMessage response, object userToken) {
      int startIndex = 0;
      // -1 is passed because the string length is not known until the header is decoded.
      ResponseMessage<string> ret = InterpretBaseDpi<string>(response, userToken, -1, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        // On success ret is replaced by the decoded result, so the token and timestamp must be set
        // again afterwards, which the next two lines do for both outcomes.
        ret = PullOutStringN(response.ResponseData, ref startIndex);
      }
      ret.UserToken = userToken;
      ret.ReceiveTimeStamp = response.ReceiveTimeStamp;
      return ret;
    }

    /// <summary>
    /// Pull a StringN value out of the data stream.
    /// </summary>
    /// <param name="data">The data to pull the string out of.</param>
    /// <param name="startIndex">The start index of the value within the data.</param>
    /// <returns>The resulting response message.</returns>
    protected static ResponseMessage<string> PullOutStringN(byte[] data, ref int startIndex) {
      ResponseMessage<string> ret = new ResponseMessage<string>(string.Empty, DateTime.MinValue);
      // At least the 4-byte header must lie at startIndex; otherwise an error is returned and
      // startIndex is unchanged.
      if (data.Length < startIndex + 4) {
        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message)));
      }
      UInt16 format = BitConverter.ToUInt16(data, startIndex);
      startIndex += 2;
      // The header is two little-endian UInt16 values, format then character count, and the count
      // is multiplied by the format to get bytes; e.g. format 2 with count 5 gives 10 bytes. The
      // multiplication happens before the format is validated, so the value is only used after the
      // check below.
      Int32 sLength = BitConverter.ToUInt16(data, startIndex) * format;
      startIndex += 2;

      // Only 1, 2 and 4 bytes per character are accepted; any other format fails as an invalid
      // response, after startIndex has already moved past the 4-byte header.
      if ((format != 1) && (format != 2) && (format != 4)) {
        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Resources.InvalidResponse_Header, Resources.InvalidResponse_Message)));
      }
      // The whole character payload must be present; a short buffer returns an error and leaves
      // startIndex just after the header, not after the string.
      if (data.Length < startIndex + sLength) {
        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message)));
      }

      if (format == 1) {
        ret.ResponseData = OtherEncoding.WestEurope.GetString(data, startIndex, sLength);
      } else if (format == 2) {
        ret.ResponseData = OtherEncoding.UCS2.GetString(data, startIndex, sLength);
      } else {
        ret.ResponseData = Encoding.UTF32.GetString(data, startIndex, sLength);
      }

      // On success startIndex ends one byte past the string, so a caller can read the next field
      // from the same buffer.
      startIndex += sLength;
      return ret;
    }

    /// <summary>
    /// Retrieves a string out of the data as a String object.
    /// </summary>
    /// <param name="response">The response to decode.</param>
    /// <param name="length">The length of the string data in the message.</param>
    /// <param name="userToken">The user's token to be handed back with the response.</param>
    /// <returns>A response message with the value in it if success, or no value in it if error.</returns>
    protected ResponseMessage<string> InterpretStringRead(OnlineResponseMessage response, int length, object userToken) {
      int index = 0;
      ResponseMessage<string> ret = InterpretBaseDpi<string>(response, userToken, length, ref index);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = OtherEncoding.WestEurope.GetString(response.ResponseData, index, length);
      }
      return ret;
    }

    /// <summary>
    /// Interprets the String Read Response where the clientToken is the User Token and translatorToken is 
    /// the length of the string to process.
    /// </summary>
    /// <param name="response">The response received from the blade with 
    /// data that should be interpreted.</param>
    /// <param name="clientToken">The user's request token that is handed back on the response.</param>
    /// <param name="length_translatorToken">The length of the string send back by the translator.</param>
    /// <returns>A response message with the value in it if success, or no value in it if error.</returns>
    protected ResponseMessage<string> InterpretStringRead(OnlineResponseMessage response, object clientToken, object length_translatorToken) {
      int index = 0;
      // The translator token must be a boxed int; any other type throws an InvalidCastException
      // here.
      int length = (int) length_translatorToken;
      ResponseMessage<string> ret = InterpretBaseDpi<string>(response, clientToken, length, ref index);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = OtherEncoding.WestEurope.GetString(response.ResponseData, index, length);
      }
      return ret;
    }

    /// <summary>
    /// Converts part of a byte array into a string from the expected position and returns
    /// a new position after the data are extracted.
    /// </summary>
    /// <param name="data">The data to be extracted from.</param>
    /// <param name="startIndex">In: The start index of the string to be extracted.
    /// Out: The index of the byte right after the string.</param>
    /// <param name="length">The length of the string to extract in characters.</param>
    /// <returns>A ResponseMessage containing the decoded string or an error.</returns>
    protected static ResponseMessage<string> PullOutString(byte[] data, ref int startIndex, int length) {
      // length is treated as a byte count, which matches characters only because the encoding is
      // single-byte.
      if (data.Length < startIndex + length) {
        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message)));
      }
      ResponseMessage<string> ret = new ResponseMessage<string>(OtherEncoding.WestEurope.GetString(data, startIndex, length), DateTime.MinValue);
      startIndex += length;
      return ret;
    }

    /// <summary>
    /// Performs the read for a ShortString parameter.
    /// </summary>
    /// <param name="response">The response received from the blade with 
    /// data that should be interpreted.</param>
    /// <param name="userToken">The user's request token that is handed back on the response.</param>
    /// <returns>A response message with the value in it if success, or no value in it if error.</returns>
    protected ResponseMessage<string> InterpretShortStringRead(OnlineResponseMessage response, object userToken) {
      int startIndex = 0;
      ResponseMessage<string> ret = InterpretBaseDpi<string>(response, userToken, -1, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        // A ShortString is a one-byte length followed by that many single-byte characters; both
        // the prefix and the full body must be present.
        if (response.ResponseData.Length < startIndex + 1) {
          ret.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message));
          return ret;
        }
        Byte length = response.ResponseData[startIndex];
        startIndex++;
        if (response.ResponseData.Length < startIndex + length) {
          ret.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message));
          return ret;
        }
        // startIndex is not advanced past the string here, unlike PullOutShortString.
        ret.ResponseData = OtherEncoding.WestEurope.GetString(response.ResponseData, startIndex, length);
      }
      return ret;
    }

    /// <summary>
    /// Pull a ShortString value out of the data stream.
    /// </summary>
    /// <param name="data">The data to pull the string out of.</param>
    /// <param name="startIndex">The start index of the value within the data.</param>
    /// <returns>The resulting response message.</returns>
    protected static ResponseMessage<string> PullOutShortString(byte[] data, ref int startIndex) {
      if (data.Length < startIndex + 1) {
        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message)));
      }
      // The length is a byte, so a ShortString body is at most 255 bytes.
      Byte length = data[startIndex];
      startIndex++;
      if (data.Length < startIndex + length) {
        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message)));
      }
      ResponseMessage<string> ret = new ResponseMessage<string>(OtherEncoding.WestEurope.GetString(data, startIndex, length), DateTime.MinValue);
      // On success startIndex ends after the body; on either size error it is left where the
      // failure occurred.
      startIndex += length;
      return ret;
    }

    /// <summary>
    /// Retrieves the bytes for the specified value.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The response message that either contains the bytes for the
    /// value, or an error.</returns>
    protected static ResponseMessage<List<byte>> GetBytesForShortString(string value) {
      // The length prefix is a single byte, so more than 255 characters cannot be described and
      // are rejected.
      if (value.Length > 255) {
        return new ResponseMessage<List<byte>>(new ResultInfo(new ResultInfoErrorText(
          Resources.StringTooLong_Header, string.Format(Resources.StringTooLong_Message, (byte)255))));
      }
      List<byte> ret = new List<byte>();
      // The prefix is the character count, which equals the byte count for the single-byte
      // encoding used below.
      ret.Add((byte)value.Length);
      ret.AddRange(OtherEncoding.WestEurope.GetBytes(value));
      return new ResponseMessage<List<byte>>(ret, DateTime.MinValue);
    }

    /// <summary>
    /// Retrieves a list of bytes for a stringN value according to a specified format.
    /// </summary>
    /// <param name="value">The value t convert.</param>
    /// <param name="requiredFormat">The required format.</param>
    /// <returns>The response message containing the list of the bytes for the value
    /// or an error.</returns>
    protected static ResponseMessage<List<byte>> GetBytesForStringN(string value, byte[] requiredFormat) {
      // requiredFormat must hold at least the format and fixed-length UInt16 values, 4 bytes in
      // all.
      if (requiredFormat.Length < 4) {
        return new ResponseMessage<List<byte>>(new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message)));
      }
      UInt16 format = BitConverter.ToUInt16(requiredFormat, 0);
      ushort fixedLength = BitConverter.ToUInt16(requiredFormat, 2);
      // The value is forced to exactly the fixed length from the format bytes: shorter input is
      // padded with spaces and longer input is cut, e.g. a length of 8 turns "abc" into "abc"
      // followed by five spaces.
      value = value.PadRight(fixedLength).Substring(0, fixedLength);

      List<byte> ret = new List<byte>();
      UInt16 retFormat;
      int length;
      byte[] stringBytes;
      
      // The device-required format is used only if every character fits that encoding; a 1- or
      // 2-byte format with characters outside it fails as a bad character rather than falling back
      // to a wider format.
      if ((format == 1) && (OtherEncoding.WestEurope.MeetsEncoding(value))) {
        retFormat = 1;
        stringBytes = OtherEncoding.WestEurope.GetBytes(value);
        length = stringBytes.Length;

      } else if ((format == 2) && (OtherEncoding.UCS2.MeetsEncoding(value))) {
        retFormat = 2;
        stringBytes = OtherEncoding.UCS2.GetBytes(value);
        // The length field counts characters, not bytes, so the byte count is divided by the
        // 2-byte width; 3 characters give 6 bytes and a length of 3.
        length = stringBytes.Length / 2;

      } else if (format == 4) {
        retFormat = 4;
        stringBytes = Encoding.UTF32.GetBytes(value);
        length = stringBytes.Length / 4;

      } else {
        return new ResponseMessage<List<byte>>(new ResultInfo(new ResultInfoErrorText(
          CommonStrings.Header_InvalidValue(), Resources.BadCharacter_Header)));
      }
      // The length is written as a UInt16, so anything above 65535 characters is rejected instead
      // of being truncated by the cast.
      if (length > 65535) {
        return new ResponseMessage<List<byte>>(new ResultInfo(new ResultInfoErrorText(
          Resources.StringTooLong_Header, string.Format(
          Resources.StringTooLong_Message, (UInt16)65535))));
      }
      ret.AddRange(BitConverter.GetBytes(retFormat));
      ret.AddRange(BitConverter.GetBytes((UInt16)length));
      ret.AddRange(stringBytes);
      return new ResponseMessage<List<byte>>(ret, DateTime.MinValue);
    }

    /// <summary>
    /// Retrieves a list of bytes for a stringN value according to optimal encoding.
    /// </summary>
    /// <param name="value">The value t convert.</param>
    /// <returns>The response message containing the list of the bytes for the value
    /// or an error.</returns>
    protected static ResponseMessage<List<byte>> GetBytesForStringN(string value) {
      List<byte> ret = new List<byte>();
      UInt16 retFormat;
      int length;
      byte[] stringBytes;

      // The narrowest encoding that can hold every character wins: single-byte first, then
      // two-byte, and four-byte UTF-32 last, which is always taken when the others fail.
      if (OtherEncoding.WestEurope.MeetsEncoding(value)) {
        retFormat = 1;
        stringBytes = OtherEncoding.WestEurope.GetBytes(value);
        length = stringBytes.Length;

      } else if (OtherEncoding.UCS2.MeetsEncoding(value)) {
        retFormat = 2;
        stringBytes = OtherEncoding.UCS2.GetBytes(value);
        length = stringBytes.Length / 2;

      } else {
        retFormat = 4;
        stringBytes = Encoding.UTF32.GetBytes(value);
        // UTF-32 uses 4 bytes per character, so 12 bytes give a length of 3.
        length = stringBytes.Length / 4;
      }
      if (length > 65535) {
        return new ResponseMessage<List<byte>>(new ResultInfo(new ResultInfoErrorText(
          Resources.StringTooLong_Header, string.Format(
          Resources.StringTooLong_Message, (UInt16)65535))));
      }
      // Output layout is format (UInt16), character count (UInt16), then the encoded bytes,
      // matching what PullOutStringN reads back.
      ret.AddRange(BitConverter.GetBytes(retFormat));
      ret.AddRange(BitConverter.GetBytes((UInt16)length));
      ret.AddRange(stringBytes);
      return new ResponseMessage<List<byte>>(ret, DateTime.MinValue);
    }

    /// <summary>
    /// Interprets a UInt64 read response, including translating DPI error responses.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="userToken">The user token.</param>
    /// <returns>The response message.</returns>
    protected ResponseMessage<UInt64> InterpretUInt64Read(OnlineResponseMessage response, object userToken) {
      int startIndex = 0;
      // 8 is the expected data size, so the base check covers the whole value before BitConverter
      // reads it at startIndex.
      ResponseMessage<UInt64> ret = InterpretBaseDpi<UInt64>(response, userToken, 8, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = BitConverter.ToUInt64(response.ResponseData, startIndex);
      }
      return ret;
    }

    /// <summary>
    /// Interprets a UInt32 read response, including translating DPI error responses.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="userToken">The user token.</param>
    /// <returns>The response message.</returns>
    protected ResponseMessage<UInt32> InterpretUInt32Read(OnlineResponseMessage response, object userToken = null) {
      int startIndex = 0;
      ResponseMessage<UInt32> ret = InterpretBaseDpi<UInt32>(response, userToken, 4, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = BitConverter.ToUInt32(response.ResponseData, startIndex);
      }
      return ret;
    }

    /// <summary>
    /// Interprets a UInt16 read response, including translating DPI error responses.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="userToken">The user token.</param>
    /// <returns>The response message.</returns>
    protected ResponseMessage<UInt16> InterpretUInt16Read(OnlineResponseMessage response, object userToken = null) {
      int startIndex = 0;
      ResponseMessage<UInt16> ret = InterpretBaseDpi<UInt16>(response, userToken, 2, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = BitConverter.ToUInt16(response.ResponseData, startIndex);
      }
      return ret;
    }

    /// <summary>
    /// Interprets a Byte read response, including translating DPI error responses.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="userToken">The user token.</param>
    /// <returns>The response message.</returns>
    protected ResponseMessage<Byte> InterpretByteRead(OnlineResponseMessage response, object userToken = null) {
      int startIndex = 0;
      ResponseMessage<Byte> ret = InterpretBaseDpi<Byte>(response, userToken, 1, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = response.ResponseData[startIndex];
      }
      return ret;
    }

    /// <summary>
    /// Interprets a Int64 read response, including translating DPI error responses.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="userToken">The user token.</param>
    /// <returns>The response message.</returns>
    protected ResponseMessage<Int64> InterpretInt64Read(OnlineResponseMessage response, object userToken) {
      int startIndex = 0;
      ResponseMessage<Int64> ret = InterpretBaseDpi<Int64>(response, userToken, 8, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = BitConverter.ToInt64(response.ResponseData, startIndex);
      }
      return ret;
    }

    /// <summary>
    /// Interprets a Int32 read response, including translating DPI error responses.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="userToken">The user token.</param>
    /// <returns>The response message.</returns>
    protected ResponseMessage<Int32> InterpretInt32Read(OnlineResponseMessage response, object userToken) {
      int startIndex = 0;
      ResponseMessage<Int32> ret = InterpretBaseDpi<Int32>(response, userToken, 4, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = BitConverter.ToInt32(response.ResponseData, startIndex);
      }
      return ret;
    }

    /// <summary>
    /// Interprets a Int16 read response, including translating DPI error responses.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="userToken">The user token.</param>
    /// <returns>The response message.</returns>
    protected ResponseMessage<Int16> InterpretInt16Read(OnlineResponseMessage response, object userToken) {
      int startIndex = 0;
      ResponseMessage<Int16> ret = InterpretBaseDpi<Int16>(response, userToken, 2, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = BitConverter.ToInt16(response.ResponseData, startIndex);
      }
      return ret;
    }

    /// <summary>
    /// Interprets a SByte read response, including translating DPI error responses.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="userToken">The user token.</param>
    /// <returns>The response message.</returns>
    protected ResponseMessage<SByte> InterpretSByteRead(OnlineResponseMessage response, object userToken) {
      int startIndex = 0;
      ResponseMessage<SByte> ret = InterpretBaseDpi<SByte>(response, userToken, 1, ref startIndex);
      if (ret.ResultInfo.IsSuccess) {
        ret.ResponseData = (SByte)response.ResponseData[startIndex];
      }
      return ret;
    }

    /// <summary>
    /// Handles the read of the parameter value of a Byte type.
    /// </summary>
    /// <param name="response">The response that the blade returned.</param>
    /// <param name="clientToken">The user token.</param>
    /// <param name="callback">The callback to invoke.</param>
    protected void ReadByteHandler(OnlineResponseMessage response, object clientToken, Response<Byte> callback
) {
      // The callback is invoked on every outcome, error or success, so callers always get exactly
      // one reply per response.
      callback.Invoke(InterpretByteRead(response, clientToken));
    }

    /// <summary>
    /// InterpretGets the value as a UInt16 from the byte stream.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="clientToken">The client token.</param>
    /// <param name="callback">The callback.</param>
    protected void ReadUInt16Handler(OnlineResponseMessage response, object clientToken, Response<UInt16> callback) {
      callback.Invoke(InterpretUInt16Read(response, clientToken));
    }

    /// <summary>
    /// InterpretGets the value as a UInt32 from the byte stream.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="clientToken">The client token.</param>
    /// <param name="callback">The callback.</param>
    protected void ReadUInt32Handler(OnlineResponseMessage response, object clientToken, Response<UInt32> callback) {
      callback.Invoke(InterpretUInt32Read(response, clientToken));
    }

    /// <summary>
    /// InterpretGets the value as a UInt64 from the byte stream.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="clientToken">The client token.</param>
    /// <param name="callback">The callback.</param>
    protected void ReadUInt64Handler(OnlineResponseMessage response, object clientToken, Response<UInt64> callback) {
      callback.Invoke(InterpretUInt64Read(response, clientToken));
    }

    /// <summary>
    /// InterpretGets the value as a singed byte from the byte stream.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="clientToken">The client token.</param>
    /// <param name="callback">The callback.</param>
    protected void ReadSByteHandler(OnlineResponseMessage response, object clientToken, Response<SByte> callback) {
      callback.Invoke(InterpretSByteRead(response, clientToken));
    }

    /// <summary>
    /// InterpretGets the value as a Int16 from the byte stream.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="clientToken">The client token.</param>
    /// <param name="callback">The callback.</param>
    protected void ReadInt16Handler(OnlineResponseMessage response, object clientToken, Response<Int16> callback) {
      callback.Invoke(InterpretInt16Read(response, clientToken));
    }

    /// <summary>
    /// InterpretGets the value as a Int32 from the byte stream.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="clientToken">The client token.</param>
    /// <param name="callback">The callback.</param>
    protected void ReadInt32Handler(OnlineResponseMessage response, object clientToken, Response<Int32> callback) {
      callback.Invoke(InterpretInt32Read(response, clientToken));
    }

    /// <summary>
    /// InterpretGets the value as a Int64 from the byte stream.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="clientToken">The client token.</param>
    /// <param name="callback">The callback.</param>
    protected void ReadInt64Handler(OnlineResponseMessage response, object clientToken, Response<Int64> callback) {
      callback.Invoke(InterpretInt64Read(response, clientToken));
    }

    /// <summary>
    /// Handles a basic write where we just need to complete the Response callback.
    /// </summary>
    /// <typeparam name="TRet">The type of the return parameter.</typeparam>
    /// <param name="response">The response.</param>
    /// <param name="clientToken">The client token.</param>
    /// <param name="callback">The callback.</param>
    protected void BasicWriteHandler<TRet>(OnlineResponseMessage response, object clientToken, Response<TRet> callback) {
      callback.Invoke(InterpretBasicWrite<TRet>(response, clientToken));
    }

    /// <summary>
    /// Interprets the write command allowing just the base errors to be caught.
    /// </summary>
    /// <typeparam name="TRet">The type of the parameter to return.</typeparam>
    /// <param name="response">The response.</param>
    /// <param name="userToken">The user token.</param>
    /// <returns>The response message to handle the write back.</returns>
    protected ResponseMessage<TRet> InterpretBasicWrite<TRet>(OnlineResponseMessage response, object userToken = null) {
      int i = 0;
      // A write carries no data back, so the expected data size is 0.
      ResponseMessage<TRet> ret = InterpretBaseDpi<TRet>(response, userToken, 0, ref i);
      // The returned value is the request's own user token cast to TRet; it is set even when the
      // write failed, and a token of another type throws here.
      ret.ResponseData = (TRet)response.UserToken;

      return ret;
    }

    /// <summary>
    /// Logger for use of outputting information about operations.
    /// </summary>
    protected static log4net.ILog Logger = log4net.LogManager.GetLogger (typeof (DpiCommTranslator));
  }

}
