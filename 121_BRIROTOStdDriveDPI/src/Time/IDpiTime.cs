/*
 * Typed view of a device's time module. The command write, the active zone, the zone data and the
 * timers come as value objects, most of which refer back here through Owner. The three Is flags
 * report which features the module supports.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Time
{
    [GuidAttribute("0A050C6E-412B-4850-AB04-C6DF7713C40A")]
    public interface IDpiTime : IDpiModuleData, IModuleData, IEventSource
    {
        IDpiTimeCommandWrite      TimeCommandWrite { get; }

        ReadOnlyCollection<IDpiTimeZone> TimeZones { get; }

        IDpiActiveTimeZoneID        ActiveTimeZoneID             { get; }

        IDpiTimeZoneData            ActiveTimeZoneData           { get; }

        IDpiCustomTimeZoneData      CustomTimeZoneData           { get; }

        IDpiActiveTimeZoneListIndex ActiveTimeZoneListIndex { get; }

        bool IsSupported { get; }
        
        bool IsSystemTimeSupported { get; }

        bool IsRTCSupported { get; }

        /// <summary>
        /// A single timer held apart from the Timers list, with the same type as the list's items.
        /// </summary>
        IDpiTimer PredefinedTimer { get; }

        /// <summary>
        /// this list represents all the Timers defined device 
        /// </summary>
        ReadOnlyCollection<IDpiTimer>     Timers                       { get; }
    }
}
