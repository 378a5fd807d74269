using System.Collections.Generic;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Alarms
{
    /// <summary>
    /// Raw protocol access to a device's alarm class. Each operation has a blocking form returning
    /// a ResponseMessage and a callback form that hands userToken back through clientCallback.
    /// portNumber together with virtualPort picks the target. ReadFullAllInfo takes isInternational
    /// to choose the international text form. ReadIntnlAlarmText fetches only that text for one
    /// instance. The alarm data list comes back as a dictionary of ushort pairs. WriteAlarmCommand
    /// takes a DpiAlarmService and returns one in its response, so the caller can check what the
    /// device reports after the write. The number of recorded alarms and the number of instances
    /// are separate reads and can differ.
    /// </summary>
    public interface IDpiAlarmsTranslator
    {
        /// <summary>
        /// Read the number of alarm instances (max number supported = 10)
        /// </summary>
        ResponseMessage<ushort> ReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority);

        /// <summary>
        /// Read the number of alarm instances (max number supported = 10)
        /// </summary>
        void ReadNumberOfInstances(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        /// <summary>
        /// Write an Alarm Command to a DPI
        /// </summary>
        ResponseMessage<DpiAlarmService> WriteAlarmCommand(byte portNumber, bool virtualPort, DpiAlarmService data, MessagePriority priority);

        /// <summary>
        /// Write an Alarm Command to a DPI
        /// </summary>
        void WriteAlarmCommand(byte portNumber, bool virtualPort, DpiAlarmService data, object userToken, MessagePriority priority, Response<DpiAlarmService> clientCallback);
        
        /// <summary>
        /// Read a data value list from a DPI
        /// </summary>
        ResponseMessage<Dictionary<ushort, ushort>> ReadAlarmDataList(byte portNumber, bool virtualPort, MessagePriority priority);

        /// <summary>
        /// Read a data value list from a DPI
        /// </summary>
        void ReadAlarmDataList(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<Dictionary<ushort, ushort>> clientCallback);

        /// <summary>
        /// Read a Number of Recorded Alarms from a DPI
        /// </summary>
        ResponseMessage<ushort> ReadNumberOfRecordedAlarms(byte portNumber, bool virtualPort, MessagePriority priority);

        /// <summary>
        /// Read a Number of Recorded Alarms from a DPI
        /// </summary>
        void ReadNumberOfRecordedAlarms(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        /// <summary>
        /// Read all of the diagnostic information from an alarm instance
        /// </summary>
        ResponseMessage<DpiAlarmReadFullAllInfo> ReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, bool isInternational, MessagePriority priority);

        /// <summary>
        /// Read all of the diagnostic information from an alarm instance
        /// </summary>
        void ReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, bool isInternational, object userToken, MessagePriority priority, Response<DpiAlarmReadFullAllInfo> clientCallback);
        
        /// <summary>
        /// Read an International alarm text from a DPI
        /// </summary>
        ResponseMessage<string> ReadIntnlAlarmText(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority);

        /// <summary>
        /// Read an International alarm text from a DPI
        /// </summary>
        void ReadIntnlAlarmText(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<string> clientCallback);
    }
}
