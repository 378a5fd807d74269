/*
 * Loads and saves the parameter definition database: indirect lists keyed by
 * DpiIndirectTypeSpecificInstances, definition objects keyed by parameter number, and two scalar
 * limits. LoadData clears everything, then dispatches each child of the current element by name.
 * ReadIndirects and ReadParameters loop over their own children and pass each IndirectX or ParamX
 * element on. ReadParameter picks the definition subclass from the ParType attribute and lets it
 * parse a subtree, so the type string SaveData writes from ItemType decides which class is rebuilt
 * on load. Numbers here are hex text parsed by Math2, and a parse failure throws.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterDefinitionData : MelvizaModuleDataStore
    {
        private const string XmlIndirectLists = @"IndirectLists";
        private const string XmlIndirectX = @"IndirectX";
        private const string XmlIndAttr = @"Indirect";
        private const string XmlParameters = @"Parameters";
        private const string XmlParamX = @"ParamX";
        private const string XmlNum = @"Num";
        private const string XmlParType = @"ParType";
        private const string XmlNumberOfSiDatalinks = @"NumSiDatalinks";
        private const string XmlMaximumPasswordValue = @"MaxPasswordValue";

        /// <summary>
        /// Each key is cast straight from a parsed ushort, so the identifier read from the file
        /// decides the key with no lookup in between.
        /// </summary>
        public Dictionary<DpiIndirectTypeSpecificInstances, List<ushort>> IndirectLists;
        public Dictionary<ushort, DpiParameterInstanceDefinitionData> Parameters;
        /// <summary>
        /// Zero on load means absent; SaveData writes these two only when nonzero, so a zero value
        /// and a missing element read back the same.
        /// </summary>
        public ushort NumberOfSiDatalinks;
        public ushort MaximumPasswordValue;


        public override void LoadData(XmlReaderEx reader)
        {
            IndirectLists = new Dictionary<DpiIndirectTypeSpecificInstances, List<ushort>>();
            Parameters = new Dictionary<ushort, DpiParameterInstanceDefinitionData>();
            NumberOfSiDatalinks = 0;
            MaximumPasswordValue = 0;

            // Children are matched by reader.Name in any order; unknown names are passed over, and
            // a repeated scalar element overwrites the earlier value.
            foreach (string childrenNode in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlIndirectLists:
                        ReadIndirects(reader);
                        break;
                    case XmlParameters:
                        ReadParameters(reader);
                        break;
                    case XmlNumberOfSiDatalinks:
                        if (!Math2.TryParseHex(reader.ReadElementContentAsString(), out NumberOfSiDatalinks))
                        {
                            throw new Exception("Unable to parse number of Datalinks from DB file");
                        }
                        break;
                    case XmlMaximumPasswordValue:
                        if (!Math2.TryParseHex(reader.ReadElementContentAsString(), out MaximumPasswordValue))
                        {
                            throw new Exception("Unable to parse the max password value from DB file");
                        }
                        break;
                }
            }
        }

        private void ReadParameters(XmlReaderEx reader)
        {
            foreach (string childrenNode in reader.ChildNodes)
            {
                if (reader.Name == XmlParamX)
                {
                    ReadParameter(reader);
                }
            }
        }

        private void ReadParameter(XmlReaderEx reader)
        {
            ushort num;
            string parType = @"Normal";

            if (!reader.MoveToAttribute(XmlNum))
            {
                throw new Exception("No Number defined for parameter in DB file");
            }
            if (!Math2.TryParseHex(reader.Value, out num))
            {
                throw new Exception("Parameter number in DB file isn't a ushort: " + reader.Value);
            }

            if (reader.MoveToAttribute(XmlParType))
            {
                parType = reader.Value;
            }
            
            reader.MoveToElement();
            XmlReaderEx subTreeReader = new XmlReaderEx(reader.ReadSubtree());
            DpiParameterInstanceDefinitionData parameter;
            // ParType selects the class: "Normal" or no attribute gives the base definition, "Bit"
            // the bit definition with its mask, "Indirect" the indirect definition. Any other
            // value is logged and loaded as the base class, whose child handler ignores names it
            // does not know.
            switch (parType)
            {
                case @"Normal":
                    parameter = new DpiParameterInstanceDefinitionData();
                    break;
                case DpiParameterInstanceBitDefinitionData.XmlBitType:
                    parameter = new DpiParameterInstanceBitDefinitionData();
                    break;
                // XmlIndAttr serves twice: as this ParType value and as the identifier attribute
                // name that ReadIndirect looks for.
                case XmlIndAttr:
                    parameter = new DpiParameterInstanceIndirectDefinitionData();
                    break;
                default:
                    DpiParameterClass.logger.Error(@"Found Param of unknown type, treating as normal value.  #:" + num);
                    parameter = new DpiParameterInstanceDefinitionData();
                    break;
            }
            parameter.LoadData(subTreeReader, SavedVersion);
            // Repeated numbers overwrite, so the last ParamX with a given Num wins.
            Parameters[num] = parameter;
        }

        private void ReadIndirects(XmlReaderEx reader)
        {
            foreach (string childrenNode in reader.ChildNodes)
            {
                if (reader.Name == XmlIndirectX)
                {
                    ReadIndirect(reader);
                }
            }
        }

        private void ReadIndirect(XmlReaderEx reader)
        {
            // Both the identifier attribute and the element text are required; the text is a hex
            // list parsed into ushort instance numbers.
            if (!reader.MoveToAttribute(XmlIndAttr))
            {
                throw new Exception("Indirect list identifier missing in DB file");
            }
            ushort i;
            if (!Math2.TryParseHex(reader.Value, out i))
            {
                throw new Exception("Indirect list identifier in DB file isn't a ushort: " + reader.Value);
            }
            // The reader must be back on the element because ReadElementContentAsString throws
            // when positioned on an attribute.
            if (!reader.MoveToElement())
            {
                throw new Exception("Unable to move back to indirect Xml Element");
            }
            List<ushort> list;
            string itemsStr = reader.ReadElementContentAsString();
            if (!Math2.TryParseHexList(itemsStr, out list))
            {
                throw new Exception(String.Format(@"Indirect items can't be parsed from DB: " + itemsStr));
            }
            // Indexer assignment lets a later IndirectX with the same identifier replace the
            // earlier list.
            IndirectLists[(DpiIndirectTypeSpecificInstances)i] = list;
        }

        public override void SaveData(XmlWriter writer)
        {

            // Empty collections produce no wrapper element, and LoadData turns that back into
            // empty dictionaries.
            if (IndirectLists.Count > 0)
            {
                writer.WriteStartElement(XmlIndirectLists);
                foreach (KeyValuePair<DpiIndirectTypeSpecificInstances, List<ushort>> keyValuePair in IndirectLists)
                {
                    writer.WriteStartElement(XmlIndirectX);
                    // The enum key is cast back to ushort so the identifier is written in the same
                    // hex form that ReadIndirect parses.
                    writer.WriteAttributeString(XmlIndAttr, Math2.ToHexString((ushort) keyValuePair.Key));
                    writer.WriteString(Math2.ToHexList(keyValuePair.Value));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            if (Parameters.Count > 0)
            {
                writer.WriteStartElement(XmlParameters);
                foreach (var keyValuePair in Parameters)
                {
                    writer.WriteStartElement(XmlParamX);
                    writer.WriteAttributeString(XmlNum, Math2.ToHexString(keyValuePair.Key));
                    if ((keyValuePair.Value.ItemType).IsNotNull())
                    {
                        writer.WriteAttributeString(XmlParType, keyValuePair.Value.ItemType);
                    }
                    keyValuePair.Value.SaveAttrData(writer);
                    keyValuePair.Value.SaveChildData(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // Written last and only when nonzero, matching the zero defaults LoadData assigns.
            if (NumberOfSiDatalinks != 0)
            {
                writer.WriteElementString(XmlNumberOfSiDatalinks, Math2.ToHexString(NumberOfSiDatalinks));
            }
            if (MaximumPasswordValue != 0)
            {
                writer.WriteElementString(XmlMaximumPasswordValue, Math2.ToHexString(MaximumPasswordValue));
            }
        }
    }
}
