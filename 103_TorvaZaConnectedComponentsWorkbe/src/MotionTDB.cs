using System.Xml.Serialization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// One Motion element of the device database (SuperTDB): the controller it applies to, and the
    /// major revisions it does not apply to, as a comma list.
    /// </summary>
    public class MotionTDB
    {
        [XmlAttribute]
        public string Target { get; set; }

        [XmlAttribute]
        public string RevisionException { get; set; }
    }

    /// <summary>
    /// The Motion element of the device database whose Target is "FBMotion".
    /// </summary>
    public class FBMotionTDB
    {
        [XmlAttribute]
        public string Target { get; set; }
    }
}
