using System;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.CommIo
{
    ///--------------------------------------------------------------------------------
    /// <summary>
    /// Store for the datalink params configuration
    /// </summary>
    ///--------------------------------------------------------------------------------
    class HsDsiCommIoConfigData : MelvizaModuleDataStore
    {
        #region XML Tags

        const string XmlCustomXmlTag = "CustomXmlTag";
        const string XmlToDriveDL = "ToDriveDL";
        const string XmlToNetworkDL = "ToNetworkDL";

        #endregion

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the additional XML from the xml for this InfoNode
        /// </summary>
        ///--------------------------------------------------------------------------------
        public XmlNode CustomXmlTag { get; set; }
       
        /// <summary>
        /// List of datalink parameters
        /// </summary>
        public UInt16[] ToDriveDatalinks { get; private set; }

        /// <summary>
        /// List of datalink parameters
        /// </summary>
        public UInt16[] ToNetworkDatalinks { get; private set; }

        public HsDsiCommIoConfigData()
            : base()
        {
            // Fixed at four entries, matching the four datalinks per direction built from the
            // device description.
            ToDriveDatalinks = new UInt16[4];
            ToNetworkDatalinks = new UInt16[4];
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Saves the object in an XML format
        /// </summary>
        /// <param name="writer">The XmlWriter to be used.</param>
        ///--------------------------------------------------------------------------------
        public override void SaveData(XmlWriter writer)
        {
            // Written only when set, so a store without custom XML saves just the two datalink
            // lists.
            if (CustomXmlTag.IsNotNull())
            {
                writer.WriteStartElement(XmlCustomXmlTag);
                writer.WriteRaw(CustomXmlTag.OuterXml);
                writer.WriteEndElement();
            }

            // Each list is written as a hex list in array order; LoadData reads the same four
            // entries back.
            writer.WriteElementString(XmlToDriveDL, ToDriveDatalinks.ToHexList());
            writer.WriteElementString(XmlToNetworkDL, ToNetworkDatalinks.ToHexList());
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Fills the object with data from the xml node input.
        /// </summary>
        /// <param name="reader">The XmlReaderEx to use in loading the data</param>
        ///--------------------------------------------------------------------------------
        public override void LoadData(XmlReaderEx reader)
        {
            // Reset before loading so that values from an earlier load never survive when an
            // element is absent in this XML.
            CustomXmlTag = null;

            // Clear out old values.
            for (int i = 0; i < 4; i++)
            {
                ToDriveDatalinks[i] = 0;
                ToNetworkDatalinks[i] = 0;
            }

            foreach (string strXmlNode in reader.ChildNodes)
            {
                // The switch is on the reader's current element; unknown element names are
                // skipped.
                switch (reader.Name)
                {
                    case XmlCustomXmlTag:
                        XmlDocument doc = new XmlDocument();
                        // Only the first child of the read subtree is kept, which is the element
                        // inside the CustomXmlTag wrapper.
                        CustomXmlTag = doc.ReadNode(reader.ReadSubtree()).ChildNodes[0];
                        break;

                    case XmlToDriveDL:
                        ReadList(ToDriveDatalinks, reader);
                        break;

                    case XmlToNetworkDL:
                        ReadList(ToNetworkDatalinks, reader);
                        break;
                }
            }
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Parses a comma separated string into element of a specified array
        /// </summary>
        ///--------------------------------------------------------------------------------
        private void ReadList(UInt16[] datalinkList, XmlReaderEx reader)
        {
            System.Collections.Generic.List<UInt16> outList;
            // Throws on unparsable text. A list with fewer than four entries makes the copy below
            // throw, and entries past the fourth are dropped.
            if (!reader.ReadElementContentAsString().TryParseHexList(out outList))
                throw new Exception("Unable to parse values from XML");

            for (int loop = 0; loop < 4; loop++)
                datalinkList[loop] = outList[loop];
        }
    }
}
