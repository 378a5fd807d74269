/*
 * Holds per-parameter language data: a DisabledText string plus a dictionary from parameter number
 * to an instance language object. LoadData walks the child elements, reading DisabledText directly
 * and passing Parameters to ReadParameters, which sends each ParamX element to ReadParameter.
 * ReadParameter reads the hex Num attribute and the optional ParType attribute, picks the matching
 * language subclass, and loads it from a subtree reader using SavedVersion. SaveData writes the
 * same structure back, so a saved ParType selects the same subclass when the file is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ElnoVan;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterLanguageData : MelvizaModuleDataStore
    {
        #region Xml Names

        private const string XmlParameters = "Parameters";

        private const string XmlParamX = "ParamX";

        private const string XmlNum = "Num";

        private const string XmlParType = "ParType";

        private const string XmlDisabledText = "DisabledText";

        #endregion

        public string DisabledText;
        public Dictionary<ushort, DpiParameterInstanceLanguageData> Parameters;

        public override void LoadData(XmlReaderEx reader)
        {
            // Both members are reset before reading, so a repeated load keeps nothing from before,
            // and missing elements leave empty text and an empty dictionary.
            this.DisabledText = string.Empty;
            this.Parameters = new Dictionary<ushort, DpiParameterInstanceLanguageData>();
            foreach (string str in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlDisabledText:
                        this.DisabledText = reader.ReadElementContentAsString();
                        break;
                    case XmlParameters:
                        this.ReadParameters(reader);
                        break;
                    default:
                        // Unknown elements are skipped.
                        continue;
                }
            }
        }

        private void ReadParameters(XmlReaderEx reader)
        {
            foreach (string str in reader.ChildNodes)
            {
                if (reader.Name == XmlParamX)
                    this.ReadParameter(reader);
            }
        }

        private void ReadParameter(XmlReaderEx reader)
        {
            ushort num;
            // A ParamX element without a ParType attribute is loaded as a plain "Normal" instance.
            string itemType = "Normal";
            if (!reader.MoveToAttribute(XmlNum))
                throw new Exception("No Number defined for parameter in DB file");
            if (!Math2.TryParseHex(reader.Value, out num))
                throw new Exception("Parameter number in DB file isn't a ushort: " + reader.Value);
            if (reader.MoveToAttribute(XmlParType))
                itemType = reader.Value;
            // The reader must go back from the attribute to the element, because
            // XmlReader.ReadSubtree needs the reader on an element node.
            reader.MoveToElement();
            XmlReaderEx reader1 = new XmlReaderEx(reader.ReadSubtree());
            DpiParameterInstanceLanguageData languageData;
            switch (itemType)
            {
                case "Normal":
                    languageData = new DpiParameterInstanceLanguageData();
                    break;
                case "Enum":
                    languageData = new DpiParameterInstanceEnumLanguageData();
                    break;
                case "ParRef":
                    languageData = new DpiParameterInstanceReferenceLanguageData();
                    break;
                // An unknown type does not stop the load; it is logged with its number and loaded
                // as plain data.
                default:
                    DpiParameterClass.logger.Error("Found Param of unknown type, treating as normal value.  #:" + num.ToString());
                    languageData = new DpiParameterInstanceLanguageData();
                    break;
            }
            languageData.LoadData(reader1, this.SavedVersion);
            // The indexer overwrites, so with duplicate numbers the last ParamX wins.
            this.Parameters[num] = languageData;
        }

        public override void SaveData(XmlWriter writer)
        {
            if (!string.IsNullOrEmpty(this.DisabledText))
                writer.WriteElementString(XmlDisabledText, this.DisabledText);
            // An empty dictionary writes no Parameters element; on reload it is still created
            // empty.
            if (this.Parameters.Count <= 0)
                return;
            writer.WriteStartElement(XmlParameters);
            foreach (KeyValuePair<ushort, DpiParameterInstanceLanguageData> keyValuePair in this.Parameters)
            {
                writer.WriteStartElement(XmlParamX);
                writer.WriteAttributeString(XmlNum, Math2.ToHexString(keyValuePair.Key));
                // When ItemType is null, no ParType is written, and reload then falls back to
                // "Normal".
                if (keyValuePair.Value.ItemType.IsNotNull())
                    writer.WriteAttributeString(XmlParType, keyValuePair.Value.ItemType);
                // Attributes must be written before any child content, because XmlWriter refuses
                // attributes once child elements have started.
                keyValuePair.Value.SaveAttrData(writer);
                keyValuePair.Value.SaveChildData(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
