namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    using System;
    using System.Linq;

    /// <summary>
    /// How often an expansion module is scanned: Priority1 every cycle, Priority2 every second cycle, ...
    /// Priority6 every sixth; None (PriorityMin) is the module that is not scanned on an interval of its own.
    /// </summary>
    public enum ScanPriority
    {
        None = 0,
        PriorityMin = None,
        Priority1,
        Priority2,
        Priority3,
        Priority4,
        Priority5,
        Priority6,
    }

    /// <summary>
    /// Converts a scan priority to the skip counts that the expansion configuration element holds
    /// (<see cref="ExpansionIOConfigElement.ScanInterval"/>, <see cref="ExpansionIOConfigElement.ScanInit"/>) and back.
    /// </summary>
    public class ScanPriorityParser
    {
        /// <summary>Cycles skipped between two scans: 0 for Priority1 and None, 5 for Priority6.</summary>
        public ushort ParseScanInterval(ScanPriority priority)
        {
            return priority == ScanPriority.None ? (ushort)0 : (ushort)(priority - ScanPriority.Priority1);
        }

        /// <summary>The priority of a skip count; a count beyond Priority6 has none.</summary>
        public ScanPriority UnParse(ushort scanInterval)
        {
            return scanInterval > ScanPriority.Priority6 - ScanPriority.Priority1 ? ScanPriority.None : (ScanPriority)(scanInterval + (int)ScanPriority.Priority1);
        }

        /// <summary>
        /// First cycle of the module in slot <paramref name="slotNumber"/> (one-based): with a synchronous start all
        /// modules start on cycle 0; else the modules that skip cycles are spread over the cycles of one interval in
        /// slot order, so that they are not all scanned on the same cycle.
        /// </summary>
        public ushort ParseScanInit(ExpansionIOConfig config, int slotNumber, ScanPriority priority, bool isSyncInitial)
        {
            int interval = ParseScanInterval(priority);
            if (isSyncInitial || interval == 0 || config == null)
            {
                return 0;
            }

            int before = config.ExpansionIOConfigs.Count(o => o.GetSlotID() < slotNumber && o.GetConfigElement() is ExpansionIOConfigElement e && e.ScanInterval != 0);
            return (ushort)(before % (interval + 1));
        }
    }
}
