using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
    /// <summary>
    /// Represents differences between model-types:
    /// <para>
    /// <list type="bullet">
    ///     <item>Lists of the supported languages for the device.</item>
    /// </list>
    /// </para>
    /// </summary>
    internal class DpiDeviceLanguageDefinitionData : MelvizaModuleDataStore
    {
        // Xml names
        private const string XmlSupportedLanguages = "SupportedLanguages";

        /// <summary>
        /// List of the supported languages for the device.
        /// </summary>
        public List<StdDrvLanguage> Languages;

        /// <summary>
        /// Loads the overall data set from an XML element.
        /// </summary>
        /// <param name="reader">The XML element to read from.  When this method is called, 
        /// the reader is positioned inside the applicable element, so this method only loads
        /// the child tags of the set element.</param>
        /// <list type="bullet">
        /// <listheader>Expecting XML tags:</listheader>
        /// <item><code>&lt;SupportedLanguages&gt;{Text}&lt;/SupportedLanguages&gt;</code></item>
        /// </list>
        public override void LoadData(XmlReaderEx reader)
        {
            // A new list is made on every load, so earlier contents are dropped; no element at all
            // gives an empty list.
            Languages = new List<StdDrvLanguage>();
            foreach (string name in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlSupportedLanguages:
                        string text = reader.ReadElementContentAsString();
                        List<byte> supportedLanguages;
                        // The text must parse as a list of hex bytes; if it does not, loading
                        // stops with an exception.
                        if (Math2.TryParseHexList(text, out supportedLanguages) == false)
                            throw new Exception("Unable to parse Supported Language from DB: " + text);
                        // Repeated SupportedLanguages elements add to the list rather than replace
                        // it, so values can appear twice.
                        Languages.AddRange(supportedLanguages.Cast<StdDrvLanguage>());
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
            // The list is saved as a hex list, the same form LoadData parses.
            string text = Math2.ToHexList(Languages.Cast<byte>());
            writer.WriteElementString(XmlSupportedLanguages, text);
        }
    }
}
