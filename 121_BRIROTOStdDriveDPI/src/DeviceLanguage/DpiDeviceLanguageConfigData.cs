using System;
using System.Xml;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
    /// <summary>
    /// Holds the chosen language for a device and stores it in XML as a hex byte.
    /// </summary>
    internal class DpiDeviceLanguageConfigData : MelvizaModuleDataStore
    {
        // Xml names
        private const string XmlLanguage = "Language";

        /// <summary>
        /// The one parameter in the device config, Language
        /// </summary>
        public StdDrvLanguage Language;

        /// <summary>
        /// Loads the data from the reader. The caller already stepped in using
        /// reader.ReadToDescendantChild. When this method is done, the caller will 
        /// step out using reader.ReadToParent();
        /// </summary>
        public override void LoadData(XmlReaderEx reader)
        {
            string text;
            // The language is reset to 0 before reading, so it stays 0 when the Language element
            // is missing.
            Language = 0;

            // Child elements with other names are skipped. If Language appears twice, the last
            // value wins.
            foreach (string name in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlLanguage:
                        byte languageUint;
                        text = reader.ReadElementContentAsString();
                        // The text must parse as one hex byte; if it does not, loading stops with
                        // an exception and no value is kept.
                        if (Math2.TryParseHex(text, out languageUint) == false)
                            throw new Exception("Unable to parse Language from DB: " + text);
                        Language = (StdDrvLanguage)languageUint;
                        break;
                }
            }
        }

        /// <summary>
        /// Saves the data to the writer. The caller has 'ReadToDescendant'd into the sub-element. 
        /// When this method is called, the caller will ReadToParent.
        /// </summary>
        public override void SaveData(XmlWriter writer)
        {
            // The language is saved as a hex byte, the same form LoadData parses.
            writer.WriteElementString(XmlLanguage, Math2.ToHexString((byte)(Language)));
        }
    }
}
