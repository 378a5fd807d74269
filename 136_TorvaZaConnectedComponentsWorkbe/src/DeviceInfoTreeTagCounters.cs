/*
 * Tag for counter tree nodes, adding a private instance number, a node name, a counter name and a
 * slot ID to the base category and help topic, and defining equality over all of them.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class DeviceInfoTreeTagCounters : DeviceInfoTreeTag
    {
        public DeviceInfoTreeTagCounters(int instance, string helpTopic, Guid categoryID) : base(helpTopic, categoryID)
        {
            Instance = (ushort)instance;
        }

        /// <summary>
        /// Private, so within this class only the constructor writes it and Equals reads it.
        /// </summary>
        ushort Instance { get; set; }
        public string Name { get; set; }
        public string CounterName { get; set; }
        public int SlotId { get; set; }

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (!base.Equals(obj))
                return false;

            // check derived types
            var tag = obj as DeviceInfoTreeTagCounters;
            if (tag == null)
                return false;

            if (Instance != tag.Instance)
                return false;

            // Name and CounterName match case-insensitively under ordinal rules, so "Ctr" equals
            // "CTR". The hash stays consistent because it uses only base fields.
            if (!string.Equals(Name, tag.Name, StringComparison.OrdinalIgnoreCase))
                return false;

            if (!string.Equals(CounterName, tag.CounterName, StringComparison.OrdinalIgnoreCase))
                return false;

            if (SlotId != tag.SlotId)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
