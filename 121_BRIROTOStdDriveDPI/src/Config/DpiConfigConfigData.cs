/*
 * Reads and writes configuration instance data as XML. LoadData walks an InstanceData element, and
 * each Instance child yields a name, a hex descriptor attribute and base64 Block children,
 * collected into a DpiConfigInstanceConfigData. SaveData writes the same shape back from
 * InstanceData. Block numbers are not stored, so on load they come from each child's position
 * within the Instance element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
    internal class DpiConfigConfigData : MelvizaModuleDataStore
    {
        private const string XmlInstanceData = "InstanceData";
        private const string XmlInstance = "Instance";
        private const string XmlName = "Name";
        private const string XmlDescriptor = "Descriptor";
        private const string XmlData = "Data";
        private const string XmlBlock = "Block";

        public List<DpiConfigInstanceConfigData> InstanceData;

        /// <see cref="MelvizaModuleDataStore.LoadData"/>
        public override void LoadData(XmlReaderEx reader)
        {
            // The list is recreated on every load, so a second load replaces the earlier results
            // instead of appending to them.
            InstanceData = new List<DpiConfigInstanceConfigData>();

            foreach (string nodeName in reader.ChildNodes)
            {
                // The switch reads reader.Name rather than the loop variable, so it relies on the
                // enumeration moving the reader onto each child; children with other names fall
                // through and are ignored.
                switch (reader.Name)
                {
                    case XmlInstanceData:
                        LoadInstances(reader);
                        break;
                }
            }
        }

        private void LoadInstances(XmlReaderEx reader)
        {
            foreach (string instanceNodeName in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlInstance:
                        LoadInstanceData(reader);
                        break;
                }
            }
        }

        private void LoadInstanceData(XmlReaderEx reader)
        {
            List<DpiConfigBlock> resData = new List<DpiConfigBlock>();
            ushort blockCount = 0;

            #region read instance attributes

            byte[] dataRaw;
            string name = string.Empty;
            string descriptorString;
            UInt32 descriptorRaw;
            // If an attribute is missing, the name stays empty and the descriptor stays
            // Unsupported.
            DpiConfigInstanceDescriptor descriptor = DpiConfigInstanceDescriptor.Unsupported;
            foreach (string attrName in reader.Attributes)
            {
                switch (reader.Name)
                {
                    case XmlName:
                        name = reader.Value;
                        break;

                    case XmlDescriptor:
                        descriptorString = reader.Value;
                        // A descriptor that is not valid hex throws, which aborts the whole load
                        // rather than skipping this one instance.
                        if (!Math2.TryParseHex(descriptorString, out descriptorRaw))
                        {
                            throw new Exception("Unable to parse Config Instance Descriptor from file: " + descriptorString);
                        }
                        descriptor = (DpiConfigInstanceDescriptor)descriptorRaw;
                        break;
                }
            }
            #endregion

            foreach (string dataNodeName in reader.ChildNodes)
            {
                if (reader.Name == XmlBlock)
                {
                    // Convert.FromBase64String throws FormatException on malformed content, which
                    // also aborts the load.
                    dataRaw = Convert.FromBase64String(reader.ReadElementContentAsString());
                    resData.Add(new DpiConfigBlock(blockCount, dataRaw));
                }
                // The counter advances for every child, not only Block elements, so other children
                // leave gaps; for example, the children Block, Other, Block give block numbers 0
                // and 2.
                blockCount++;
            }

            InstanceData.Add(new DpiConfigInstanceConfigData
            {
                Name = name,
                Data = new DpiConfigBlockData(resData),
                Descriptor = descriptor
            });
        }

        /// <see cref="MelvizaModuleDataStore.SaveData"/>
        public override void SaveData(XmlWriter writer)
        {
            // With an empty list, no InstanceData element is written at all.
            if (InstanceData.Count > 0)
            {
                writer.WriteStartElement(XmlInstanceData);
                foreach (DpiConfigInstanceConfigData data in InstanceData)
                {
                    writer.WriteStartElement(XmlInstance);
                    writer.WriteAttributeString(XmlName, data.Name.BlankOutInvalidXmlChars());
                    // The descriptor is written as hex text, which is the form LoadInstanceData
                    // parses with TryParseHex.
                    writer.WriteAttributeString(XmlDescriptor, Math2.ToHexString((uint)data.Descriptor));

                    foreach (DpiConfigBlock block in data.Data.Blocks)
                    {
                        writer.WriteStartElement(XmlBlock);
                        // Only the block bytes are written, so a reload renumbers the blocks by
                        // their order.
                        writer.WriteBase64(block.Data.ToArray(), 0, block.Data.Count);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }

    internal class DpiConfigInstanceConfigData
    {
        public string Name;
        public DpiConfigInstanceDescriptor Descriptor;
        public DpiConfigBlockData Data;
    }
}
