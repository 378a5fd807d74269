/*
 * Keeps file, group and element-reference definitions as nested lists and moves them between two
 * forms: a native XML tree of Files, File, Group and Element nodes, and the dictionary-keyed V1
 * object model. On load, LoadData clears Files and hands a Files node to ReadFiles, which builds
 * each file and calls ReadGroups, which builds each group and calls ReadElements. File and group
 * numbers come from their 1-based position among matching siblings. SaveData walks the same
 * nesting to write the XML back, and the two V1 converters rebuild the lists from, or into, the V1
 * dictionaries.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.V1Files;
using ElnoVan;
using BRIROTO.StdDrive.DPI.FileGroups;

namespace BRIROTO.StdDrive.DSI
{
    class DsiFileGroupsDefinitionDataV2 : DataModel.Storage.MelvizaModuleDataStore, IStoredDataNativeV1
    {
        private const string XmlFiles = "Files";
        private const string XmlFile = "File";
        private const string XmlGroup = "Group";
        private const string XmlElement = "Element";
        private const string XmlDescriptor = "Descriptor";

        /// <summary>
        /// Ordered file definitions; list position matters as well as Number, because the V1 save
        /// renumbers files from their position.
        /// </summary>
        public List<DsiFileDefinitionDataV2> Files;


        //Load and Save Native DSI format.
        public override void LoadData(XmlReaderEx reader)
        {
            // A fresh list is made on every load, so data from an earlier load is dropped; if the
            // XML has no Files node, the list stays empty.
            this.Files = new List<DsiFileDefinitionDataV2>();
            
            foreach (String readerInfo in reader.ChildNodes)
            {
                // Nodes are matched by the reader's current name, and any node other than Files is
                // skipped.
                switch (reader.Name)
                {
                    case XmlFiles:
                        ReadFiles(reader);
                        break;
                    default:
                        break;
                }
            }
        }
        private void ReadFiles(XmlReaderEx reader)
        {
            DsiFileDefinitionDataV2 fileDefData;
            // Counts only File nodes, so the first File gets Number 1 and non-File siblings do not
            // advance the count.
            ushort fileNbr = 1;

            byte fileDescriptorInt = 0x00;
            String fileDescriptorStr;

            foreach (String fileReaderInfo in reader.ChildNodes)
            {
                if (reader.Name == XmlFile)
                {
                    // Reset for each file so that a file without a Descriptor attribute gets 0x00
                    // rather than the previous file's value.
                    fileDescriptorInt = 0x00;
                    fileDescriptorStr = reader.GetAttribute(XmlDescriptor);
                    // A missing attribute is allowed and keeps 0x00; a value that is present but
                    // does not parse as hex aborts the whole load with an exception.
                    if (fileDescriptorStr.IsNotNull() &&
                        !Math2.TryParseHex(fileDescriptorStr, out fileDescriptorInt))
                    {
                        throw new Exception("Unable to parse descriptor: " + fileDescriptorStr);
                    }

                    fileDefData = new DsiFileDefinitionDataV2();
                    fileDefData.Descriptor = (DpiFileGroupDescriptor)fileDescriptorInt;
                    fileDefData.Number = fileNbr;
                    fileDefData.Groups = new List<DsiGroupDefinitionDataV2>();
                    // The file is added before its groups are read, so if ReadGroups throws, a
                    // partly filled file is already in Files.
                    this.Files.Add(fileDefData);

                    ReadGroups(reader, fileDefData);

                    fileNbr++;
                }
            }
        }
        private void ReadGroups(XmlReaderEx reader, DsiFileDefinitionDataV2 fileDefData)
        {
            ushort groupNbr = 1;

            byte groupDescriptorInt = 0x00;
            String groupDescriptorStr;

            DsiGroupDefinitionDataV2 groupDefData;
            
            foreach (String groupReaderInfo in reader.ChildNodes)
            {
                if (reader.Name == XmlGroup)
                {
                    groupDescriptorInt = 0x00;
                    groupDescriptorStr = reader.GetAttribute(XmlDescriptor);
                    if (groupDescriptorStr.IsNotNull() &&
                        !Math2.TryParseHex(groupDescriptorStr, out groupDescriptorInt))
                    {
                        throw new Exception("Unable to parse descriptor: " + groupDescriptorStr);
                    }

                    groupDefData = new DsiGroupDefinitionDataV2();
                    // Same descriptor rule as for files: an absent attribute gives 0x00 and an
                    // unparsable one throws.
                    groupDefData.Descriptor = (DpiFileGroupDescriptor)groupDescriptorInt;
                    // Group numbers restart at 1 inside every file.
                    groupDefData.Number = groupNbr;
                    groupDefData.Elements = new List<DsiParameterRefDefinitionDataV2>();   
                    fileDefData.Groups.Add(groupDefData);

                    ReadElements(reader, groupDefData);

                    groupNbr++;
                }
            }
        }
        private void ReadElements(XmlReaderEx reader, DsiGroupDefinitionDataV2 groupDefData)
        {
            String refElementsHex;
            List<ushort> refElements;
            foreach (String elementReaderInfo in reader.ChildNodes)
            {
                if (reader.Name == XmlElement)
                {
                    // The element text holds a hex list of parameter numbers; a failed parse
                    // aborts the load.
                    refElementsHex = reader.ReadElementContentAsString();
                    if (!Math2.TryParseHexList(refElementsHex, out refElements))
                        throw new Exception("File-Group elements can't be parsed from DB: " + refElementsHex);

                    // Every Element node in a group appends to the same list, so two Element nodes
                    // are merged in document order.
                    foreach (ushort element in refElements)
                        groupDefData.Elements.Add(new DsiParameterRefDefinitionDataV2() { Number = element });
                }
            }
        }



        public override void SaveData(XmlWriter writer)
        {
            // With no files, the Files element is not written at all; a later load then yields an
            // empty list again.
            if (this.Files.Count > 0)
            {
                writer.WriteStartElement(DsiFileGroupsDefinitionDataV2.XmlFiles);

                foreach (DsiFileDefinitionDataV2 fileDef in this.Files)
                {
                    writer.WriteStartElement(DsiFileGroupsDefinitionDataV2.XmlFile);
                    writer.WriteAttributeString(DsiFileGroupsDefinitionDataV2.XmlDescriptor, Math2.ToHexString((byte)fileDef.Descriptor));
                    WriteGroups(writer, fileDef);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }
        private void WriteGroups(XmlWriter writer, DsiFileDefinitionDataV2 dsiFileDefinitionData)
        {
            foreach (DsiGroupDefinitionDataV2 groupDef in dsiFileDefinitionData.Groups)
            {
                writer.WriteStartElement(DsiFileGroupsDefinitionDataV2.XmlGroup);
                // File descriptors are written through Math2.ToHexString, while group descriptors
                // use "0x" plus two uppercase hex digits, so 10 becomes "0x0A"; both are read back
                // through Math2.TryParseHex.
                writer.WriteAttributeString(DsiFileGroupsDefinitionDataV2.XmlDescriptor, string.Format("0x{0:X2}", (byte)groupDef.Descriptor));
                WriteGroupRefs(writer, groupDef);
                writer.WriteEndElement();
            }
        }
        private void WriteGroupRefs(XmlWriter writer, DsiGroupDefinitionDataV2 dsiGroupDefinitionData)
        {
            List<UInt16> refingParameters = new List<UInt16>();

            foreach (var refData in dsiGroupDefinitionData.Elements)
            {
                refingParameters.Add(refData.Number);
            }

            // One Element node per group carries all of its parameter numbers, even for an empty
            // group. File and group Number values are not written, because the loader recomputes
            // them from position.
            writer.WriteElementString(DsiFileGroupsDefinitionDataV2.XmlElement, string.Format("{0:X2}", Math2.ToHexList(refingParameters)));
        }

        //MELVIZA V1 Converters
        public void LoadData(Object v1data, Version savedVersion)
        {
            // Throws InvalidCastException if v1data is not the V1 type.
            DsiFileGroupsDefinitionData dsiData = (DsiFileGroupsDefinitionData)v1data;
            this.Files = new List<DsiFileDefinitionDataV2>();

            DsiFileDefinitionDataV2 fileDef;
            DsiGroupDefinitionDataV2 groupDef;
            // Files and groups are taken in the dictionaries' enumeration order and keep their
            // stored Number values instead of being renumbered; no descriptor is copied here.
            foreach (var fileDefData in dsiData.Files.Values)
            {
                fileDef = new DsiFileDefinitionDataV2();
                fileDef.Number = fileDefData.Number;
                fileDef.Groups = new List<DsiGroupDefinitionDataV2>();

                foreach (var groupDefData in fileDefData.Groups.Values)
                {
                    groupDef = new DsiGroupDefinitionDataV2();
                    groupDef.Number = groupDefData.Number;
                    groupDef.Elements = new List<DsiParameterRefDefinitionDataV2>();

                    foreach (var paramRefDefData in groupDefData.Elements.Values)
                        groupDef.Elements.Add(new DsiParameterRefDefinitionDataV2() { Number = paramRefDefData.Number });

                    fileDef.Groups.Add(groupDef);
                }

                this.Files.Add(fileDef);
            }
        }
        public void SaveData(out Object v1data, out Version savedVersion)
        {
            DsiFileGroupsDefinitionData dsiV1data = new DsiFileGroupsDefinitionData();
            dsiV1data.Files = new Dictionary<ushort, DsiFileDefinitionData>();

            DsiFileDefinitionData fileDef;
            DsiGroupDefinitionData groupDef;
            for (int iFile = 0; iFile < this.Files.Count(); iFile++)
            {
                fileDef = new DsiFileDefinitionData();
                // V1 keys and numbers are rebuilt from list position, so the third file is saved
                // as key 3 with Number 3, whatever its current Number is.
                fileDef.Number = (ushort)(1 + iFile);
                fileDef.Groups = new Dictionary<ushort, DsiGroupDefinitionData>();

                for (int iGroup = 0; iGroup < this.Files[iFile].Groups.Count; iGroup++)
                {
                    groupDef = new DsiGroupDefinitionData();
                    groupDef.Number = (ushort)(1 + iGroup);
                    groupDef.Elements = new Dictionary<ushort, DsiParameterRefDefinitionData>();

                    for (int iElem = 0; iElem < this.Files[iFile].Groups[iGroup].Elements.Count; iElem++)
                        groupDef.Elements[(ushort)(1 + iElem)] = new DsiParameterRefDefinitionData() { Number = this.Files[iFile].Groups[iGroup].Elements[iElem].Number };

                    fileDef.Groups[groupDef.Number] = groupDef;
                }

                dsiV1data.Files[fileDef.Number] = fileDef;
            }

            v1data = dsiV1data;
            // The reported version is capped at DsiDeviceInfo.Version1, so a store saved under a
            // newer version reports Version1.
            savedVersion = Math2.Min(this.SavedVersion, DsiDeviceInfo.Version1);
        }
    }
}
