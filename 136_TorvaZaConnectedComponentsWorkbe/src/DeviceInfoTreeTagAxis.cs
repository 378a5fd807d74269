/*
 * Tags for motion-axis tree nodes and for configuration nodes beneath an axis. An axis tag adds an
 * instance, two names, a logical ID and a configured flag to the base category and help topic. A
 * config tag holds a reference to its parent axis tag plus a name and description. Equality on a
 * config tag calls Parent.Equals, so it depends on every compared field of the parent axis, while
 * both hashes come from the base fields only.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class DeviceInfoTreeTagAxis : DeviceInfoTreeTag
    {
        public DeviceInfoTreeTagAxis(int instance, string helpTopic, Guid categoryID) : base(helpTopic, categoryID)
        {
            // Instance narrows the int to ushort; AxisNodeConfigured starts false until a caller
            // sets it.
            Instance = (ushort)instance;
            AxisNodeConfigured = false;
        }

        public ushort Instance { get; private set; }

        public string Name { get; set; }

        public string AxisName { get; set; }

        public ushort AxisLogicalId { get; set; }

        public bool AxisNodeConfigured { get; set; }

        /// <summary>
        /// Beyond the base fields, all five axis fields must match, with names compared by ordinal
        /// string ==. Setting AxisNodeConfigured therefore changes equality but not the hash.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (!base.Equals(obj))
                return false;

            // check derived types
            var tag = obj as DeviceInfoTreeTagAxis;
            if (tag == null)
                return false;

            if (Instance != tag.Instance)
                return false;

            if (Name != tag.Name)
                return false;

            if (AxisName != tag.AxisName)
                return false;

            if(AxisLogicalId != tag.AxisLogicalId)
                return false;

            if(AxisNodeConfigured != tag.AxisNodeConfigured)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class DeviceInfoTreeTagAxisConfig : DeviceInfoTreeTag
    {
        public DeviceInfoTreeTagAxis Parent { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DeviceInfoTreeTagAxisConfig(DeviceInfoTreeTagAxis parent, string helpTopic, Guid categoryID, string name, string description) :  base(helpTopic, categoryID) 
        {
            Parent = parent;
            Name = name;
            Description = description;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (!base.Equals(obj))
                return false;

            // check derived types
            var tag = obj as DeviceInfoTreeTagAxisConfig;
            if (tag == null)
                return false;

            // This recurses into the axis tag's Equals, so config tags with the same name and
            // description under axes that differ in any compared field are unequal.
            if (Parent.Equals(tag.Parent) == false)
                return false;

            if (Name != tag.Name)
                return false;

            if (Description != tag.Description)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
