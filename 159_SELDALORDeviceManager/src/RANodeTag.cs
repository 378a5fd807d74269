using System;

namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// The tag that device files of the first version keep on their root node: the device's name.
    /// </summary>
    [Serializable]
    public class RANodeTag
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The tag that device files of the second version keep as the last element of the root
    /// node's custom XML: the device's name and unique id.
    /// </summary>
    [Serializable]
    public class RANodeTag2
    {
        public string Name { get; set; }

        public string UniqueId { get; set; }
    }
}
