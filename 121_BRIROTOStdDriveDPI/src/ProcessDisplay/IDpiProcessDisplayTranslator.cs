using System;
using System.Collections.Generic;
using BRIROTO.Comm;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
  /// <summary>
  /// The Process Display Translator object containg the methods to access the object services of the
  /// Process Display class of the DPI module.
  /// </summary>
  public interface IDpiProcessDisplayTranslator
  {
    /// <summary>
    /// The synchronous overload returns the response directly. The queued overload hands it to
    /// clientCallback with userToken and never returns it.
    /// </summary>
    ResponseMessage<byte> WriteProcessCommand(Byte portNumber, bool virtualPort, byte data, MessagePriority priority);
    /// <summary>
    /// Queued form of the write above; the priority sets its place in the event queue.
    /// </summary>
    void WriteProcessCommand(Byte portNumber, bool virtualPort, byte data,
      object userToken, MessagePriority priority, Response<byte> clientCallback);
    /// <summary>
    /// The count comes back as a byte, so at most 255 displays. That matches the Byte
    /// numberOfProcessDisplays taken by ReadAllFullInfo.
    /// </summary>
    ResponseMessage<byte> ReadProcessDisplayCount(Byte portNumber, Boolean virtualPort, MessagePriority priority);
    /// <summary>
    /// Queued form of the count read; the result arrives through clientCallback.
    /// </summary>
    void ReadProcessDisplayCount(Byte portNumber, bool virtualPort,
      object userToken, MessagePriority priority, Response<byte> clientCallback);

    /// <summary>
    /// The limits come back as one short, the same width as ScaleFactorMax and ScaleFactorMin on
    /// IDpiProcessDisplay.
    /// </summary>
    ResponseMessage<short> ReadScaleFactorLimits(Byte portNumber, bool virtualPort, MessagePriority priority);
    /// <summary>
    /// Queued form of the limits read; the short reaches the caller through clientCallback.
    /// </summary>
    void ReadScaleFactorLimits(Byte portNumber, bool virtualPort,
      object userToken, MessagePriority priority, Response<short> clientCallback);

    /// <summary>
    /// Bulk read for numberOfProcessDisplays instances. It reports through progressTask and takes
    /// no priority argument. Pass the count read from ReadProcessDisplayCount, so a count of 0 asks
    /// for no instances.
    /// </summary>
    ResponseMessage<List<DpiProcessDisplayFullAllInfo>> ReadAllFullInfo(Byte portNumber,
      Boolean virtualPort, Byte numberOfProcessDisplays, ProgressTask progressTask);
    /// <summary>
    /// Instance is UInt16 here, but the count read above is a byte, so valid instances fit in a
    /// byte. IDpiProcessDisplay also keys its displays by byte.
    /// </summary>
    ResponseMessage<DpiProcessDisplayFullAllInfo> ReadFullAllInfo(Byte portNumber,
      Boolean virtualPort, UInt16 instance, MessagePriority priority);
    /// <summary>
    /// Queued form of the single-instance read; the data arrives through clientCallback together
    /// with userToken.
    /// </summary>
    void ReadFullAllInfo(Byte portNumber,
      Boolean virtualPort, UInt16 instance, object userToken, MessagePriority priority,
      Response<DpiProcessDisplayFullAllInfo> clientCallback);

    /// <summary>
    /// Writes the read-full all data.  (synchronous version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The process display instance</param>
    /// <param name="data">The package to write</param>
    /// <returns></returns>
    ResponseMessage<DpiProcessDisplayFullAllInfo> WriteFullAllInfo(Byte portNumber, Boolean virtualPort,
      UInt16 instance, DpiProcessDisplayFullAllInfo data, MessagePriority priority);

    /// <summary>
    /// Writes the read-full all data. (asynchronous version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The process display instance</param>
    /// <param name="data">The package to write</param>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void WriteFullAllInfo(Byte portNumber, Boolean virtualPort, UInt16 instance,
      DpiProcessDisplayFullAllInfo data,
      object userToken, MessagePriority priority,
      Response<DpiProcessDisplayFullAllInfo> clientCallback);

    /// <summary>
    /// Reads the Process Display bar graph position which corresponds a linear height of a process variable.
    /// (synchronous version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The process display instance</param>
    /// <returns>The synchronous response of process display bar graph position</returns>
    ResponseMessage<byte> ReadBarGraphPosition(Byte portNumber, Boolean virtualPort, UInt16 instance, MessagePriority priority);

    /// <summary>
    /// Reads the Process Display bar graph position which corresponds a linear height of a process variable.
    /// (asynchronous event queue version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The process display instance</param>
    /// <param name="userToken"></param>
    /// <param name="priority"></param>
    /// <param name="clientCallback"></param>
    void ReadBarGraphPosition(Byte portNumber, Boolean virtualPort, UInt16 instance,
      object userToken, MessagePriority priority, Response<Byte> clientCallback);

    /// <summary>
    /// Reads the Process Display variable percentage which represents the percentage of a process variable.
    /// (synchronous version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The process display instance</param>
    /// <returns>The synchronous response of process display bar graph position</returns>
    ResponseMessage<UInt16> ReadProcessVariablePercentage(Byte portNumber, Boolean virtualPort, UInt16 instance, MessagePriority priority);

    /// <summary>
    /// Reads the Process Display variable percentage which represents the percentage of a process variable.
    /// (asynchronous event version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The process display instance</param>
    /// <param name="userToken"></param>
    /// <param name="priority"></param>
    /// <param name="clientCallback"></param>
    void ReadProcessVariablePercentage(Byte portNumber, Boolean virtualPort, UInt16 instance,
      object userToken, MessagePriority priority, Response<UInt16> clientCallback);

    /// <summary>
    /// Reads the user strings used by PV1_read and PV2_read parameters
    /// with the data being specified in the current international language setting
    /// instead of the English data.
    /// </summary>
    /// <param name="portNumber"></param>
    /// <param name="virtualPort"></param>
    /// <param name="numberOfProcessDisplays"></param>
    /// <param name="progressTask"></param>
    /// <returns></returns>
    ResponseMessage<List<DpiProcessDisplayFullAllInfo>> ReadAllIntnlFullInfo(Byte portNumber,
      Boolean virtualPort, Byte numberOfProcessDisplays, ProgressTask progressTask);

    /// <summary>
    /// Same shape as ReadFullAllInfo, but returns the strings in the current language setting, as
    /// ReadAllIntnlFullInfo does in bulk.
    /// </summary>
    ResponseMessage<DpiProcessDisplayFullAllInfo> ReadInternationalReadFull(Byte portNumber,
      Boolean virtualPort, UInt16 instance, MessagePriority priority);
    /// <summary>
    /// Queued form of the language read above; the result reaches the caller through
    /// clientCallback.
    /// </summary>
    void ReadInternationalReadFull(Byte portNumber, Boolean virtualPort, UInt16 instance,
      object userToken, MessagePriority priority, Response<DpiProcessDisplayFullAllInfo> clientCallback);

    /// <summary>
    /// Writes the read-full all data. (synchronous version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The process display instance</param>
    /// <param name="data">The package to write</param>
    /// <returns></returns>
    ResponseMessage<DpiProcessDisplayFullAllInfo> WriteInternationalReadFull(Byte portNumber, Boolean virtualPort,
      UInt16 instance, DpiProcessDisplayFullAllInfo data, MessagePriority priority);
    
    /// <summary>
    /// Writes the read-full all data. (asynchronous version)
    /// </summary>
    /// <param name="portNumber"></param>
    /// <param name="virtualPort"></param>
    /// <param name="instance"></param>
    /// <param name="data"></param>
    /// <param name="userToken"></param>
    /// <param name="priority"></param>
    /// <param name="clientCallback"></param>
    void WriteInternationalReadFull(Byte portNumber, Boolean virtualPort, UInt16 instance, DpiProcessDisplayFullAllInfo data,
      object userToken, MessagePriority priority, Response<DpiProcessDisplayFullAllInfo> clientCallback);
  }
}
