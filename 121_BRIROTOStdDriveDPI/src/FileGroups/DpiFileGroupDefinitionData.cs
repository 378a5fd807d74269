/*
 * Reads and writes a nested XML tree into the Files list: Files hold Groups, and Groups hold hex
 * lists of parameter references. LoadData resets Files and then walks the Files element.
 * ReadFiles, ReadGroups and ReadElements each go down one level, numbering files and groups from 1
 * in document order rather than from any stored value. SaveData writes the same shape back and
 * leaves out Desc attributes that are zero. A save followed by a load therefore gives the same
 * numbering as long as the order is kept. Descriptors and reference lists are parsed as hex, and
 * unparsable text throws.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ElnoVan;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.StdDrive.DPI.FileGroups
{
    internal class DpiFileGroupDefinitionData : MelvizaModuleDataStore
    {
        private const string XmlFiles = "Files";
        private const string XmlFile = "File";
        private const string XmlDesc = "Desc";
        private const string XmlGroup = "Group";
        private const string XmlElement = "Element";

        /// <summary>
        /// Set by LoadData. SaveData reads Count straight away, so this list must be loaded or
        /// assigned before saving.
        /// </summary>
        public List<DpiFileDefinitionData> Files;

        public override void LoadData(XmlReaderEx reader)
        {
            // A new list on each load means repeated loads do not pile up entries.
            Files = new List<DpiFileDefinitionData>();

            foreach (string nodeName in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlFiles:
                        ReadFiles(reader);
                        break;
                }
            }
        }

        private void ReadFiles(XmlReaderEx reader)
        {
            // Numbers come from position: the third File element becomes Number 3. Children with
            // other names are skipped and do not use up a number.
            ushort fileNumber = 1;

            foreach (string nodeName in reader.ChildNodes)
            {
                if (reader.Name == XmlFile)
                {
                    byte desc = 0;
                    // If the Desc attribute is missing, desc stays 0. Only a Desc that is present
                    // but cannot be parsed as hex throws.
                    if (reader.MoveToAttribute(XmlDesc) && !Math2.TryParseHex(reader.Value, out desc))
                    {
                        throw new Exception(@"File descriptor can't be parsed from DB: " + reader.Value);
                    }

                    // The parsed byte is cast straight to the descriptor enum, so a value with no
                    // named member is kept as it is.
                    var fileData = new DpiFileDefinitionData { Number = fileNumber, Descriptor = (DpiFileGroupDescriptor)desc, Groups = new List<DpiGroupDefinitionData>() };
                    Files.Add(fileData);

                    ReadGroups(reader, fileData);

                    fileNumber++;
                }
            }
        }

        private void ReadGroups(XmlReaderEx reader, DpiFileDefinitionData fileDefData)
        {
            // Group numbering starts again at 1 inside each file, so groups are identified by file
            // number and position together.
            ushort groupNumber = 1;

            foreach (string nodeName in reader.ChildNodes)
            {
                if (reader.Name == XmlGroup)
                {
                    byte desc = 0;
                    if (reader.MoveToAttribute(XmlDesc) && !Math2.TryParseHex(reader.Value, out desc))
                    {
                        throw new Exception(@"Group descriptor can't be parsed from DB: " + reader.Value);
                    }

                    var groupData = new DpiGroupDefinitionData { Number = groupNumber, Descriptor = (DpiFileGroupDescriptor)desc, Elements = new List<DpiParameterRefDefinitionData>() };
                    fileDefData.Groups.Add(groupData);

                    ReadElements(reader, groupData);
                    groupNumber++;
                }
            }
        }

        private void ReadElements(XmlReaderEx reader, DpiGroupDefinitionData groupDefData)
        {
            foreach (string nodeName in reader.ChildNodes)
            {
                if (reader.Name == XmlElement)
                {
                    // One Element holds a whole list of references. Several Element children in
                    // the same group append their lists in order.
                    string refList = reader.ReadElementContentAsString();
                    List<ushort> refNums;
                    if (!Math2.TryParseHexList(refList, out refNums))
                    {
                        throw new Exception(@"File-Group elements can't be parsed from DB: " + refList);
                    }

                    foreach (ushort refNum in refNums)
                    {
                        // Only Number is set. The references are not checked against any parameter
                        // here.
                        groupDefData.Elements.Add(new DpiParameterRefDefinitionData { Number = refNum });
                    }
                }
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            // An empty list writes nothing, not even an empty Files element, and loading that
            // output gives an empty list again.
            if (Files.Count > 0)
            {
                writer.WriteStartElement(XmlFiles);

                foreach (var fileData in Files)
                {
                    writer.WriteStartElement(XmlFile);
                    // A zero descriptor is left out, which matches the load default of 0, so it
                    // round-trips unchanged.
                    if (fileData.Descriptor != 0)
                    {
                        writer.WriteAttributeString(XmlDesc, Math2.ToHexString((byte)fileData.Descriptor));
                    }

                    WriteGroups(writer, fileData);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        private void WriteGroups(XmlWriter writer, DpiFileDefinitionData dpiFileDefinitionData)
        {
            foreach (var groupData in dpiFileDefinitionData.Groups)
            {
                writer.WriteStartElement(XmlGroup);
                if (groupData.Descriptor != 0)
                {
                    writer.WriteAttributeString(XmlDesc, Math2.ToHexString((byte)groupData.Descriptor));
                }

                WriteGroupRefs(writer, groupData);

                writer.WriteEndElement();
            }
        }

        private void WriteGroupRefs(XmlWriter writer, DpiGroupDefinitionData dpiGroupDefinitionData)
        {
            var refList = new List<ushort>();
            foreach (var refData in dpiGroupDefinitionData.Elements)
            {
                refList.Add(refData.Number);
            }

            // Exactly one Element is written per group, even when the group has no references; in
            // that case it holds an empty hex list.
            writer.WriteElementString(XmlElement, Math2.ToHexList(refList));
        }
    }

    internal class DpiFileDefinitionData
    {
        public List<DpiGroupDefinitionData> Groups;
        public ushort Number;
        public DpiFileGroupDescriptor Descriptor;
    }

    internal class DpiGroupDefinitionData
    {
        public List<DpiParameterRefDefinitionData> Elements;
        public ushort Number;
        public DpiFileGroupDescriptor Descriptor;
    }

    internal class DpiParameterRefDefinitionData
    {
        public ushort Number;
    }
}
