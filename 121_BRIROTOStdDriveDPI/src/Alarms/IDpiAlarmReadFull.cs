using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using System.Collections.Generic;
using ElnoVan;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.Alarms
{
    /// <summary>
    /// Names where an alarm came from: a port and a device object instance on it, each one byte.
    /// </summary>
    public interface IDpiAlarmSource
    {
        byte PortNumber { get; }
        byte DeviceObjectInstance { get; }
    }

    /// <summary>
    /// Decoded content of one alarm instance as a full read returns it.
    /// </summary>
    public interface IDpiAlarmReadFullAllInfo
    {
        ushort AlarmInstance { get; }
        ushort AlarmCode { get; }
        IDpiAlarmSource AlarmSource { get; }  // PortNumber(byte), DeviceObjectInstance(byte)
        string AlarmText { get; }             // AlarmTextString(string), Empty(List<KeyValuePair<string, string>>)
        DpiTimerData AlarmTimeStamp { get; }  // [hh:mm:ss]
        /// <summary>
        /// Keyed by parameter number. Each value keeps that parameter's own data type.
        /// </summary>
        ReadOnlyDictionary<ushort, DpiParameterData> AlarmData { get; }     // Internal Data, Proper Data Type,   Key is Parameter Number
       
    }

    /// <summary>
    /// Its value type is DpiAlarmReadFullAllInfo, the same type the translator's ReadFullAllInfo
    /// returns.
    /// </summary>
    public interface IDpiAlarmReadFull : IReadableValue<DpiAlarmReadFullAllInfo>
    {
        /// <summary>
        /// This object owns this object.
        /// </summary>
        IDpiAlarm Owner { get; }
    }
}
