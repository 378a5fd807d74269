/*
 * Translates time-module requests into requests to one port, chosen by portNumber and virtualPort.
 * Module-wide items have a blocking form that returns ResponseMessage<T> and a callback form that
 * takes a userToken, a priority and a Response<T>. Per-timer calls add a UInt16 instance number.
 * The timer value, descriptor and clock-bit calls exist only in callback form. Time zones are read
 * one list entry at a time, by index.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiTimeTranslator
    {
        /// <summary>
        /// Count of timer instances, in the same UInt16 type used to address each timer.
        /// </summary>
        ResponseMessage<UInt16>             ReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority);
        void                                ReadNumberOfInstances(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<UInt16> clientCallback);

        /// <summary>
        /// Returns a UInt16, the same type as a timer instance number.
        /// </summary>
        ResponseMessage<UInt16>             ReadFirstDeviceSpecificTimer(byte portNumber, bool virtualPort, MessagePriority priority);
        void                                ReadFirstDeviceSpecificTimer(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, 
                                                                          Response<UInt16> clientCallback);
        
        /// <summary>
        /// Raw byte form of the command write; ExecuteTimeCommandWriteService below takes the enum
        /// instead.
        /// </summary>
        ResponseMessage<byte>               WriteTimeCommandWrite(byte portNumber, bool virtualPort, Byte data, MessagePriority priority);
        void                                WriteTimeCommandWrite(byte portNumber, bool virtualPort, Byte data, Object userToken,
                                                                  MessagePriority priority, Response<byte> clientCallback);

        /// <summary>
        /// Typed service request, with the reply also typed as DpiTimeService.
        /// </summary>
        ResponseMessage<DpiTimeService>     ExecuteTimeCommandWriteService(byte portNumber, bool virtualPort, DpiTimeService service, MessagePriority priority);
        void                                ExecuteTimeCommandWriteService(byte portNumber, bool virtualPort, DpiTimeService service, Object userToken, 
                                                                           MessagePriority priority, Response<DpiTimeService> callback);

        /// <summary>
        /// Number of supported zones, a UInt16 like the index that ReadTimeZoneListIndex takes.
        /// </summary>
        ResponseMessage<UInt16>             ReadNumberOfSupportedTimeZones(byte portNumber, bool virtualPort, MessagePriority priority);
        void                                ReadNumberOfSupportedTimeZones(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority,
                                                                           Response<UInt16> clientCallback);

        /// <summary>
        /// Reads one zone entry by index; it is blocking only and, unlike the other reads, takes no
        /// priority.
        /// </summary>
        ResponseMessage<DpiTimeZone>        ReadTimeZoneListIndex(byte portNumber, bool virtualPort, UInt16 indexNumber);

        /// <summary>
        /// Reads and writes of the active zone ID both carry a bare UInt16.
        /// </summary>
        ResponseMessage<UInt16>             ReadActiveTimeZoneID(byte portNumber, bool virtualPort, MessagePriority priority);
        void                                ReadActiveTimeZoneID(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority,
                                                                Response<UInt16> clientCallback);

        ResponseMessage<UInt16>             WriteActiveTimeZoneID(byte portNumber, bool virtualPort, UInt16 data, MessagePriority priority);
        void                                WriteActiveTimeZoneID(byte portNumber, bool virtualPort, UInt16 data, Object userToken, MessagePriority priority,
                                                                Response<UInt16> clientCallback);
        
        /// <summary>
        /// Active zone data can only be read; the custom zone data below can also be written.
        /// </summary>
        ResponseMessage<DpiTimeZoneData>    ReadActiveTimeZoneData(byte portNumber, bool virtualPort, MessagePriority priority);
        void                                ReadActiveTimeZoneData(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority,
                                                                   Response<DpiTimeZoneData> clientCallback);

        ResponseMessage<DpiTimeZoneData>    ReadCustomTimeZoneData(byte portNumber, bool virtualPort, MessagePriority priority);
        void                                ReadCustomTimeZoneData(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority,
                                                                   Response<DpiTimeZoneData> clientCallback);

        ResponseMessage<DpiTimeZoneData>    WriteCustomTimeZoneData(byte portNumber, bool virtualPort, DpiTimeZoneData data, MessagePriority priority);
        void                                WriteCustomTimeZoneData(byte portNumber, bool virtualPort, DpiTimeZoneData data, Object userToken, MessagePriority priority,
                                                                    Response<DpiTimeZoneData> clientCallback);

        /// <summary>
        /// Position of the active zone in the list, read-only, as a UInt16.
        /// </summary>
        ResponseMessage<UInt16>             ReadActiveTimeZoneListIndex(byte portNumber, bool virtualPort, MessagePriority priority);
        void                                ReadActiveTimeZoneListIndex(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority,
                                                                        Response<UInt16> clientCallback);

        /// <summary>
        /// Reads a timer's name by instance; ReadInternationalTimerText below is the parallel call.
        /// </summary>
        ResponseMessage<String>             ReadTimerText(byte portNumber, bool virtualPort, UInt16 instance, MessagePriority priority);
        void                                ReadTimerText(byte portNumber, bool virtualPort, UInt16 instance, Object userToken, MessagePriority priority,
                                                                 Response<String> clientCallback);

        /// <summary>
        /// The timer value comes only through a callback, as DpiTimerValueData.
        /// </summary>
        void                                ReadTimerValue(byte portNumber, bool virtualPort, UInt16 timerInstance, Object userToken, MessagePriority priority, Response<DpiTimerValueData> callback);

        /// <summary>
        /// Writing a value also needs the timer's DpiTimerType, passed alongside the data.
        /// </summary>
        void                                WriteTimerValue(byte portNumber, bool virtualPort, UInt16 timerInstance, DpiTimerValueData valueData, DpiTimerType type, 
                                                            Object userToken, MessagePriority priority, Response<DpiTimerValueData> callback);

        /// <summary>
        /// Reads the descriptor bits for one timer, callback only.
        /// </summary>
        void                                ReadTimerDescriptorBits(byte portNumber, bool virtualPort, UInt16 timerInstance, Object userToken, MessagePriority priority, 
                                                                    Response<DpiTimerDescriptorOptions> callback);

        ResponseMessage<String>             ReadInternationalTimerText(byte portNumber, bool virtualPort, UInt16 instance, MessagePriority priority);
        void                                ReadInternationalTimerText(byte portNumber, bool virtualPort, UInt16 instance, Object userToken, MessagePriority priority,
                                                                       Response<String> clientCallback);


        /// <summary>
        /// Clock status, capability and enable bits are read per timer through callbacks, and only
        /// the enable bits have a write.
        /// </summary>
        void ReadClockStatusBits(byte portNumber, bool virtualPort, UInt16 timerInstance, Object userToken, MessagePriority priority, Response<DpiClockStatusOptions> callback);

        void ReadClockOptionsBits(byte portNumber, bool virtualPort, UInt16 timerInstance, Object userToken, MessagePriority priority, Response<DpiClockOptions> callback);

        void ReadClockOptionsEnableBits(byte portNumber, bool virtualPort, UInt16 timerInstance, Object userToken, MessagePriority priority, Response<DpiClockOptionsEnableOptions> callback);

        /// <summary>
        /// Sends a new set of enable flags for one timer and reports the result with the same type.
        /// </summary>
        void WriteClockOptionsEnableBits(byte portNumber, bool virtualPort, UInt16 timerInstance, DpiClockOptionsEnableOptions enableOptions, Object userToken, 
                                            MessagePriority priority, Response<DpiClockOptionsEnableOptions> callback);        
    }
}
