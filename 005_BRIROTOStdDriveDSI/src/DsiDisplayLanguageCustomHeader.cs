/*
 * Reads and writes the header element that names the language of a language package. SaveData
 * writes the language as its byte in hex followed by a dash and the enum name. LoadData reads back
 * only the hex part before the first dash and ignores the name.
 */
using System.Xml;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiDisplayLanguageCustomHeader : MelvizaModuleDataStore
    {
        private const string XmlLanguage = "Language";

        public StdDrvLanguage Language { get; set; }

        public override void LoadData(XmlReaderEx reader)
        {
            foreach (var readerExChildNode in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlLanguage:
                        {
                            var data = reader.ReadElementContentAsString();
                            var dashIdx = data.IndexOf('-');
                            // A missing dash or a hex part that does not parse as a byte is
                            // treated as a malformed file and thrown as XmlException.
                            if (dashIdx < 0) throw new XmlException("Language text is missing '-' to separate # from Enum: " + data);
                            byte val = 0;
                            if (!Math2.TryParseHex(data.Substring(0, dashIdx), out val)) throw new XmlException("Unable to parse # part of language: " + data);

                            // The name after the dash is not checked, so a header still loads if
                            // enum names change.
                            Language = (StdDrvLanguage) val;
                            break;
                        }
                }
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            writer.WriteElementString(XmlLanguage, Math2.ToHexString((byte)Language) + "-" + Language.ToString());
        }
    }
}
