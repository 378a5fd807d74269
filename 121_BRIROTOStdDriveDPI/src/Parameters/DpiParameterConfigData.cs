/*
 * Loads and saves a drive's parameter configuration as XML: an optional password and a map from
 * parameter number to a DpiParameterInstanceConfigData. LoadData resets both fields, then walks
 * the children of the current element. It sends the password element to ReadPassword and the
 * parameter list to ReadParameters, which hands each ParamX element to ReadParameter.
 * ReadParameter reads the hex number and optional type attributes, then gives a subtree reader to
 * a new instance object that parses its own attributes and children. SaveData writes the same
 * element and attribute names back in hex.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using Math2 = ElnoVan.Math2;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterConfigData : MelvizaModuleDataStore
    {
        private const string XmlPassword = @"Password2";
        private const string XmlParameters = @"Parameters";
        private const string XmlParamX = @"ParamX";
        private const string XmlNum = @"Num";
        private const string XmlParType = @"ParType";

        public ushort? Password;
        public Dictionary<ushort, DpiParameterInstanceConfigData> Parameters;


        public override void LoadData(XmlReaderEx reader)
        {
            // Password is set to 0, not null, so after any load it has a value and SaveData writes
            // a Password2 element even when the file had none or it was empty.
            Password = 0;
            Parameters = new Dictionary<ushort, DpiParameterInstanceConfigData>();

            // The loop variable is never used and only reader.Name is checked, so this relies on
            // each step leaving the reader on the next child; names other than the two handled are
            // passed over.
            foreach (string childrenNode in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlPassword:
                        ReadPassword(reader);
                        break;
                    case XmlParameters:
                        ReadParameters(reader);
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

            // Num is required: a missing or non-hex attribute aborts the whole load with an
            // exception rather than skipping that entry.
            if (!reader.MoveToAttribute(XmlNum))
            {
                throw new Exception("No Number defined for parameter in file");
            }
            if (!Math2.TryParseHex(reader.Value, out num))
            {
                throw new Exception("Parameter number in file isn't a ushort: " + reader.Value);
            }

            if (reader.MoveToAttribute(XmlParType))
            {
                parType = reader.Value;
            }

            // MoveToAttribute left the reader on an attribute; it must be back on the element
            // before ReadSubtree, which throws InvalidOperationException when not positioned on an
            // element.
            reader.MoveToElement();
            XmlReaderEx subTreeReader = new XmlReaderEx(reader.ReadSubtree());
            DpiParameterInstanceConfigData parameter;
            // Only "Normal" is known here, so any other ParType is logged and still loaded as a
            // plain config instance; the type string itself is not kept.
            switch (parType)
            {
                case @"Normal":
                    parameter = new DpiParameterInstanceConfigData();
                    break;
                default:
                    DpiParameterClass.logger.Error(@"Found Param of unknown type, treating as normal value.  #:" + num);
                    parameter = new DpiParameterInstanceConfigData();
                    break;
            }

            parameter.LoadData(subTreeReader, SavedVersion);
            // Indexer assignment means a repeated Num replaces the earlier entry instead of
            // throwing.
            Parameters[num] = parameter;
        }

        private void ReadPassword(XmlReaderEx reader)
        {
            string passwordStr = reader.ReadElementContentAsString();
            if (!String.IsNullOrEmpty(passwordStr))
            {
                ushort offlineLinkId;
                if (!Math2.TryParseHex(passwordStr, out offlineLinkId))
                {
                    throw new Exception("Unable to parse password from file: " + passwordStr);
                }
                Password = offlineLinkId;
            }
        }

        public override void SaveData(System.Xml.XmlWriter writer)
        {
            if (Password.HasValue)
            {
                writer.WriteElementString(XmlPassword, Math2.ToHexString(Password.Value));
            }
            // An empty map writes no Parameters element at all, and LoadData turns that back into
            // an empty dictionary.
            if (Parameters.Count > 0)
            {
                writer.WriteStartElement(XmlParameters);
                foreach (KeyValuePair<ushort, DpiParameterInstanceConfigData> keyValuePair in Parameters)
                {
                    writer.WriteStartElement(XmlParamX);
                    writer.WriteAttributeString(XmlNum, Math2.ToHexString(keyValuePair.Key));
                    // ItemType is null on the base config class, so no ParType attribute is
                    // written for it and reading back falls to the "Normal" default.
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
        }
    }
}
