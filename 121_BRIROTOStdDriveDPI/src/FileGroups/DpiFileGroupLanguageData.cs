/*
 * Loads and saves the language-dependent names for the same File/Group tree. Each File element's
 * Name attribute and the Name of each Group beneath it are kept in order in FileLanguageData. No
 * number is stored with an entry, so a name lines up with a file or group only by its position. A
 * missing Name attribute throws on load. On save, every file and group gets a Name attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.FileGroups
{
    internal class DpiFileGroupLanguageData : MelvizaModuleDataStore
    {
        private const string XmlFiles = "Files";
        private const string XmlFile = "File";
        private const string XmlGroup = "Group";
        private const string XmlName = "Name";

        public List<DpiFileLanguageData> FileLanguageData;

        public override void LoadData(XmlReaderEx reader)
        {
            // The list is replaced on each load, so earlier names are dropped rather than merged.
            FileLanguageData = new List<DpiFileLanguageData>();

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
            ushort fileNumber = 1;
            foreach (string nodeName in reader.ChildNodes)
            {
                if (reader.Name == XmlFile)
                {
                    // The entry is added before its Name attribute is checked. If the exception
                    // fires, this entry stays in the list with an empty Name.
                    var fileLangData = new DpiFileLanguageData { Name = string.Empty, GroupLanguageData = new List<DpiGroupLanguageData>() };
                    FileLanguageData.Add(fileLangData);

                    // Name is required on every File, unlike Desc in the definition data, which
                    // defaults to 0 when absent.
                    if (!reader.MoveToAttribute(XmlName))
                    {
                        throw new Exception("No File name in Lang DB");
                    }

                    fileLangData.Name = reader.Value;

                    ReadGroups(reader, fileLangData);

                    fileNumber++;
                }
            }
        }

        private void ReadGroups(XmlReaderEx reader, DpiFileLanguageData fileLangData)
        {
            ushort groupNumber = 1;

            foreach (string nodeName in reader.ChildNodes)
            {
                if (reader.Name == XmlGroup)
                {
                    // A group carries only its name. Any children of a Group element are not read
                    // here.
                    var groupLangData = new DpiGroupLanguageData { Name = string.Empty };
                    fileLangData.GroupLanguageData.Add(groupLangData);
                    if (!reader.MoveToAttribute(XmlName))
                    {
                        throw new Exception("No Group name in Lang DB");
                    }

                    groupLangData.Name = reader.Value;

                    groupNumber++;
                }
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            // An empty list writes no Files element at all, so the saved output holds no trace of
            // the tree.
            if (FileLanguageData.Count > 0)
            {
                writer.WriteStartElement(XmlFiles);

                foreach (var fileLangData in FileLanguageData)
                {
                    writer.WriteStartElement(XmlFile);
                    // The stored name is written as it is. An entry whose load failed part-way is
                    // written with an empty Name attribute.
                    writer.WriteAttributeString(XmlName, fileLangData.Name);

                    WriteGroups(writer, fileLangData);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        private void WriteGroups(XmlWriter writer, DpiFileLanguageData dpiFileDefinitionData)
        {
            foreach (var groupLangData in dpiFileDefinitionData.GroupLanguageData)
            {
                writer.WriteStartElement(XmlGroup);
                writer.WriteAttributeString(XmlName, groupLangData.Name);
                writer.WriteEndElement();
            }
        }
    }

    internal class DpiFileLanguageData
    {
        public string Name;
        public List<DpiGroupLanguageData> GroupLanguageData;
    }

    internal class DpiGroupLanguageData
    {
        public string Name;
    }
}
