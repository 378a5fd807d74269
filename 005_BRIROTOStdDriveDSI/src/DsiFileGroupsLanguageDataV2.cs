/*
 * Keeps file and group display names as nested lists and moves them between two forms: a native
 * XML tree of Files, File and Group nodes, each carrying a Name attribute, and the
 * dictionary-keyed V1 model. LoadData clears the list and passes a Files node to ReadFiles, which
 * reads each File's name and then lets ReadGroups read its groups. SaveData writes the same tree
 * back. The V1 converters copy names in enumeration order on load, and on save they key files and
 * groups by 1-based list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRIROTO.DataModel.V1Files;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    class DsiFileGroupsLanguageDataV2 : DataModel.Storage.MelvizaModuleDataStore, IStoredDataNativeV1
    {
        private const string XmlFiles = "Files";
        private const string XmlFile = "File";
        private const string XmlGroup = "Group";
        private const string XmlName = "Name";


        /// <summary>
        /// No number is stored in the entries, so list order is the only file and group identity
        /// kept.
        /// </summary>
        public List<DsiFileLanguageDataV2> FileLanguageData;


        //Load and Save Native DSI format.
        public override void LoadData(XmlReaderEx reader)
        {
            // Reset on every load, so if there is no Files node the list ends up empty.
            this.FileLanguageData = new List<DsiFileLanguageDataV2>();

            foreach (String readerInfo in reader.ChildNodes)
            {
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
            DsiFileLanguageDataV2 fileLangData;
            ushort fileNbr = 1;

            foreach (String fileReaderInfo in reader.ChildNodes)
            {
                if (reader.Name == XmlFile)
                {
                    fileLangData = new DsiFileLanguageDataV2();
                    fileLangData.Name = string.Empty;
                    fileLangData.GroupLanguageData = new List<DsiGroupLanguageDataV2>();
                    // The entry is added before the name is read, so when the Name attribute is
                    // missing, the exception leaves an entry named with an empty string in the
                    // list.
                    this.FileLanguageData.Add(fileLangData);

                    // Name is required for every File, and its absence aborts the load.
                    if (!reader.MoveToAttribute(DsiFileGroupsLanguageDataV2.XmlName))
                        throw new Exception("No File name in Lang DB");
                    fileLangData.Name = reader.Value;

                    ReadGroups(reader, fileLangData);

                    fileNbr++;
                }
            }
        }
        private void ReadGroups(XmlReaderEx reader, DsiFileLanguageDataV2 fileLangData)
        {
            ushort groupNbr = 1;

            DsiGroupLanguageDataV2 groupLangData;
            
            foreach (String groupReaderInfo in reader.ChildNodes)
            {
                if (reader.Name == XmlGroup)
                {
                    // Groups carry only a name; any child content of a Group node is not read.
                    groupLangData = new DsiGroupLanguageDataV2();
                    groupLangData.Name = string.Empty;
                    fileLangData.GroupLanguageData.Add(groupLangData);

                    // Same rule for groups: a Group without a Name throws after its empty-named
                    // entry has been added.
                    if (!reader.MoveToAttribute(DsiFileGroupsLanguageDataV2.XmlName))
                        throw new Exception("No Group name in Lang DB");
                    groupLangData.Name = reader.Value;

                    groupNbr++;
                }
            }
        }



        public override void SaveData(XmlWriter writer)
        {
            // Nothing is written when there are no files, which reloads as an empty list.
            if (this.FileLanguageData.Count > 0)
            {
                writer.WriteStartElement(DsiFileGroupsLanguageDataV2.XmlFiles);

                foreach (DsiFileLanguageDataV2 fileDef in this.FileLanguageData)
                {
                    writer.WriteStartElement(DsiFileGroupsLanguageDataV2.XmlFile);
                    writer.WriteAttributeString(DsiFileGroupsLanguageDataV2.XmlName, fileDef.Name);
                    WriteGroups(writer, fileDef);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }
        private void WriteGroups(XmlWriter writer, DsiFileLanguageDataV2 dpiFileDefinitionData)
        {
            foreach (DsiGroupLanguageDataV2 groupDef in dpiFileDefinitionData.GroupLanguageData)
            {
                writer.WriteStartElement(DsiFileGroupsLanguageDataV2.XmlGroup);
                // Groups are written in list order, which is the only order the loader and the V1
                // save keep.
                writer.WriteAttributeString(DsiFileGroupsLanguageDataV2.XmlName, groupDef.Name);
                writer.WriteEndElement();
            }
        }


        //MELVIZA V1 Converters
        public void LoadData(Object v1data, Version savedVersion)
        {
            // Throws InvalidCastException for any other object type.
            DsiFileGroupsLanguageData dsiData = (DsiFileGroupsLanguageData)v1data;
            this.FileLanguageData = new List<DsiFileLanguageDataV2>();

            DsiFileLanguageDataV2 fileLangData;
            foreach (var fileLangDataV1 in dsiData.FileLanguageData.Values)
            {
                fileLangData = new DsiFileLanguageDataV2();
                fileLangData.Name = fileLangDataV1.Name;
                fileLangData.GroupLanguageData = new List<DsiGroupLanguageDataV2>();

                // Group names are copied in the V1 dictionary's enumeration order, and the V1 keys
                // are dropped.
                foreach (var groupLangData in fileLangDataV1.GroupLanguageData.Values)
                {
                    fileLangData.GroupLanguageData.Add(new DsiGroupLanguageDataV2() { Name = groupLangData.Name });
                }

                this.FileLanguageData.Add(fileLangData);
            }
        }
        public void SaveData(out Object v1data, out Version savedVersion)
        {
            DsiFileGroupsLanguageData dsiV1data = new DsiFileGroupsLanguageData();
            dsiV1data.FileLanguageData = new Dictionary<ushort, DsiFileLanguageData>();

            DsiFileLanguageData fileLangData;
            DsiGroupLanguageData groupLangData;
            for (int iFile = 0; iFile < this.FileLanguageData.Count(); iFile++)
            {
                fileLangData = new DsiFileLanguageData();
                fileLangData.Name = this.FileLanguageData[iFile].Name;
                fileLangData.GroupLanguageData = new Dictionary<ushort, DsiGroupLanguageData>();

                for (int iGroup = 0; iGroup < this.FileLanguageData[iFile].GroupLanguageData.Count; iGroup++)
                {
                    groupLangData = new DsiGroupLanguageData();
                    groupLangData.Name = this.FileLanguageData[iFile].GroupLanguageData[iGroup].Name;
                    // Keys are list position plus one, so the first group of the second file is
                    // stored under key 1 inside file key 2.
                    fileLangData.GroupLanguageData[(ushort)(iGroup + 1)] = groupLangData;
                }

                dsiV1data.FileLanguageData[(ushort)(iFile + 1)] = fileLangData;
            }

            v1data = dsiV1data;
            // The reported version is no newer than DsiDeviceInfo.Version1.
            savedVersion = Math2.Min(this.SavedVersion, DsiDeviceInfo.Version1);
        }
    }
}
