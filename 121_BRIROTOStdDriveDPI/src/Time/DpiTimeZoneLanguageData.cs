/*
 * Holds one time zone's display name and reads or writes it as the DisplayName attribute of the
 * element it is given.
 */
using System;
using ElnoVan;
using System.Xml;

namespace BRIROTO.StdDrive.DPI.Time
{
    internal class DpiTimeZoneLanguageData
    {
        public const string XmlDisplayName = "DisplayName";

        public string DisplayName;

        internal void SaveAttrData(XmlWriter writer)
        {
            writer.WriteAttributeString(XmlDisplayName, this.DisplayName);
        }
        internal void LoadData(XmlReaderEx reader, Version version)
        {
            // Resetting first means an element without the attribute yields an empty string rather
            // than an earlier value. Unknown attributes are ignored because the handled flag is
            // discarded.
            this.DisplayName = string.Empty;

            bool handled;
            foreach (string attr in reader.Attributes)
                HandleAttrRead(reader, reader.Name, out handled);
        }

        internal void HandleAttrRead(XmlReaderEx reader, string name, out bool handled)
        {
            handled = true;

            switch (name)
            {
                case XmlDisplayName:
                    this.DisplayName = reader.Value;
                    break;
                default:
                    handled = false;
                    break;
            }
        }
    }
}
