/*
 * Holds one timer's text and reads or writes it as the Text attribute of the element it is given.
 */
using System;
using ElnoVan;
using System.Xml;

namespace BRIROTO.StdDrive.DPI.Time
{
    public class DpiTimerLanguageData
    {
        public const string XmlText            = "Text";

        public string Text;

        internal void SaveAttrData(XmlWriter writer)
        {
            writer.WriteAttributeString(XmlText, this.Text);
        }
        internal void LoadData(XmlReaderEx reader, Version version)
        {
            // Cleared before reading, so a missing Text attribute leaves an empty string.
            this.Text = string.Empty;

            bool handled;
            foreach (string attr in reader.Attributes)
                HandleAttrRead(reader, reader.Name, out handled);
        }

        /// <summary>
        /// Any name other than Text sets handled to false and leaves the field unchanged, so a
        /// caller can tell which attributes were consumed.
        /// </summary>
        internal void HandleAttrRead(XmlReaderEx reader, string name, out bool handled)
        {
            handled = true;

            switch (name)
            {
                case XmlText:
                    this.Text = reader.Value;
                    break;
                default:
                    handled = false;
                    break;
            }
        }
    }
}
