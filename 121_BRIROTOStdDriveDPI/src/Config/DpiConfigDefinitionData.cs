/*
 * Persists a configuration class definition: a class descriptor and the descriptor of instance 1,
 * both as hex element text, plus an optional OrderDependantInfo list of blocks. Each block is
 * stored as space-separated hex bytes. On load, each block is padded with zeros to 64 bytes; on
 * save, its trailing zeros are trimmed. A 64-byte block therefore survives a save and reload
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
    internal class DpiConfigDefinitionData : MelvizaModuleDataStore
    {
        private const string XmlDescriptor = "Descriptor";
        private const string XmlInst1Desc = "Inst1Desc";
        private const string XmlOrderDependantInfo = "OrderDependantInfo";
        private const string XmlBlock = "Block";

        public DpiConfigClassDescriptor Descriptor;
        public DpiConfigInstanceDescriptor Inst1Desc;
        public DpiConfigBlockData OrderDependantInfo;

        /// <see cref="MelvizaModuleDataStore.LoadData"/>
        public override void LoadData(XmlReaderEx reader)
        {
            // The fields are reset first, so elements missing from the file give Unsupported and
            // null rather than values from an earlier load.
            Descriptor = DpiConfigClassDescriptor.Unsupported;
            Inst1Desc = DpiConfigInstanceDescriptor.Unsupported;
            OrderDependantInfo = null;

            UInt32 tempUInt32;
            foreach (string nodeName in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlDescriptor:
                        // Text that is not valid hex throws, ending the load.
                        if (!Math2.TryParseHex(reader.ReadElementContentAsString(), out tempUInt32))
                        {
                            throw new Exception("Unable to read Config Descriptor from DB");
                        }
                        Descriptor = (DpiConfigClassDescriptor)tempUInt32;
                        break;

                    case XmlInst1Desc:
                        if (!Math2.TryParseHex(reader.ReadElementContentAsString(), out tempUInt32))
                        {
                            throw new Exception("Unable to read Instance 1 Descriptor from DB");
                        }
                        Inst1Desc = (DpiConfigInstanceDescriptor)tempUInt32;
                        break;

                    case XmlOrderDependantInfo:
                        LoadOrderDependantInfo(reader);
                        break;
                }
            }
        }

        private void LoadOrderDependantInfo(XmlReaderEx reader)
        {
            List<DpiConfigBlock> resData = new List<DpiConfigBlock>();
            ushort blockCount = 0;

            List<byte> blockData = new List<byte>();
            foreach (string nodeName in reader.ChildNodes)
            {
                if (reader.Name == XmlBlock)
                {
                    string dataString = reader.ReadElementContentAsString();
                    // RemoveEmptyEntries tolerates repeated spaces; each token must parse as a hex
                    // byte. For example, "0A  1B" gives 0x0A and 0x1B, followed by 62 zero bytes
                    // of padding.
                    string[] dataRawStrings = dataString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    blockData.Clear();
                    foreach (string dataRawString in dataRawStrings)
                    {
                        byte tempByte;
                        if (!Math2.TryParseHex(dataRawString, out tempByte))
                        {
                            throw new Exception("Unable to parse hex list from DB file: " + dataString);
                        }
                        blockData.Add(tempByte);
                    }
                    // Padding only lengthens a block; a list of more than 64 bytes is kept at its
                    // full length.
                    while (blockData.Count < 64)
                    {
                        blockData.Add(0);
                    }
                    resData.Add(new DpiConfigBlock(blockCount, blockData));
                }
                // The counter advances for every child, so non-Block children leave gaps in the
                // block numbers.
                blockCount++;
            }

            // If the element is present but has no Block children, this is an empty block list
            // rather than null.
            OrderDependantInfo = new DpiConfigBlockData(resData);
        }

        /// <see cref="MelvizaModuleDataStore.SaveData"/>
        public override void SaveData(XmlWriter writer)
        {
            // Both descriptors are always written, even when they are Unsupported.
            writer.WriteElementString(XmlDescriptor, Math2.ToHexString((uint)Descriptor));
            writer.WriteElementString(XmlInst1Desc, Math2.ToHexString((uint)Inst1Desc));
            // With no order-dependent info, the element is omitted, and a reload gives null again.
            if (OrderDependantInfo.IsNotNull())
            {
                writer.WriteStartElement(XmlOrderDependantInfo);
                foreach (DpiConfigBlock block in OrderDependantInfo.Blocks)
                {
                    List<byte> data = new List<byte>(block.Data);
                    // Trailing zeros are trimmed from a copy, so the stored block is left
                    // unchanged. An all-zero block is written as an empty element, which the load
                    // pads back to 64 zeros.
                    while (data.Count > 0 && data[data.Count - 1] == 0)
                    {
                        data.RemoveAt(data.Count - 1);
                    }
                    writer.WriteElementString(XmlBlock, data.ToByteString());
                }
                writer.WriteEndElement();
            }
        }
    }
}
