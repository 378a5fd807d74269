using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.FileGroups;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI
{
  /// <summary>
  /// File Groups Translator for DSI meters that supports the parsing and retrieval of information
  /// contained in a DDB file's File Group structure.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This class exposes behavior that uses a <see cref="DdbFile"/>'s File Groups.
  /// </para>
  /// <para>
  /// The <see cref="DdbFile"/> interface must unsure that overlapping of File Groups
  /// does not occur when key stored within different files are added to File Groups
  /// defined in another file that already exist in that File Group but in a different
  /// file.  If overlapping is not prevented then the File Group data will not be
  /// considered valid.
  /// </para>
  /// <h2 class="InheritHead">Thread Safety</h2>
  /// <para>
  /// The Translators behavior is not thread-safe.  Methods should only be called synchronously;
  /// Start new Tasks when adding behaviors which require waiting.<br />
  /// This class' instance methods are not safe for multithreaded operations.<br />
  /// Any public static members of this type are thread safe.
  /// </para>
  /// </remarks>
// ReSharper disable once InheritdocConsiderUsage
  internal class DsiFileGroupsDdbTranslator : DdbTranslator, IDsiFileGroupsTranslator
  {

    #region Protected methods

    /// <summary>
    /// A fresh instance with no data is enough because this translator holds no per-instance state;
    /// all data comes from DdbFileConnection on each call.
    /// </summary>
    protected override Translator CloneWithoutData()
    {
      return new DsiFileGroupsDdbTranslator();
    }

    #endregion

    #region Constants

    /// <summary>
    /// File number reserved for TELVEVIO custom FileGroups.
    /// </summary>
    private const ushort CUSTOM = 1000;

    #endregion

    #region IDsiFileGroupsTranslator Members

    /// <summary>
    /// Gets the number of Files supported by the meter.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>The number of Files supported by the meter.</returns>
    public ResponseMessage<ushort> GetNumberOfFiles(byte portNumber, MessagePriority priority)
    {
      // Each call re-resolves the port to its parsed DDB data; no state is kept on the translator
      // between calls.
      var ddbPortInfo = DdbFileConnection.ParseDdbPort(portNumber);
      // A failed parse is wrapped into the returned message, so callers must check ResultInfo
      // rather than catch an exception.
      if (!ddbPortInfo.ResultInfo.IsSuccess)
        return new ResponseMessage<ushort>(ddbPortInfo);

      // The count stored in the file includes file 1000 when that key is present, so it is taken
      // away before returning; a stored count of 12 with key 1000 present yields 11. If the stored
      // count were 0 while key 1000 existed, the ushort decrement would wrap to 65535.
      var numberOfFiles = (ushort)ddbPortInfo.ResponseData.FileGroupElementData.nNumberOfFiles;

      // 1000 is reserved for TELVEVIO custom File Groups; compensate for that

      // Reserved 1000 for TELVEVIO
      if (ddbPortInfo.ResponseData.FileGroupElementData.FileData.ContainsKey(CUSTOM))
      {
        // 1000 exists, set the number of valid file count correctly
        numberOfFiles--;
      }

      // The timestamp is the time of this call in UTC, not the time the DDB file was saved.
      return new ResponseMessage<ushort>(numberOfFiles, DateTime.UtcNow);
    }

    /// <summary>
    /// Gets the number of groups available in the given File.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the file.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>The number of Groups available for the specified File .</returns>
    public ResponseMessage<ushort> GetNumberOfGroups(byte portNumber, ushort fileNumber, MessagePriority priority)
    {
      var ddbPortInfo = DdbFileConnection.ParseDdbPort(portNumber);
      if (!ddbPortInfo.ResultInfo.IsSuccess)
        return new ResponseMessage<ushort>(ddbPortInfo);

      // An unknown file number is not checked; the FileData indexer decides what happens, and no
      // error ResponseMessage is built for it.
      var numberOfGroups = (ushort)ddbPortInfo.ResponseData.FileGroupElementData.FileData[fileNumber].nNumberOfGroups;

      return new ResponseMessage<ushort>(numberOfGroups, DateTime.UtcNow);
    }

    /// <summary>
    /// Gets the number of Elements available fo the given File and Group.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the file.</param>
    /// <param name="groupNumber">Unique Group Number to identify the group.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>Number of Elements available for the given File and Group.</returns>
    public ResponseMessage<ushort> GetNumberOfElements(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority)
    {
      var ddbPortInfo = DdbFileConnection.ParseDdbPort(portNumber);
      if (!ddbPortInfo.ResultInfo.IsSuccess)
        return new ResponseMessage<ushort>(ddbPortInfo);

      // Both the file and group lookups are unguarded; only GetGroupName treats a missing group as
      // an empty result.
      var numOfElements = (ushort)ddbPortInfo.ResponseData.FileGroupElementData.FileData[fileNumber].GroupData[groupNumber].nNumberOfElements;

      return new ResponseMessage<ushort>(numOfElements, DateTime.UtcNow);
    }

    /// <summary>
    /// Gets the File Name associated with the given file number.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the file.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>File Name associated with the file number.</returns>
    public ResponseMessage<string> GetFileName(byte portNumber, ushort fileNumber, MessagePriority priority)
    {
      var ddbPortInfo = DdbFileConnection.ParseDdbPort(portNumber);
      if (!ddbPortInfo.ResultInfo.IsSuccess)
        return new ResponseMessage<string>(ddbPortInfo);

      var fileName = ddbPortInfo.ResponseData.FileGroupElementData.FileData[fileNumber].strFileText;

      return new ResponseMessage<string>(fileName, DateTime.UtcNow);
    }

    /// <summary>
    /// Gets the International File Name associated with the given file number.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the file.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>File Name associated with the file number.</returns>
    public ResponseMessage<string> GetInternationalFileName(byte portNumber, ushort fileNumber, MessagePriority priority)
    {
      // The DDB file holds one name per file, so the international name is the same text
      // GetFileName returns.
      return GetFileName(portNumber, fileNumber, priority);
    }

    /// <summary>
    /// Gets the Group Name associated with the given file and group number.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>Group Name associated with the file and group number.</returns>
    public ResponseMessage<string> GetGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority)
    {
      var ddbPortInfo = DdbFileConnection.ParseDdbPort(portNumber);
      if (!ddbPortInfo.ResultInfo.IsSuccess)
        return new ResponseMessage<string>(ddbPortInfo);

      var fileData = ddbPortInfo.ResponseData.FileGroupElementData.FileData[fileNumber];
      SGroupInfo groupData;
      // This is the only lookup in the class that tolerates a missing key: an unknown group yields
      // an empty name with a success timestamp rather than an error. The file lookup above it has
      // no such guard, so an unknown file number still fails.
      if (!fileData.GroupData.TryGetValue(groupNumber, out groupData))
        return new ResponseMessage<string>(string.Empty, DateTime.UtcNow);

      var groupName = groupData.strGroupText;

      return new ResponseMessage<string>(groupName, DateTime.UtcNow);
    }

    /// <summary>
    /// Gets the International Group Name associated with the given file and group number.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>Group Name associated with the file and group number.</returns>
    public ResponseMessage<string> GetInternationalGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority)
    {
      // The international group name comes from the same stored group text as GetGroupName,
      // including the empty-string result for an unknown group.
      return GetGroupName(portNumber, fileNumber, groupNumber, priority);
    }

    /// <summary>
    /// Gets the Group Name associated with the specified File and Group number.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the group.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>Default Group Name</returns>
    public ResponseMessage<string> GetDefaultGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority)
    {
      // No separate default name is read from the DDB file; the stored group text stands in as the
      // default.
      return GetGroupName(portNumber, fileNumber, groupNumber, priority);
    }

    /// <summary>
    /// Gets the Group Name associated with the specified File and Group number for the given language.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the group.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>International Default Group Name.</returns>
    public ResponseMessage<string> GetInternationalDefaultGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority)
    {
      // Default and international variants all collapse to the one stored group text.
      return GetGroupName(portNumber, fileNumber, groupNumber, priority);
    }

    /// <summary>
    /// <b>[NOT SUPPORTED]</b> Reads from the given file and group number asynchronously.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="userToken">User defined object to be returned in the Response callback.</param>
    /// <param name="callback">Callback method to be executed when the request completes.</param>
    public void ReadGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, object userToken, Response<string> callback)
    {
      // The DDB file is read synchronously, so the callback-based read is refused; callers should
      // use GetGroupName.
      throw new NotSupportedException();
    }

    /// <summary>
    /// <b>[NOT SUPPORTED]</b> Reads from the given file and group number for the given language asynchronously.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="userToken">User defined object to be returned in the Response callback.</param>
    /// <param name="callback">Callback method to be executed when the request completes.</param>
    public void ReadInternationalGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, object userToken, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// <b>[NOT SUPPORTED]</b> Reads the file and group's default name asynchronously.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="userToken">User defined object to be returned in the Response callback.</param>
    /// <param name="callback">Callback method to be executed when the request completes.</param>
    public void ReadDefaultGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, object userToken, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// <b>[NOT SUPPORTED]</b> Reads from the given file and group number for the given language asynchronously.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="userToken">User defined object to be returned in the Response callback.</param>
    /// <param name="callback">Callback method to be executed when the request completes.</param>
    public void ReadInternationalDefaultGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, object userToken, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// <b>[NOT SUPPORTED]</b> Writes to the given file and group number asynchronously.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="groupName">String to write the meter's Group Attribute; must be between 0 and 31 inclusive.</param>
    /// <param name="userToken">User defined object to be returned in the Response callback.</param>
    /// <param name="callback">Callback method to be executed when the request completes.</param>
    public void WriteGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, string groupName, object userToken, Response<string> callback)
    {
      // Writing is refused because this translator only reads from the saved DDB file.
      throw new NotSupportedException();
    }

    /// <summary>
    /// <b>[NOT SUPPORTED]</b> Writes a list of existing element numbers to the given file/group.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="elements">List containing the Elements to write, index to be written, and a value to write.</param>
    /// <param name="updateTaskText">Specifies if the message being sent will update the task text string</param>
    /// <param name="taskData">Data describing the long running task.</param>
    /// <returns>Index List of the Elements that were not written during the write operation.</returns>
    public ResponseMessage<IList<ushort>> WriteGroupElements(byte portNumber, ushort fileNumber, ushort groupNumber, IList<ushort> elements, bool updateTaskText, LongTaskData taskData)
    {
      // Refused like the other writes, so no list of unwritten element indices is ever produced.
      throw new NotSupportedException();
    }

    /// <summary>
    /// <b>[NOT SUPPORTED]</b> Writes to the given file and group number for the given language asynchronously.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="groupName">String to write the meter's Group Attribute; must be between 0 and 16 inclusive.</param>
    /// <param name="userToken">User defined object to be returned in the Response callback.</param>
    /// <param name="callback">Callback method to be executed when the request completes.</param>
    public void WriteInternationalGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, string groupName, object userToken, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Gets a Parameter Reference
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Number to identify the File.</param>
    /// <param name="groupNumber">Unique Group Number to identify the Group.</param>
    /// <param name="elementNumber">Unique Element Number to identify the Element.</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>Parameter reference</returns>
    public ResponseMessage<UInt16> GetParameterReference(byte portNumber, ushort fileNumber, ushort groupNumber, ushort elementNumber, MessagePriority priority)
    {
      var ddbPortInfo = DdbFileConnection.ParseDdbPort(portNumber);
      if (!ddbPortInfo.ResultInfo.IsSuccess)
        return new ResponseMessage<UInt16>(ddbPortInfo);

      // Element numbers are 1-based while nParameterList is 0-based, so element 1 reads index 0.
      // An element number of 0 gives index -1, and a number past the list length goes out of
      // range; neither is checked here.
      var parameterReference = (UInt16)ddbPortInfo.ResponseData.FileGroupElementData.FileData[fileNumber].GroupData[groupNumber].nParameterList[elementNumber - 1];

      return new ResponseMessage<UInt16>(parameterReference, DateTime.UtcNow);
    }

    /// <summary>
    /// Gets the Element(s) in the given file and group.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File Group number to identify the File Group.</param>
    /// <param name="groupNumber">Unique Group Number to identify a Group within the file.</param>
    /// <param name="groupName">Name of the group that the elements are being read from. </param>
    /// <param name="elementCount">Number of elements that will be read. </param>
    /// <param name="updateTaskText">Specifies if the message being sent will update the task text string</param>
    /// <param name="progressTask">Provides data needed for displaying progress dialog</param>
    /// <param name="priority">Priority of the command; ignored in this implementation.</param>
    /// <returns>Parameter List of the parameters contained in the given Group number.</returns>
    public ResponseMessage<List<ushort>> ReadGroupElements(byte portNumber, ushort fileNumber, ushort groupNumber, string groupName, ushort elementCount, bool updateTaskText, ProgressTask progressTask, MessagePriority priority)
    {
      // Get Port info
      var ddbPortInfo = DdbFileConnection.ParseDdbPort(portNumber);
      // Parsing the port comes first because every lookup below depends on the parsed file data; a
      // failed parse is passed back inside the response instead of being thrown.
      if (!ddbPortInfo.ResultInfo.IsSuccess)
        return new ResponseMessage<List<ushort>>(ddbPortInfo);

      // Linq to the element list
      var nList = ddbPortInfo.ResponseData.FileGroupElementData.FileData[fileNumber].GroupData[groupNumber].nParameterList
          .Cast<ushort>()
          .ToList<ushort>();

      // The list is built fresh on each call, so a caller changing it does not alter the parsed
      // DDB data.
      return new ResponseMessage<List<ushort>>(nList, DateTime.UtcNow);
    }

    /// <summary>
    /// Gets the File Access Descriptor Value.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File number to identify the file.</param>
    /// <returns>File Group Descriptor value.</returns>
    public ResponseMessage<DpiFileGroupDescriptor> ReadFileDescriptor(byte portNumber, ushort fileNumber)
    {
      var ddbPortInfo = DdbFileConnection.ParseDdbPort(portNumber);
      if (!ddbPortInfo.ResultInfo.IsSuccess)
        return new ResponseMessage<DpiFileGroupDescriptor>(ddbPortInfo);

      var descriptor = ddbPortInfo.ResponseData.FileGroupElementData.FileData[fileNumber].nFileDescriptor;
      // The stored descriptor is narrowed to a byte before the enum conversion, so only its low 8
      // bits reach DpiFileGroupDescriptor; a stored value of 0x1A5 becomes 0xA5.
      return new ResponseMessage<DpiFileGroupDescriptor>((DpiFileGroupDescriptor) (Byte) descriptor, DateTime.UtcNow);
    }

    /// <summary>
    /// Gets the Group Access Descriptor Value.
    /// </summary>
    /// <param name="portNumber">The port associated with the DDB file.</param>
    /// <param name="fileNumber">Unique File number to identify the file.</param>
    /// <param name="groupNumber">Unique Group number to identify the group withing the file</param>
    /// <returns>Group Descriptor value.</returns>
    public ResponseMessage<DpiFileGroupDescriptor> ReadGroupDescriptor(byte portNumber, ushort fileNumber, ushort groupNumber)
    {
      var ddbPortInfo = DdbFileConnection.ParseDdbPort(portNumber);
      if (!ddbPortInfo.ResultInfo.IsSuccess)
        return new ResponseMessage<DpiFileGroupDescriptor>(ddbPortInfo);

      var descriptor = ddbPortInfo.ResponseData.FileGroupElementData.FileData[fileNumber].GroupData[groupNumber].nGroupDescriptor;
      // Same low-byte narrowing as ReadFileDescriptor, applied to the group's descriptor.
      return new ResponseMessage<DpiFileGroupDescriptor>((DpiFileGroupDescriptor) (Byte) descriptor, DateTime.UtcNow);
    }

    #endregion
  }
}
