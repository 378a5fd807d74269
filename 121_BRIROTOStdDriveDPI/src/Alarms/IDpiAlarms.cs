using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using System;
using ElnoVan;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace BRIROTO.StdDrive.DPI.Alarms
{
    /// <summary>
    /// The fixed Guid gives this interface a stable COM identity. Changing it breaks callers bound
    /// to it.
    /// </summary>
    [Guid("F613A62F-FFB9-4c45-9539-399A23B1224C")]
    public interface IDpiAlarms : IDpiModuleData 
    {
        /// <summary>
        /// Keyed by alarm instance number. When SupportsOnlyFirstInstance is true, only instance
        /// one can be reached on the device.
        /// </summary>
        ReadOnlyDictionary<ushort, IDpiAlarm> Alarms { get; }                            //Instance, DpiAlarm

        /// <summary>
        /// While this command holds the queue reset, reads of NumberOfRecordedAlarms return an
        /// error. Read the count only after the command has completed.
        /// </summary>
        IDpiAlarmCommand AlarmCommand { get; }

        /// <summary>
        /// This Read-only Dictionary contains the additional diagnostic Data that is associated
        /// with a alarm instance. Normally we will have one parameter for each alarm instance.
        /// </summary>
        ReadOnlyDictionary<ushort, DpiParameterType> AlarmDataList { get; }              //ParameterNumber, ParameterType
        IDpiNumberOfRecordedAlarms NumberOfRecordedAlarms { get; }                       //Errors if read when AlarmCommand is "reset alarm queue"

        /// <summary>
        /// NO_parameters: Returns a "supported" if the DPI class supports Alarms, false otherwise.
        /// DPI_2x/3x/4x: Returns true if Alarm Class Instance 1, Attribute 1 exists. 
        ///  Verify/Alarms: Returns true
        /// </summary>
        bool IsSupported { get; }   

        /// <summary>
        /// DPI_2x/3x/4x: True if Attribute 6, 7, 8 supported
        /// NO_PARAMETERS: False
        /// Verify/Alarms: True
        /// </summary>
        /// True if Get_Attribute_List returned with a normal DF163 (00) error code.
        bool SupportsAlarmDataList { get; }

        /// <summary>
        /// DPI_2X/3/4x: Supported if we get a connection failure when trying to access any instance other than one.
        /// NO_PARAMETERS: False
        /// Verify/Alarms: False
        /// </summary>
        bool SupportsOnlyFirstInstance{ get; }
    }
}
