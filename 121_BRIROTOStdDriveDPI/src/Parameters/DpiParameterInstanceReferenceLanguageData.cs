/*
 * Adds an optional ZeroText string to the base language data for "ParRef" parameter instances.
 * ZeroText is reset to empty before the base load, so a file without a ZeroText element never
 * keeps an earlier value. The child handler fills it only when the base did not already claim the
 * element, and saving writes it only when it is not empty.
 */
using System;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterInstanceReferenceLanguageData : DpiParameterInstanceLanguageData
    {
        public const string XmlParRefType = "ParRef";
        public const string XmlZeroText = "ZeroText";
        public string ZeroText;

        public override string ItemType
        {
            get
            {
                return DpiParameterInstanceReferenceLanguageData.XmlParRefType;
            }
        }

        protected internal override void LoadData(ElnoVan.XmlReaderEx reader, Version version)
        {
            this.ZeroText = string.Empty;
            base.LoadData(reader, version);
        }

        protected internal override void SaveChildData(System.Xml.XmlWriter writer)
        {
            base.SaveChildData(writer);
            // Null and empty are both left out, and either one reloads as an empty string.
            if (string.IsNullOrEmpty(this.ZeroText))
                return;
            writer.WriteElementString(DpiParameterInstanceReferenceLanguageData.XmlZeroText, this.ZeroText);
        }

        protected internal override void HandleChildRead(ElnoVan.XmlReaderEx reader, string name, out bool handled)
        {
            base.HandleChildRead(reader, name, out handled);
            if (handled)
                return;
            string str = name;
            if (str == null)
                return;
            // Any other unclaimed name is ignored, and handled stays false.
            if (!(str == DpiParameterInstanceReferenceLanguageData.XmlZeroText))
                return;
            this.ZeroText = reader.ReadElementContentAsString();
            handled = true;
        }
    }
}
