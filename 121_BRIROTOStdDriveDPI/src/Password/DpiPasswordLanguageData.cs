/*
 * Stores one access-level text per password instance, as a LevelText element that holds one Text
 * element per entry in list order. Loading resets the list and then appends the Text children of
 * each LevelText element, skipping other elements. Saving writes nothing when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Password
{
    internal class DpiPasswordLanguageData : MelvizaModuleDataStore
    {
        #region Xml Defines

        private const string XmlLevelText = "LevelText";

        private const string XmlText = "Text";

        #endregion

        public List<string> LevelText;

        public override void LoadData(XmlReaderEx reader)
        {
            // A fresh list per load, so a file without LevelText gives an empty list rather than
            // null.
            this.LevelText = new List<string>();
            foreach (string str in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlLevelText:
                        this.ReadLevelText(reader);
                        break;
                }
            }
        }

        private void ReadLevelText(XmlReaderEx reader)
        {
            foreach (string str in reader.ChildNodes)
            {
                // Only Text children are taken, so list positions follow the order of the Text
                // elements, which is the same order the entries were written in.
                if (reader.Name == XmlText)
                    this.LevelText.Add(reader.ReadElementContentAsString());
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            if (this.LevelText.Count <= 0)
                return;
            writer.WriteStartElement(XmlLevelText);
            foreach (string str in this.LevelText)
                writer.WriteElementString(XmlText, str);
            writer.WriteEndElement();
        }
    }
}
