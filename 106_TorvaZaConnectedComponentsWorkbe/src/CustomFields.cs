/*
 * Holds a controller's catalogue attributes that are read from one XML element. Each attribute is
 * kept as a raw string. An attribute missing from the element becomes String.Empty, and a null
 * element leaves every property at null. Nothing is parsed here, so callers must convert values
 * such as the memory sizes themselves and must expect both the empty and the null case.
 */
using System;
using System.Linq;
using System.Xml.Linq;


namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
     /// <summary>
     /// This new class needed for storing custom feature info from supertdb
     /// </summary>

    public class CustomFields
    {
        /// <summary>
        /// All properties are filled once, in the constructor; the private setters keep them
        /// read-only afterwards.
        /// </summary>
        public CustomFields(XElement fields)
        {
            Initialize(fields);
        }

        private void Initialize(XElement fields)
        {
            // A null element skips the whole block, so the properties stay null instead of empty;
            // a caller that tests only for String.Empty will miss this case.
            if (fields != null)
            {
                // Every line has the same form: if the attribute exists its text is taken,
                // otherwise an empty string. For example, an element with only VendorID="1" gives
                // VendorID "1" and every other property "".
                VendorID = fields.Attribute("VendorID") != null ? fields.Attribute("VendorID").Value : String.Empty;
                DeviceType = fields.Attribute("DeviceType") != null ? fields.Attribute("DeviceType").Value : String.Empty;
                ProductCode = fields.Attribute("ProductCode") != null ? fields.Attribute("ProductCode").Value : String.Empty;
                CatalogID = fields.Attribute("CatalogID") != null ? fields.Attribute("CatalogID").Value : String.Empty;
                Series = fields.Attribute("Series") != null ? fields.Attribute("Series").Value : String.Empty;
                FWOSVersion = fields.Attribute("FWOSVersion") != null ? fields.Attribute("FWOSVersion").Value : String.Empty;   
                // The memory and limit attributes are stored as the literal attribute text, with
                // no numeric check, so a non-numeric value is kept as it is.
                MaxUsrMem = fields.Attribute("MaxUsrMem") != null ? fields.Attribute("MaxUsrMem").Value : String.Empty;
                MaxUserDataMem = fields.Attribute("MaxUserDataMem") != null ? fields.Attribute("MaxUserDataMem").Value : String.Empty;
                MaxFFMem = fields.Attribute("MaxFFMem") != null ? fields.Attribute("MaxFFMem").Value : String.Empty;
                MaxRtMem = fields.Attribute("MaxRtMem") != null ? fields.Attribute("MaxRtMem").Value : String.Empty;
                MaxVariableNameLength = fields.Attribute("MaxVariableNameLength") != null ? fields.Attribute("MaxVariableNameLength").Value : String.Empty;
                MaxEmbeddedFileSize = fields.Attribute("MaxEmbeddedFileSize") != null ? fields.Attribute("MaxEmbeddedFileSize").Value : String.Empty;
                MaxDigitalIOConfigurable = fields.Attribute("MaxDigitalIOConfigurable") != null ? fields.Attribute("MaxDigitalIOConfigurable").Value : String.Empty;
            }
        }

        public String VendorID { get; private set; }
        public String DeviceType { get; private set; }
        public String ProductCode { get; private set; }
        public String CatalogID { get; private set; }
        public String Series { get; private set; }
        public String FWOSVersion { get; private set; }
        public String MaxUsrMem { get; private set; }
        public String MaxUserDataMem { get; private set; }
        public String MaxFFMem { get; private set; }
        public String MaxRtMem { get; private set; }
        public String MaxVariableNameLength { get; private set; }
        public String MaxEmbeddedFileSize { get; private set; }
        public String MaxDigitalIOConfigurable { get; private set; }
    }
}
