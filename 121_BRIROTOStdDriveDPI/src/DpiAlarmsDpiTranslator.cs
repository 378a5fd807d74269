/*
 * Builds DPI read and write requests for the alarm class on a given port and decodes the replies
 * into typed results. Each attribute has three parts: a synchronous method that calls
 * SendSynchronous and interprets the reply at once, an asynchronous overload that gives
 * SendMessage a private handler, and that handler, which interprets the reply and passes it to the
 * client callback along with the user token. Message builders set the service, path, class,
 * instance, attribute and priority. Interpreters first call InterpretBaseDpi to check success and
 * to find where the attribute data starts, and then read fields from ResponseData starting at that
 * offset.
 */
using System;
using System.Collections.Generic;
using ElnoVan;
using BRIROTO.Comm.Message;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Alarms;
using System.Text;

namespace BRIROTO.StdDrive.DPI
{
  /// <summary>
  /// Represents the interface for a device that returns Alarm Data
  /// </summary>
  internal class DpiAlarmsDpiTranslator : DpiCommTranslator, IDpiAlarmsTranslator
  {
    #region NumberOfInstances

    /// <summary>
    /// Synchronous read of class attribute 2. The reply is decoded as a single unsigned 16-bit
    /// value and carries no user token.
    /// </summary>
    public BRIROTO.BasicObjects.ResponseMessage<ushort> ReadNumberOfInstances(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
    {
      BRIROTO.BasicObjects.OnlineResponseMessage response = base.SendSynchronous(MessageReadNumberOfInstances(portNumber, virtualPort, priority));
      return InterpretUInt16Read(response);
    }

    public void ReadNumberOfInstances(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> clientCallback)
    {
      // The null argument is the write data, which a read does not have. The handler's signature
      // takes the user token and client callback back when the reply arrives.
      base.SendMessage(userToken, null, clientCallback, ReadNumberOfInstancesHandler, MessageReadNumberOfInstances(portNumber, virtualPort, priority));
    }

    private void ReadNumberOfInstancesHandler(BRIROTO.BasicObjects.OnlineResponseMessage response, object userToken, BRIROTO.BasicObjects.Response<ushort> clientCallback)
    {
      clientCallback(InterpretUInt16Read(response, userToken));
    }

    /// <summary>
    /// Differs from the other class-attribute reads (attributes 4 and 5) only in its attribute
    /// number.
    /// </summary>
    private DpiMessage MessageReadNumberOfInstances(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
    {
      DpiMessage message = new DpiMessage();
      message.ServiceType = BRIROTO.Comm.Message.DpiService.Read;
      message.Path = MessagePath(portNumber, virtualPort);
      message.ClassNumber = 0x14; //DPI Alarm class
      message.InstanceNumber = 0x0000; // zero - for class attributes
      message.AttributeNumber = 0x02; // Number of Instances
      message.Priority = priority;
      return message;
    }

    #endregion

    #region AlarmCommand

    /// <summary>
    /// Sends an alarm command to the DPI device
    /// </summary>
    /// <param name="data">The data to send</param>
    public BRIROTO.BasicObjects.ResponseMessage<DpiAlarmService> WriteAlarmCommand(byte portNumber, bool virtualPort, DpiAlarmService data, BRIROTO.BasicObjects.MessagePriority priority)
    {
      BRIROTO.BasicObjects.OnlineResponseMessage response = base.SendSynchronous(MessageWriteAlarmCommand(portNumber, virtualPort, data, priority));
      // Stores the written value as the response token before interpretation, in the same way the
      // async overload passes data to SendMessage next to the user token.
      response.UserToken = data;
      return InterpretBasicWrite<DpiAlarmService>(response);
    }

    /// <summary>
    /// Sends an alarm command to the DPI device.  Async operation
    /// </summary>
    /// <param name="data">The data to send</param>
    /// <param name="userToken">The object that is passed to the callback upon completion</param>
    /// <param name="clientCallback">The callback for the asynchronous request</param>
    public void WriteAlarmCommand(byte portNumber, bool virtualPort, DpiAlarmService data, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<DpiAlarmService> clientCallback)
    {
      base.SendMessage<DpiAlarmService>(userToken, data, clientCallback, BasicWriteHandler<DpiAlarmService>, MessageWriteAlarmCommand(portNumber, virtualPort, data, priority));
    }

    /// <summary>
    /// Convert an alarm command into a message packet
    /// </summary>
    private DpiMessage MessageWriteAlarmCommand(byte portNumber, bool virtualPort, DpiAlarmService data, BRIROTO.BasicObjects.MessagePriority priority)
    {
      DpiMessage message = new DpiMessage();
      message.ServiceType = BRIROTO.Comm.Message.DpiService.Write;
      message.Path = MessagePath(portNumber, virtualPort);
      message.ClassNumber = 0x14; //DPI Alarm class
      message.InstanceNumber = 0x0000; // zero - for class attributes
      message.AttributeNumber = 0x03; // Command Write
      // The command goes out as one byte, so only the low eight bits of the enum value are sent.
      // For example, a value of 1 is sent as 0x01.
      message.ServiceData = new byte[] { (byte)data };
      message.Priority = priority;
      return message;
    }

    #endregion

    #region ReadAlarmDataList

    /// <summary>
    /// Reads the alarm data list attribute
    /// </summary>
    /// <returns>The parameter numbers of the alarm data list, keyed by position</returns>
    public BRIROTO.BasicObjects.ResponseMessage<Dictionary<ushort, ushort>> ReadAlarmDataList(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
    {
      BRIROTO.BasicObjects.OnlineResponseMessage response = base.SendSynchronous(MessageReadAlarmDataList(portNumber, virtualPort, priority));
      // A null token here means the synchronous result carries no user token.
      return InterpretReadAlarmDataList(response, null);
    }

    /// <summary>
    /// Reads the alarm data list attribute.  Async operation
    /// The userToken is returned in the response
    /// </summary>
    public void ReadAlarmDataList(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<Dictionary<ushort, ushort>> clientCallback)
    {
      // Same pattern as the other async reads: no write data, and the handler decodes the reply
      // and forwards it.
      base.SendMessage(userToken, null, clientCallback, ReadAlarmDataListHandler, MessageReadAlarmDataList(portNumber, virtualPort, priority));
    }

    /// <summary>
    /// Handles the callback from the ReadAlarmDataList...forwards a message to the client
    /// </summary>
    private void ReadAlarmDataListHandler(BRIROTO.BasicObjects.OnlineResponseMessage response, object userToken, BRIROTO.BasicObjects.Response<Dictionary<ushort, ushort>> clientCallback)
    {
      clientCallback(InterpretReadAlarmDataList(response, userToken));
    }

    /// <summary>
    /// Assembles the response bytes into their associated types
    /// </summary>
    /// <param name="response">The response from the device</param>
    private BRIROTO.BasicObjects.ResponseMessage<Dictionary<ushort, ushort>> InterpretReadAlarmDataList(BRIROTO.BasicObjects.OnlineResponseMessage response, object userToken)
    {
      int offset = 0;
      // InterpretBaseDpi checks the reply status and sets offset to the first byte of attribute
      // data, which the parsing below starts from.
      BRIROTO.BasicObjects.ResponseMessage<Dictionary<ushort, ushort>> readResult = InterpretBaseDpi<Dictionary<ushort, ushort>>(response, null, -1, ref offset);
      BRIROTO.BasicObjects.ResultInfo resultInfo = readResult.ResultInfo;
      if (resultInfo.IsSuccess == false)
      {
        // On failure the result holds only the caller's token and the error info, and no
        // dictionary is built.
        return new BRIROTO.BasicObjects.ResponseMessage<Dictionary<ushort, ushort>>(userToken, resultInfo);
      }

      //Qty of Params
      Byte qty = Convert.ToByte(response.ResponseData[offset]);
      // Skips the count byte plus one more byte before the first parameter number. For example,
      // with qty 3 and the count at offset o, entries are read at o+2, o+4 and o+6.
      offset = offset + sizeof(Byte) + 1;

      //Params
      Dictionary<ushort, ushort> readAnswer = new Dictionary<ushort, ushort>();
      // Keys are 1-based positions, so a count of zero gives an empty dictionary. The index is a
      // ushort and qty can be at most 255, so the loop always ends.
      for (ushort index = 1; index <= qty; index++)
      {
        // BitConverter uses the machine's byte order. A reply with fewer than 2 + 2*qty data bytes
        // makes this throw instead of returning a partial list.
        UInt16 param = BitConverter.ToUInt16(response.ResponseData, offset);
        readAnswer.Add(index, param);
        offset = offset + sizeof(UInt16);
      }
      // A successful result carries the reply's receive timestamp.
      return new BRIROTO.BasicObjects.ResponseMessage<Dictionary<ushort, ushort>>(userToken, readAnswer, response.ReceiveTimeStamp);
    }

    /// <summary>
    /// Convert a ReadAlarmDataList message into a message packet
    /// </summary>
    private DpiMessage MessageReadAlarmDataList(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
    {
      DpiMessage message = new DpiMessage();
      message.ServiceType = BRIROTO.Comm.Message.DpiService.Read;
      message.Path = MessagePath(portNumber, virtualPort);
      message.ClassNumber = 0x14; //DPI Alarm class
      message.InstanceNumber = 0x0000; // zero - for class attributes
      message.AttributeNumber = 0x04; // Alarm Data List
      message.Priority = priority;
      return message;
    }

    #endregion

    #region NumberOfRecordedAlarms

    /// <summary>
    /// Same shape as ReadNumberOfInstances, but reads class attribute 5.
    /// </summary>
    public BRIROTO.BasicObjects.ResponseMessage<ushort> ReadNumberOfRecordedAlarms(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
    {
      BRIROTO.BasicObjects.OnlineResponseMessage response = base.SendSynchronous(MessageReadNumberOfRecordedAlarms(portNumber, virtualPort, priority));
      return InterpretUInt16Read(response);
    }

    public void ReadNumberOfRecordedAlarms(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> clientCallback)
    {
      base.SendMessage(userToken, null, clientCallback, ReadNumberOfRecordedAlarmsHandler, MessageReadNumberOfRecordedAlarms(portNumber, virtualPort, priority));
    }

    /// <summary>
    /// Forwards the decoded count with the caller's token. Decoding is shared with the synchronous
    /// read through InterpretUInt16Read.
    /// </summary>
    private void ReadNumberOfRecordedAlarmsHandler(BRIROTO.BasicObjects.OnlineResponseMessage response, object userToken, BRIROTO.BasicObjects.Response<ushort> clientCallback)
    {
      clientCallback(InterpretUInt16Read(response, userToken));
    }

    private DpiMessage MessageReadNumberOfRecordedAlarms(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
    {
      DpiMessage message = new DpiMessage();
      message.ServiceType = BRIROTO.Comm.Message.DpiService.Read;
      message.Path = MessagePath(portNumber, virtualPort);
      message.ClassNumber = 0x14; //DPI Alarm class
      message.InstanceNumber = 0x0000; // zero - for class attributes
      message.AttributeNumber = 0x05; // Number of Recorded Alarms
      message.Priority = priority;
      return message;
    }

    #endregion

    #region AlarmInformation

    /// <summary>
    /// Reads attribute 0 of one alarm instance, which holds the whole alarm record. This form
    /// passes no token, so alarm data values are never decoded and AlarmData comes back empty.
    /// </summary>
    public BRIROTO.BasicObjects.ResponseMessage<DpiAlarmReadFullAllInfo> ReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, bool isInternational, BRIROTO.BasicObjects.MessagePriority priority)
    {
      BRIROTO.BasicObjects.OnlineResponseMessage response = base.SendSynchronous(MessageReadFullAllInfo(portNumber, virtualPort, instance, priority));
      return InterpretReadFullAllInfo(response, null);
    }

    public void ReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, bool isInternational, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<DpiAlarmReadFullAllInfo> clientCallback)
    {
      // Alarm data values are decoded only when userToken is an UpdateTokenWAlarmDataList. Any
      // other token gives an empty AlarmData.
      base.SendMessage(userToken, null, clientCallback, ReadFullAllInfoHandler, MessageReadFullAllInfo(portNumber, virtualPort, instance, priority));
    }

    private void ReadFullAllInfoHandler(BRIROTO.BasicObjects.OnlineResponseMessage response, object userToken, BRIROTO.BasicObjects.Response<DpiAlarmReadFullAllInfo> clientCallback)
    {
      clientCallback(InterpretReadFullAllInfo(response, userToken));
    }

    private BRIROTO.BasicObjects.ResponseMessage<DpiAlarmReadFullAllInfo> InterpretReadFullAllInfo(BRIROTO.BasicObjects.OnlineResponseMessage response, object userToken)
    {
      int offset = 0;
      BRIROTO.BasicObjects.ResponseMessage<DpiAlarmReadFullAllInfo> readResult = InterpretBaseDpi<DpiAlarmReadFullAllInfo>(response, null, -1, ref offset);
      BRIROTO.BasicObjects.ResultInfo resultInfo = readResult.ResultInfo;
      if (resultInfo.IsSuccess == false)
      {
        return new BRIROTO.BasicObjects.ResponseMessage<DpiAlarmReadFullAllInfo>(userToken, resultInfo);
      }

      DpiAlarmReadFullAllInfo DpiReadFullAllInfo = new DpiAlarmReadFullAllInfo();
      // The instance number is taken from the request that produced this reply, not from the reply
      // data.
      DpiReadFullAllInfo.AlarmInstance = ((DpiMessage)response.OriginalMessage).InstanceNumber;
      // The record layout relative to offset: code at +0 (2 bytes), source port at +2, device
      // object instance at +3, 16-byte text at +4, timestamp at +20. Data values start at +32.
      DpiReadFullAllInfo.AlarmCode = BitConverter.ToUInt16(response.ResponseData, offset);
      AlarmSource DpiReadFullAllInfoAlarmSource = new AlarmSource();
      DpiReadFullAllInfoAlarmSource.PortNumber = Convert.ToByte(response.ResponseData[offset + 2]);
      DpiReadFullAllInfoAlarmSource.DeviceObjectInstance = Convert.ToByte(response.ResponseData[offset + 3]);
      DpiReadFullAllInfo.AlarmSource = DpiReadFullAllInfoAlarmSource;
      // Decodes exactly 16 bytes with the WestEurope encoding. Trailing zero or space bytes are
      // not trimmed here.
      DpiReadFullAllInfo.AlarmText = OtherEncoding.WestEurope.GetString(response.ResponseData, offset + 4, 16);
      DpiReadFullAllInfo.AlarmTimeStamp = DpiTime.InterpretTimeStamp(response.ResponseData, offset + 20);

      // Jumps to +32 however many bytes InterpretTimeStamp read, so the timestamp field is taken
      // to end by byte 31.
      offset = offset + 32;

      // The async token also carries the expected data-list types. A plain token or null gives no
      // types and leaves the flag false.
      UpdateTokenWAlarmDataList alarmToken = userToken as UpdateTokenWAlarmDataList;
      bool supportsOnlyFirstInstance = alarmToken != null && alarmToken.SupportsOnlyFirstInstance;
      ReadOnlyDictionary<ushort, DpiParameterType> dataList = alarmToken != null ? alarmToken.DataList : null;
      Dictionary<ushort, DpiParameterData> DpiReadFullAllInfoAlarmData = new Dictionary<ushort, DpiParameterData>();
      // If the device is flagged as supporting only the first instance, records above instance 1
      // come back with an empty AlarmData and the value bytes are not read. For example, instance
      // 2 with the flag set still returns code, source, text and time.
      if (supportsOnlyFirstInstance && DpiReadFullAllInfo.AlarmInstance > 1)
      {
        DpiReadFullAllInfo.AlarmData = new ReadOnlyDictionary<ushort, DpiParameterData>(DpiReadFullAllInfoAlarmData);
        return new BRIROTO.BasicObjects.ResponseMessage<DpiAlarmReadFullAllInfo>(userToken, DpiReadFullAllInfo, response.ReceiveTimeStamp);
      }

      if (!ReferenceEquals(dataList, null))
      {
          // Values are read in the dictionary's enumeration order, so that order must match the
          // order of the values in the reply.
          foreach (KeyValuePair<ushort, DpiParameterType> keyValuePair in dataList)
          {
              DpiParameterData dataType = null;
              // Each type reads only its own width from the start of its slot: 1, 2 or 4 bytes.
              switch (keyValuePair.Value)
              {
                  case DpiParameterType.Bool_16:
                      UInt16 dataBool16 = BitConverter.ToUInt16(response.ResponseData, offset);
                      dataType = new DpiBitArray(dataBool16);
                      break;
                  case DpiParameterType.Bool_32:
                      UInt32 dataBool32 = BitConverter.ToUInt32(response.ResponseData, offset);
                      dataType = new DpiBitArray(dataBool32);
                      break;
                  case DpiParameterType.Bool_8:
                      Byte dataBool8 = Convert.ToByte(response.ResponseData[offset]);
                      dataType = new DpiBitArray(dataBool8);
                      break;
                  case DpiParameterType.Byte:
                      Byte dataByte = Convert.ToByte(response.ResponseData[offset]);
                      dataType = new DpiInteger(dataByte);
                      break;
                  case DpiParameterType.Char:
                      // Convert.ToChar maps the byte to the character with the same code, in the
                      // range 0 to 255.
                      char dataChar = Convert.ToChar(response.ResponseData[offset]);
                      dataType = new DpiChar(dataChar);
                      break;
                  case DpiParameterType.Int16:
                      UInt16 dataInt16 = BitConverter.ToUInt16(response.ResponseData, offset);
                      // DpiInteger also gets its value from an unsigned read, here two bytes for
                      // Int16.
                      dataType = new DpiInteger(dataInt16);
                      break;
                  case DpiParameterType.Int32:
                      UInt32 dataInt32 = BitConverter.ToUInt32(response.ResponseData, offset);
                      dataType = new DpiInteger(dataInt32);
                      break;
                  case DpiParameterType.Single:
                      float dataSingle = BitConverter.ToSingle(response.ResponseData, offset);
                      dataType = new DpiReal(dataSingle);
                      break;
                  // Invalid leaves dataType null, so no key is added, but the slot is still
                  // skipped.
                  case DpiParameterType.Invalid:
                      break;

              }
              if (!ReferenceEquals(dataType, null))
              {
                  DpiReadFullAllInfoAlarmData.Add(keyValuePair.Key, dataType);
              }
              // The step is 4 bytes for every entry, including Invalid and any type not listed, so
              // later values stay aligned. For example, the third entry is read 8 bytes after the
              // first.
              offset = offset + 4;
          }
      }

      // Wrapped read-only, so consumers cannot change the decoded values.
      DpiReadFullAllInfo.AlarmData = new ReadOnlyDictionary<ushort, DpiParameterData>(DpiReadFullAllInfoAlarmData);

      return new BRIROTO.BasicObjects.ResponseMessage<DpiAlarmReadFullAllInfo>(userToken, DpiReadFullAllInfo, response.ReceiveTimeStamp);
    }

    /// <summary>
    /// Uses attribute 0 on the given instance rather than on instance 0, so it targets one recorded
    /// alarm instead of the class.
    /// </summary>
    private DpiMessage MessageReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, BRIROTO.BasicObjects.MessagePriority priority)
    {
      DpiMessage message = new DpiMessage();
      message.ServiceType = BRIROTO.Comm.Message.DpiService.Read;
      message.Path = MessagePath(portNumber, virtualPort);
      message.ClassNumber = 0x14; //DPI Alarm class
      message.InstanceNumber = instance;
      message.AttributeNumber = 0x00;
      message.Priority = priority;
      return message;
    }

    #endregion

    #region IntAlarmText

    /// <summary>
    /// Reads attribute 2 of one alarm instance and decodes it with InterpretStringNRead. On
    /// instance 0 the same attribute number is the class's number-of-instances read.
    /// </summary>
    public BRIROTO.BasicObjects.ResponseMessage<string> ReadIntnlAlarmText(byte portNumber, bool virtualPort, ushort instance, BRIROTO.BasicObjects.MessagePriority priority)
    {
      BRIROTO.BasicObjects.OnlineResponseMessage response = base.SendSynchronous(MessageReadIntnlAlarmText(portNumber, virtualPort, instance, priority));
      return InterpretStringNRead(response, null);
    }

    public void ReadIntnlAlarmText(byte portNumber, bool virtualPort, ushort instance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> clientCallback)
    {
      base.SendMessage(userToken, null, clientCallback, ReadIntnlAlarmTextHandler, MessageReadIntnlAlarmText(portNumber, virtualPort, instance, priority));
    }

    private void ReadIntnlAlarmTextHandler(BRIROTO.BasicObjects.OnlineResponseMessage response, object userToken, BRIROTO.BasicObjects.Response<string> clientCallback)
    {
      clientCallback(InterpretStringNRead(response, userToken));
    }

    private DpiMessage MessageReadIntnlAlarmText(byte portNumber, bool virtualPort, ushort instance, BRIROTO.BasicObjects.MessagePriority priority)
    {
      DpiMessage message = new DpiMessage();
      message.ServiceType = BRIROTO.Comm.Message.DpiService.Read;
      message.Path = MessagePath(portNumber, virtualPort);
      message.ClassNumber = 0x14; //DPI Alarm class
      message.InstanceNumber = instance;
      // The instance argument decides whether this is the alarm text of that instance or, at 0,
      // the class's instance count.
      message.AttributeNumber = 0x02;
      message.Priority = priority;
      return message;
    }

    #endregion

    /// <summary>
    /// Returns a new default-built translator, and nothing from this instance is carried over.
    /// </summary>
    protected override Translator CloneWithoutData()
    {
        return new DpiAlarmsDpiTranslator();
    }
  }
}
