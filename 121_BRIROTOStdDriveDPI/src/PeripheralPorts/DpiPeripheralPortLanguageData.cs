/*
 * Stores two lists of choice texts, one for access levels and one for user sets, and converts them
 * to and from XML. SaveData writes each non-empty list as a group element of Selection entries,
 * each holding one ChoiceText. LoadData rebuilds both lists from that layout, telling the groups
 * apart by element name.
 */
using System.Collections.Generic;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    internal class DpiPeripheralPortLanguageData : MelvizaModuleDataStore
    {
        private const string XmlAccessLevelSelections = "AccessLevelSelections";
        private const string XmlSelection = "Selection";
        private const string XmlUserSetSelections = "UserSetSelections";
        private const string XmlChoiceText = "ChoiceText";

        /// <summary>
        /// Both lists are null until LoadData or a caller assigns them. SaveData reads Count on
        /// each, so both must be set before saving.
        /// </summary>
        public List<string> AccessLevelSelections;
        public List<string> UserSetSelections;

        public override void SaveData(XmlWriter writer)
        {
            // Access level texts and user-set texts are each written in their own element.
            if (AccessLevelSelections.Count > 0)
            {
                writer.WriteStartElement(XmlAccessLevelSelections);
                foreach (var a in AccessLevelSelections)
                {
                    SaveSelection(writer, a);
                }
                writer.WriteEndElement();
            }
            if (UserSetSelections.Count > 0)
            {
                writer.WriteStartElement(XmlUserSetSelections);
                foreach (var u in UserSetSelections)
                {
                    SaveSelection(writer, u);
                }
                writer.WriteEndElement();
            }
        }

        private void SaveSelection(XmlWriter writer, string item)
        {
            writer.WriteStartElement(XmlSelection);
            writer.WriteElementString(XmlChoiceText, item);
            writer.WriteEndElement();
        }

        public override void LoadData(XmlReaderEx reader)
        {
            // Both lists are recreated on every load, which drops earlier contents. A group
            // missing from the XML leaves its list empty.
            AccessLevelSelections = new List<string>();
            UserSetSelections = new List<string>();

            foreach (var unused in reader.ChildNodes)
            {
                // Each ChildNodes step leaves the reader on a child element. Names other than the
                // two group names are skipped.
                switch (reader.Name)
                {
                    case XmlAccessLevelSelections:
                        LoadSelections(reader, AccessLevelSelections);
                        break;
                    case XmlUserSetSelections:
                        LoadSelections(reader, UserSetSelections);
                        break;
                }
            }
        }

        private void LoadSelections(XmlReaderEx reader, List<string> selections)
        {
            foreach (var unused in reader.ChildNodes)
            {
                if (reader.Name == XmlSelection)
                {
                    // Every ChoiceText inside a Selection is appended in document order, and other
                    // children are ignored. A Selection with no ChoiceText adds nothing, and one
                    // with two adds two entries.
                    foreach (var unused2 in reader.ChildNodes)
                    {
                        switch (reader.Name)
                        {
                            case XmlChoiceText:
                                selections.Add(reader.ReadElementContentAsString());
                                break;
                        }
                    }
                }
            }
        }
    }

}
