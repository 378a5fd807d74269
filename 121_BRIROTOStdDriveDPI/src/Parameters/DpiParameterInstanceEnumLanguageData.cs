/*
 * Extends a parameter's language text with a table of enumeration labels keyed by byte value.
 * LoadData creates the table before the base load, because the base's child loop calls the
 * overridden HandleChildRead. That fills the table from an Enumerations element whose Enum
 * children carry hex Val and Text attributes. Saving writes the base children, then the whole
 * table.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterInstanceEnumLanguageData : DpiParameterInstanceLanguageData
    {
        /// <summary>
        /// XmlEnumType and XmlEnum share the text "Enum": one is the ItemType tag, the other the
        /// element name of each entry.
        /// </summary>
        public const string XmlEnumType = @"Enum";

        public const string XmlEnumerations = @"Enumerations";
        public const string XmlEnum = @"Enum";
        public const string XmlVal = @"Val";
        public const string XmlText = @"Text";
        public Dictionary<byte, string> Enumerations;

        public override string ItemType
        {
            get { return XmlEnumType; }
        }

        internal protected override void LoadData(XmlReaderEx reader, System.Version version)
        {
            // Created here, not in the base reset, and before base.LoadData, because
            // ReadEnumerations writes into it during that call and would otherwise find it null.
            Enumerations = new Dictionary<byte, string>();
            base.LoadData(reader, version);
        }

        internal protected override void SaveChildData(System.Xml.XmlWriter writer)
        {
            base.SaveChildData(writer);
            // The Enumerations wrapper is written even when the table is empty.
            writer.WriteStartElement(XmlEnumerations);
            foreach (KeyValuePair<byte, string> keyValuePair in Enumerations)
            {
                writer.WriteStartElement(XmlEnum);
                writer.WriteAttributeString(XmlVal, Math2.ToHexString(keyValuePair.Key));
                writer.WriteAttributeString(XmlText, keyValuePair.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        internal protected override void HandleChildRead(XmlReaderEx reader, string name, out bool handled)
        {
            base.HandleChildRead(reader, name, out handled);
            // Base names are tried first; only Enumerations is added here.
            if (handled) return;

            switch (name)
            {
                case XmlEnumerations:
                    ReadEnumerations(reader);
                    handled = true;
                    break;
            }
        }

        private void ReadEnumerations(XmlReaderEx reader)
        {
            foreach (string childrenNode in reader.ChildNodes)
            {
                if (reader.Name == XmlEnum)
                {
                    // Both attributes are required and Val must parse as a byte, so a bad entry
                    // aborts the load. Entries with other element names are skipped, and a
                    // repeated Val keeps the last Text.
                    if (!reader.MoveToAttribute(XmlVal))
                    {
                        throw new Exception("No Value for Enumeration");
                    }
                    byte key;
                    if (!Math2.TryParseHex(reader.Value, out key))
                    {
                        throw new Exception("Enumeration Key in DB isn't a byte: " + reader.Value);
                    }
                    if (!reader.MoveToAttribute(XmlText))
                    {
                        throw new Exception("No Text for Enumeration");
                    }
                    string value = reader.Value;
                    Enumerations[key] = value;
                }
            }
        }
    }
}
