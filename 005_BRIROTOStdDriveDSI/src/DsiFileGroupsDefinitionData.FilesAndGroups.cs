using System;
using System.Collections.Generic;
using BRIROTO.StdDrive.DPI.FileGroups;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Holds everything about a group, including parameter reference fields.
    /// </summary>
    [Serializable]
    internal class DsiGroupDefinitionData
    {
        /// <summary>
        /// Group number inside its file.
        /// </summary>
        public ushort Number;
        public Dictionary<ushort, DsiParameterRefDefinitionData> Elements;
    }

    /// <summary>
    /// Holds everything about a group, including parameter reference fields.
    /// </summary>
    internal class DsiGroupDefinitionDataV2
    {
        public ushort Number;
        public DpiFileGroupDescriptor Descriptor;
        public List<DsiParameterRefDefinitionDataV2> Elements;
    }

    /// <summary>
    /// Holds everything about a single file, including its groups.
    /// </summary>
    [Serializable]
    internal class DsiFileDefinitionData
    {
        public ushort Number;
        public Dictionary<ushort, DsiGroupDefinitionData> Groups;
    }
    
    /// <summary>
    /// Holds everything about a single file, including its groups.
    /// </summary>
    internal class DsiFileDefinitionDataV2
    {
        /// <summary>
        /// File number used to key this file.
        /// </summary>
        public ushort Number;
        public DpiFileGroupDescriptor Descriptor;
        public List<DsiGroupDefinitionDataV2> Groups;
    }
    
    /// <summary>
    /// Holds everything about a parameter reference field, not including whether a field is present on the device.
    /// </summary>
    [Serializable]
    internal class DsiParameterRefDefinitionData
    {
        public ushort Number;
    }

    /// <summary>
    /// Holds everything about a parameter reference field, not including whether a field is present on the device.
    /// </summary>
    internal class DsiParameterRefDefinitionDataV2
    {
        public ushort Number;
    }
}
