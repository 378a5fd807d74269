using System;
using System.Xml.Serialization;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// Describes a controller that is stored in an <see cref="IObjectStore"/>.
    /// </summary>
    public class ControllerManifestEntry : IControllerManifestEntry
    {
        /// <summary>
        /// Used by <see cref="XmlSerializer"/> because it cannot serialize the <see cref="Version"/> type.
        /// </summary>
        public string FWVersion;
        
        public ControllerManifestEntry()
        {
            // Required by XmlSerializer for deserialization.
        }

        /// <summary>
        /// Major and minor form a two-part Version, so FWVersion is stored as text such as "2.1".
        /// </summary>
        internal ControllerManifestEntry(string controllerID, string catalogNumber, int firmwareMajorRevision, int firmwareMinorRevision)
        {
            ControllerID = controllerID;
            CatalogNumber = catalogNumber;
            FirmwareRevision= new Version(firmwareMajorRevision, firmwareMinorRevision);
        }

        public string ControllerID { get; set; }
        public string CatalogNumber { get; set; }
        [XmlIgnore] 
        public Version FirmwareRevision
        {
            // FWVersion is parsed into a new Version on every read. A null or malformed FWVersion
            // makes this throw.
            get { return new Version(FWVersion); }
            private set { FWVersion = value.ToString(); }
        }
    }
}
