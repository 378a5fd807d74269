using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.FileGroups;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI {

  #region class DsiFileGroupsDpiTranslator

  /// <summary>
  /// Communication translator for the data source "DSI.DsiStandardFileGroups"
  /// </summary>
  internal class DsiFileGroupsDpiTranslator : DsiCommTranslator, IDsiFileGroupsTranslator {

    #region ITranslator/CommTranslator members

    public override Version DataSourceVersion { 
      get {
        //The DSI supported features must be read, ie when a group name is empty.
        bool extended = ((DsiFileGroups)Owner).DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.ExtendedSupportBits);
        // Without the extended support bit the module is treated as version 1; with it, as the
        // later version shared by both drive families.
        if(!extended)return DsiModuleData.Version1; else return DsiModuleData.Version2_PF520; // PF525 and PF520 code is the same
      }
    }

    #endregion


    #region Public Methods


    #region Get Methods

    /// <summary>
    /// Gets the number of files accessible by the DSI module (current understanding: 8)
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including number of files or an error.</returns>
    public ResponseMessage<ushort> GetNumberOfFiles(byte portNumber, MessagePriority priority) {
      // File 0, group 0 addresses the top-level instance, whose attribute 2 holds the number of
      // files.
      DpiMessage message = GetFileGroupNumberMessage(portNumber, 0, 0, priority);
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretFileGroupInfo(response, null);
    }

    /// <summary>
    /// Gets the number of groups inside a file on the DSI module.
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">Number of the file for which you want to get the number of groups.</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including number of groups in the given file or an error.</returns>
    public ResponseMessage<ushort> GetNumberOfGroups(byte portNumber, ushort fileNumber,
      MessagePriority priority) {
      // Group 0 within a file addresses the file itself, whose attribute 2 holds the group count.
      DpiMessage message = GetFileGroupNumberMessage(portNumber, fileNumber, 0, priority);
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretFileGroupInfo(response, null);
    }

    /// <summary>
    /// Gets the number of elements within a group within a file.
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">Number of the file for which you want to get the number of elements.</param>
    /// <param name="groupNumber">Number of the group for which you want to get the number of elements.</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including number of elements in the given group or an error.</returns>
    public ResponseMessage<ushort> GetNumberOfElements(byte portNumber, ushort fileNumber, ushort groupNumber,
      MessagePriority priority) {
      DpiMessage message = GetFileGroupNumberMessage(portNumber, fileNumber, groupNumber, priority);
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretFileGroupInfo(response, null);
    }
    #endregion


    #region "File and Group names"

    /// <summary>
    /// Gets the name of a file.
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number of which to get the name.</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including the name of the file.</returns>
    public ResponseMessage<string> GetFileName(byte portNumber, ushort fileNumber, MessagePriority priority) {
      DpiMessage message = GetFileGroupNameMessage(portNumber, fileNumber, 0, priority);
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretFileGroupStringInfo(response, null);
    }

    /// <summary>
    /// Gets the international name of a file.
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number of which to get the name.</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including the international name of the file.</returns>
    public ResponseMessage<string> GetInternationalFileName(byte portNumber, ushort fileNumber,
      MessagePriority priority) {
      DpiMessage message = GetFileGroupNameMessage(portNumber, fileNumber, 0, priority);
      // Class 0x2A selects the international variant of the same file/group name attribute;
      // everything else in the message is unchanged.
      message.ClassNumber = 0x2A;
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretInternationalFileGroupString(response, null);
    }


    /// <summary>
    /// Gets the name of a group.
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number corresponding to the group number.</param>
    /// <param name="groupNumber">Group number of which to get the name.</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including the name of the group.</returns>
    public ResponseMessage<string> GetGroupName(byte portNumber, ushort fileNumber,
      ushort groupNumber, MessagePriority priority) {
      DpiMessage message = GetFileGroupNameMessage(portNumber, fileNumber, groupNumber, priority);
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretFileGroupStringInfo(response, null);
    }

    /// <summary>
    /// Gets the international name of a group.
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number corresponding to the group number.</param>
    /// <param name="groupNumber">Group number of which to get the name.</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including the international name of the group.</returns>
    public ResponseMessage<string> GetInternationalGroupName(byte portNumber, ushort fileNumber,
      ushort groupNumber, MessagePriority priority) {
      DpiMessage message = GetFileGroupNameMessage(portNumber, fileNumber, groupNumber, priority);
      message.ClassNumber = 0x2A;
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretInternationalFileGroupString(response, null);
    }

    #endregion //"File and Group names" Handling

    #region "Default and Real Group Names"

      
    /// <summary>
    /// Gets the default name of a group (if supported). If the group name is empty the default name will be returned
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number corresponding to the group number.</param>
    /// <param name="groupNumber">Group number of which to get the default name.</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including the default name of the group.</returns>
    public ResponseMessage<string> GetDefaultGroupName(byte portNumber, ushort fileNumber,
      ushort groupNumber, MessagePriority priority) { 
      // Attribute 0xFD holds the default name; the plain name attribute 0x01 may be empty while
      // this still returns text.
      DpiMessage message = GetGroupDefaultNameMessage(portNumber, fileNumber, groupNumber, priority);
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretFileGroupStringInfo(response, null);
    }

    /// <summary>
    /// Gets the international default name of a group (if supported).  If the group name is empty the default name will be returned
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number corresponding to the group number.</param>
    /// <param name="groupNumber">Group number of which to get the default name.</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including the international default name of the group.</returns>
    public ResponseMessage<string> GetInternationalDefaultGroupName(byte portNumber, ushort fileNumber,
      ushort groupNumber, MessagePriority priority) {
      DpiMessage message = GetGroupDefaultNameMessage(portNumber, fileNumber, groupNumber, priority);
      message.ClassNumber = 0x2A;
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretInternationalFileGroupString(response, null);
    }


    /// <summary>
    /// Starts an asynchronous read of the actual group name (no default)
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number corresponding to the group number.</param>
    /// <param name="groupNumber">Group number of which to get the name.</param>
    /// <param name="userToken">Object to identify this request later</param>
    /// <param name="callback">Method to call when finished</param>
    public void ReadGroupName(byte portNumber, ushort fileNumber, ushort groupNumber,
      object userToken, Response<string> callback) {
      DpiMessage message = GetFileGroupNameMessage(
        portNumber, fileNumber, groupNumber, MessagePriority.MediumPriority);
      // Expects 16 bytes of string data, the same fixed name length used by the writes.
      SendHandleMessage(userToken, 16, callback,
        InterpretStringRead, message);
    }

    /// <summary>
    /// Starts an asynchronous read of the actual default group name
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number corresponding to the group number.</param>
    /// <param name="groupNumber">Group number of which to get the default name.</param>
    /// <param name="userToken">Object to identify this request later</param>
    /// <param name="callback">Method to call when finished</param>
    public void ReadDefaultGroupName(byte portNumber, ushort fileNumber, ushort groupNumber,
      object userToken, Response<string> callback) {
      DpiMessage message = GetGroupDefaultNameMessage(
        portNumber, fileNumber, groupNumber, MessagePriority.MediumPriority);
      SendHandleMessage(userToken, 16, callback,
        InterpretStringRead, message);
    }


    /// <summary>
    /// Starts an asynchronous read of the international group name.  This is currently the only
    /// way to retrieve an international name (which can be read with Unicode.DownUnicode({data}, 16)
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number corresponding to the group number.</param>
    /// <param name="groupNumber">Group number of which to get the name.</param>
    /// <param name="userToken">Object to identify this request later</param>
    /// <param name="callback">Method to call when finished</param>
    public void ReadInternationalGroupName(byte portNumber, ushort fileNumber, ushort groupNumber,
      object userToken, Response<string> callback) {
      DpiMessage message = GetFileGroupNameMessage(
        portNumber, fileNumber, groupNumber, MessagePriority.MediumPriority);
      message.ClassNumber = 0x2A;
      // No fixed length is passed because international names are read as variable-length strings.
      SendHandleMessage(userToken, null, callback, HandleInternationalFileGroupString, message);
    }

    private ResponseMessage<string> HandleInternationalFileGroupString(
      OnlineResponseMessage response, object clientToken, object translatorToken) {
      return InterpretInternationalFileGroupString(response, clientToken);
    }

    private ResponseMessage<string> InterpretInternationalFileGroupString(
      OnlineResponseMessage response, object userToken) {
      DpiResultInfo resultInfo = response.ResultInfo as DpiResultInfo;
      // Same rule as for plain names: an unset international name yields an empty string instead
      // of an error.
      if (resultInfo.IsNotNull() && resultInfo.ErrorCode == DpiError.AttributeNotSet) {
        return new ResponseMessage<string>(userToken, String.Empty, response.ReceiveTimeStamp);
      }
      return InterpretStringNRead(response, userToken);
    }

    /// <summary>
    /// Starts an asynchronous read of the international default group name.  This is currently the only
    /// way to retrieve an international name (which can be read with Unicode.DownUnicode({data}, 16)
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">File number corresponding to the group number.</param>
    /// <param name="groupNumber">Group number of which to get the name.</param>
    /// <param name="userToken">Object to identify this request later</param>
    /// <param name="callback">Method to call when finished</param>
    public void ReadInternationalDefaultGroupName(byte portNumber, ushort fileNumber, ushort groupNumber,
      object userToken, Response<string> callback) {
      DpiMessage message = GetGroupDefaultNameMessage(
        portNumber, fileNumber, groupNumber, MessagePriority.MediumPriority);
      message.ClassNumber = 0x2A;
      SendHandleMessage(userToken, null, callback, HandleInternationalFileGroupString,
        message);
    }
    

    #endregion

    #region Write Methods

    internal static DpiMessage MessageWriteInternationalGroupName(byte portNumber, ushort fileNumber, ushort groupNumber) {
      // Prepares the write message only; the caller supplies the service data.
      DpiMessage message = GetFileGroupNameMessage(portNumber, fileNumber, groupNumber, MessagePriority.HighPriority);
      message.ClassNumber = 0x2A;
      message.ServiceType = DpiService.Write;
      return message;
    }

    internal static DpiMessage MessageWriteGroupName(byte portNumber, ushort fileNumber, ushort groupNumber) {
      DpiMessage message = GetFileGroupNameMessage(portNumber, fileNumber, groupNumber, MessagePriority.HighPriority);
      message.ServiceType = DpiService.Write;
      return message;
    }

    /// <summary>
    /// Write a new group name.  The '\0' character can be used to separate the companyName and shortName of the group.
    /// </summary>
    public void WriteGroupName(byte portNumber, ushort fileNumber, ushort groupNumber,
      string groupName, object userToken, Response<string> callback) {
      DpiMessage message = GetFileGroupNameMessage(portNumber, fileNumber, groupNumber, MessagePriority.HighPriority);
      message.ServiceType = DpiService.Write;
      // Names shorter than 16 characters are space padded to exactly 16, matching the fixed
      // 16-byte field that reads return. Padding happens before the check, so only names longer
      // than 16 or with characters outside the code page throw.
      groupName = groupName.PadRight(16, ' ');
      if (!OtherEncoding.WestEurope.MeetsEncoding(groupName) || groupName.Length > 16)
        throw new ArgumentException("The data object is supposed to check the encoding!");
      message.ServiceData = OtherEncoding.WestEurope.GetBytes(groupName);
      // The padded name, not the caller's original, is what the callback later sees as the written
      // value.
      SendMessage(userToken, groupName, callback, BasicWriteHandler, message);
    }

    public void WriteInternationalGroupName(byte portNumber, ushort fileNumber, ushort groupNumber,
      string groupName, object userToken, Response<string> callback) {
      DpiMessage message = GetFileGroupNameMessage(portNumber, fileNumber, groupNumber, MessagePriority.HighPriority);
      message.ClassNumber = 0x2A;
      message.ServiceType = DpiService.Write;
      // The international name is padded to 16 characters as well before being converted, and the
      // conversion result must succeed or an exception is thrown before anything is sent.
      groupName = groupName.PadRight(16, ' ');
      ResponseMessage<List<byte>> msg= DpiCommTranslator.GetBytesForStringN(groupName);
      if(!msg.ResultInfo.IsSuccess) throw new Exception(msg.ResultInfo.ErrorMessage.WholeMessage);
      message.ServiceData = msg.ResponseData.ToArray();
      SendMessage(userToken, groupName, callback, BasicWriteHandler, message);
    }

    #endregion

    #region GetParameterReference

    /// <summary>
    /// Gets the reference to a parameter by the file and group to which it belongs.
    /// </summary>
    /// <param name="portNumber">Port number of the device we want to communicate with</param>
    /// <param name="fileNumber">Number of the file in which the parameter is.</param>
    /// <param name="groupNumber">Number of the group in which the parameter is.</param>
    /// <param name="elementNumber">Number of the element in the group.</param>
    /// <param name="priority">Priority with which you want to send the request.</param>
    /// <returns>Response including the parameter reference. Throws an exception if the
    /// reference doesn't exist.</returns>
    public ResponseMessage<ushort> GetParameterReference(byte portNumber,
      ushort fileNumber, ushort groupNumber, ushort elementNumber, MessagePriority priority) {
      DpiMessage message = GetParameterReferenceMessage(
        portNumber, fileNumber, groupNumber, elementNumber, priority);
      OnlineResponseMessage response = SendSynchronous(message);
      return InterpretFileGroupInfo(response, null);
    }

    #endregion

    #region MessageGetParameterReference

    internal static DpiMessage GetParameterReferenceMessage(byte port,
      ushort fileNumber, ushort groupNumber, ushort elementNumber, MessagePriority priority) {
      // Instance packs file into the high byte and group into the low byte: file 2, group 5 gives
      // 2*256+5 = 517. A group above 255 carries into the file byte, and the cast to ushort wraps
      // for file numbers of 256 or more.
      ushort instanceNumber = (ushort)(256 * fileNumber + groupNumber);
      // Element references start at attribute 7, so element 1 maps to attribute 7 and element 10
      // to attribute 16. The byte cast wraps for element numbers above 249.
      byte classAttribute = (byte)(6 + elementNumber); //calculated with OrionConfig 3.07.02
      DpiMessage message = new DpiMessage();
      message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LogicalPort, true, port);
      message.ClassNumber = 0x11;
      message.InstanceNumber = instanceNumber;
      message.AttributeNumber = classAttribute;
      message.ServiceType = DpiService.Read;
      message.Priority = priority;
      return message;
    }

    #endregion

    #region MessageGetFileGroupNameMessage

    internal static DpiMessage GetFileGroupNameMessage(byte port, ushort fileNumber, ushort groupNumber,
      MessagePriority priority) {
      ushort instanceNumber = (ushort)(256 * fileNumber + groupNumber);
      DpiMessage message = new DpiMessage();
      message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LogicalPort, true, port);
      message.ClassNumber = 0x11;
      message.InstanceNumber = instanceNumber;
      // Attribute 1 is the plain name; class 0x2A on the same instance gives the international
      // name.
      message.AttributeNumber = 0x01;
      message.ServiceType = DpiService.Read;
      message.Priority = priority;
      return message;
    }

    #endregion

    #region MessageGetGroupDefaultNameMessage

    internal static DpiMessage GetGroupDefaultNameMessage(byte port, ushort fileNumber, ushort groupNumber,
      MessagePriority priority) {
      ushort instanceNumber = (ushort)(256 * fileNumber + groupNumber);
      DpiMessage message = new DpiMessage();
      message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LogicalPort, true, port);
      message.ClassNumber = 0x11;
      message.InstanceNumber = instanceNumber;
      message.AttributeNumber = 0xFD;
      message.ServiceType = DpiService.Read;
      message.Priority = priority;
      return message;
    }

    #endregion

    #region StdDriver/XML Utilities


    #region MessageGetFileGroupNumberMessage

    internal static DpiMessage GetFileGroupNumberMessage(byte port, ushort fileNumber, ushort groupNumber,
      MessagePriority priority) {
      ushort instanceNumber = (ushort)(256 * fileNumber + groupNumber);
      DpiMessage message = new DpiMessage();
      message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LogicalPort, true, port);
      message.ClassNumber = 0x11;
      message.InstanceNumber = instanceNumber;
      // Attribute 2 holds a count: files, groups or elements depending on which parts of the
      // instance are zero.
      message.AttributeNumber = 0x02;
      message.ServiceType = DpiService.Read;
      message.Priority = priority;
      return message;
    }

    #endregion

    private ResponseMessage<ushort> InterpretFileGroupInfo(OnlineResponseMessage response, object userToken) {
      int index = 0;
      ResponseMessage<ushort> result = InterpretBaseDpi<ushort>(response, userToken, 1, ref index);
      if (result.ResultInfo.IsSuccess) {
        // Some replies carry a single byte rather than a ushort; then that one byte is widened
        // instead of reading past the end of the data.
        if ((index + 2) > response.ResponseData.Length) {
          result.ResponseData = response.ResponseData[index];
        }
        else {
          result.ResponseData = BitConverter.ToUInt16(response.ResponseData, index);
        }
      }
      return result;
    }

    private ResponseMessage<string> InterpretFileGroupStringInfo(
      OnlineResponseMessage response, object userToken) {
      int index = 0;
      // Passes -1 as the expected length, and the client token is dropped here and attached only
      // to the returned response.
      ResultInfo resultInfo = InterpretBaseDpi<int>(response, null, -1, ref index).ResultInfo;
      if (!resultInfo.IsSuccess) {
        DpiResultInfo dpiResultInfo = resultInfo as DpiResultInfo;
        // An attribute that was never set is reported as an empty name rather than an error, so a
        // group without a name reads as "".
        if (dpiResultInfo.IsNotNull() && dpiResultInfo.ErrorCode == DpiError.AttributeNotSet) {
          return new ResponseMessage<string>(userToken, String.Empty, response.ReceiveTimeStamp);
        }
        return new ResponseMessage<string>(userToken, resultInfo);
      }
      // Names are fixed at 16 bytes in the West European code page; trailing padding spaces are
      // kept in the returned string.
      string result = OtherEncoding.WestEurope.GetString(response.ResponseData, index, 16);
      return new ResponseMessage<string>(userToken, result, response.ReceiveTimeStamp);
    }

    #endregion //StdDriver/XML Utilities


    #region Cloneable

    protected override Translator CloneWithoutData() {
      return new DsiFileGroupsDpiTranslator();
    }
    #endregion //Cloneable

    #endregion

    #region Read Elements of a group (PF 520 X.3 feature)

    #region helper class: ElementReader

    // Currently the PF 520 does not support a range read or a read of a full group, so we do do the group handling here

    // Note that range reads are supported as of X.03.01, but it is not supported in V3.00.16 of Orion Config

    /// <summary>
    /// Use MultiMessage to read all the elements in a repeating message sequence
    /// </summary>
    private class ElementReader:MultiMessage<ushort>{

      private bool m_updateTaskText;

      private DsiFileGroupsDpiTranslator m_owner;
      private ushort m_elementCount;
      private string m_groupName;

      public ResponseMessage<List<ushort>> ReadElements(DsiFileGroupsDpiTranslator owner,
          byte portNumber, ushort fileNumber, ushort groupNumber, string groupName, ushort elementCount,
          bool updateTaskText, ProgressTask progressTask, MessagePriority priority) {
        m_updateTaskText = updateTaskText;
        m_owner = owner;
        m_elementCount = elementCount;
        m_groupName = groupName;
        // Clears progress before the element reads start.
        progressTask.UpdateCompletion(null);
        List<OnlineMessage> msgList = new List<OnlineMessage>();
        // Elements are numbered from 1; an element count of 0 sends no messages.
        for (ushort i = 1; i <= elementCount; i++) {
          msgList.Add(GetParameterReferenceMessage(portNumber, fileNumber, groupNumber, i, priority));
        }
        return ReadData((CommConnection)owner.Connection, msgList, progressTask);
      }

      protected override ResponseMessage<ushort> InterpretResponse(OnlineResponseMessage response,
          int messageSentIndex, out int listIndex) {
        // Replies map one to one onto sent messages, so each result goes to the slot of its
        // request.
        listIndex = messageSentIndex;
        return m_owner.InterpretUInt16Read(response, null);
      }

      protected override void UpdateProgress(ProgressTask progressTask,
          double percentDone, int messagesReceived) {
        string elementText = null;
        // No text is shown after the last reply, since there is no next element to name; the
        // displayed number is the element about to be read.
        if (m_updateTaskText  && messagesReceived < m_elementCount)
          elementText = String.Format(Properties.Resources.ReadGroupElementX, m_groupName, messagesReceived + 1);
        progressTask.UpdateCompletion(percentDone, elementText);
      }

    }
    #endregion


    /// <summary>
    /// For X.3 only to read all elements within a group.  Uses Fill command for support of Generic master and Li-600.
    /// </summary>
    /// <param name="updateTaskText">Set to False to avoid updating text for quicker read(when reading all groups)</param>
    public ResponseMessage<List<ushort>> ReadGroupElements(byte portNumber, ushort fileNumber, ushort groupNumber, 
        string groupName, ushort elementCount, bool updateTaskText, ProgressTask progressTask, MessagePriority priority) {

      ElementReader reader = new ElementReader();
      return reader.ReadElements(this, portNumber, fileNumber, groupNumber, groupName, elementCount, updateTaskText, progressTask, priority);
    }

    #endregion //Read Elements of a Group

    #region Write Elements of a group (PF 520 X.3 feature)
    /// <summary>
    /// Since the PF 520 does not support ranged sets, we will need to use a loop to set all elements of a given group
    /// </summary>
    /// <param name="updateTaskText">Set to False to avoid updating the task text</param>
    /// <returns>On failure, the result info of the failed write</returns>
    public ResponseMessage<IList<ushort>> WriteGroupElements(byte portNumber, ushort fileNumber, ushort groupNumber,
        IList<ushort> elements, bool updateTaskText, LongTaskData taskData) {
      // Built with element 0 (attribute 6) so that the increment at the top of each pass lands on
      // attribute 7 for element 1. The increment must stay before the send, or every element would
      // be written one attribute too low.
      var message = GetParameterReferenceMessage(portNumber, fileNumber, groupNumber, 0, MessagePriority.HighPriority);
      message.ServiceType = DpiService.Write;
      // One four-byte buffer is reused for every element; only the low two bytes are overwritten
      // each pass, so the upper two stay zero throughout.
      message.ServiceData = new byte[4];
      for (int index = 1; index <= elements.Count; index++) {
        message.AttributeNumber++;
        // Copies the element in the machine's byte order, which on the platform this runs on is
        // little-endian, matching how InterpretFileGroupInfo decodes references with BitConverter.
        Buffer.BlockCopy(BitConverter.GetBytes(elements[index - 1]), 0, message.ServiceData, 0, 2);
        if (updateTaskText)
          taskData.ProgressTask.UpdateCompletion(1.0 * index / elements.Count, String.Format(Properties.Resources.WriteGroupElementX, index));
        var response = taskData.TryTask<DpiMessage, byte[]>(m => {
          var response2 = SendSynchronous(m);
          if (!response2.ResultInfo.IsSuccess)
            response2.ResultInfo.ErrorMessage.Header = String.Format(BRIROTO.StdDrive.DSI.Properties.Resources.CantSetGroupElement_Header1, index, groupNumber);
          return response2;
        }, message);
        // Stops at the first failed write; elements already written stay written on the device and
        // are not rolled back.
        if (!response.ResultInfo.IsSuccess)
          return new ResponseMessage<IList<ushort>>(response.ResultInfo);
      }
      // An empty element list sends nothing and returns success with the empty list.
      return (new ResponseMessage<IList<ushort>>(elements, DateTime.UtcNow));
    }

    #endregion

    #region Read Descriptors of a file (PF 520 X.3 feature)

    public ResponseMessage<DpiFileGroupDescriptor> ReadFileDescriptor(byte portNumber, ushort fileNumber) {
      DpiMessage message = MessageReadFileDescriptor(portNumber, fileNumber);
      OnlineResponseMessage response = SendSynchronous(message);
      ResponseMessage<ushort> uInt16Read = InterpretUInt16Read(response, null);
      // The descriptor is taken from the low byte of the ushort reply, and any higher bits are
      // discarded.
      return new ResponseMessage<DpiFileGroupDescriptor>(null, uInt16Read.ResultInfo,
        (DpiFileGroupDescriptor)(byte)uInt16Read.ResponseData, uInt16Read.ReceiveTimeStamp);
    }

    DpiMessage MessageReadFileDescriptor(byte portNumber, ushort fileNumber) {
      return new DpiMessage {ServiceType = DpiService.Read,
        Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LogicalPort, true, portNumber),
        ClassNumber = 0x11, InstanceNumber = (ushort)(256 * fileNumber), AttributeNumber = 5};
    }

    #endregion

    #region Read Descriptors of a group (PF 520 X.3 feature)

    public ResponseMessage<DpiFileGroupDescriptor> ReadGroupDescriptor(byte portNumber, ushort fileNumber, ushort groupNumber) {
      DpiMessage message = MessageReadGroupDescriptor(portNumber, fileNumber, groupNumber);
      OnlineResponseMessage response = SendSynchronous(message);
      // Group descriptors are read as a single byte, unlike file descriptors, which are read as a
      // ushort.
      ResponseMessage<byte> uInt16Read = InterpretByteRead(response, null);
      return new ResponseMessage<DpiFileGroupDescriptor>(null, uInt16Read.ResultInfo,
        (DpiFileGroupDescriptor)uInt16Read.ResponseData, uInt16Read.ReceiveTimeStamp);
    }

    DpiMessage MessageReadGroupDescriptor(byte portNumber, ushort fileNumber, ushort groupNumber) {
      return new DpiMessage {ServiceType = DpiService.Read,
        Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LogicalPort, true, portNumber),
        ClassNumber = 0x11, InstanceNumber = (ushort)(256 * fileNumber + groupNumber), AttributeNumber = 5};
    }
    #endregion


  }

  #endregion //class DsiFileGroupsDpiTranslator
}
