/*
 * Stores a drive's file-group configuration, meaning files that hold named groups of
 * parameter-reference numbers, and moves it between three forms. SaveData and LoadData write and
 * read it as nested Files, File, Group and Element XML, with numbers in hex. The DPI pair turns
 * each group into a name-write message plus one message per reference, and rebuilds the store from
 * parsed data of the legacy and international file-group classes, with GetGroup creating files and
 * groups on demand. The USB pair maps groups to and from the custom groups of a USB app file.
 * Every Load method first replaces FileData, so earlier content never survives a load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.Cip.Config;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.FileGroups;
using BRIROTO.StdDrive.DSI.AopSaveLoad;
using BRIROTO.StdDrive.DSI._520UsbApp;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.FileGroup
{
    internal class DsiFileGroupConfigData : MelvizaModuleDataStore, IModuleDataStoreDpiMessages, IModuleDataStore52xUsbApp
    {
        /// <summary>
        /// Keyed by file number and sorted ascending; each file's GroupData is keyed by group
        /// number, so every output walks files and then groups in numeric order.
        /// </summary>
        public SortedList<ushort, DsiFileConfigData> FileData;

        #region Xml Writing And Reading

        /// <summary>
        /// Element and attribute names of the XML layout; SaveData and the Read methods must use
        /// the same names, or stored data stops loading.
        /// </summary>
        private const string XmlFiles = "Files";
        private const string XmlFile = "File";
        private const string XmlGroup = "Group";
        private const string XmlElement = "Element";
        private const string XmlNumber = "Number";
        private const string XmlName = "Name";

        public override void SaveData(XmlWriter writer)
        {
            // An empty store writes nothing, not even an empty Files element, and LoadData then
            // yields an empty FileData.
            if (FileData.Count > 0)
            {
                writer.WriteStartElement(XmlFiles);
                foreach (var fileDatum in FileData.Values)
                {
                    writer.WriteStartElement(XmlFile);
                    writer.WriteAttributeString(XmlNumber, fileDatum.Number.ToHexString());
                    WriteGroups(writer, fileDatum);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        private void WriteGroups(XmlWriter writer, DsiFileConfigData fileDatum)
        {
            foreach (var groupDatum in fileDatum.GroupData.Values)
            {
                writer.WriteStartElement(XmlGroup);
                writer.WriteAttributeString(XmlNumber, groupDatum.Number.ToHexString());
                writer.WriteAttributeString(XmlName, groupDatum.Name);
                // All of a group's reference numbers go into one Element child as a single hex
                // list string, which ReadElements parses back with TryParseHexList.
                writer.WriteElementString(XmlElement, groupDatum.Elements.ToHexList());
                writer.WriteEndElement();
            }
        }

        public override void LoadData(XmlReaderEx reader)
        {
            // FileData is replaced before reading, so a document without a Files child loads as an
            // empty store.
            FileData = new SortedList<ushort, DsiFileConfigData>();
            foreach (var node in reader.ChildNodes)
            {
                if (reader.Name == XmlFiles)
                {
                    ReadFiles(reader);
                }
            }
        }

        private void ReadFiles(XmlReaderEx reader)
        {
            foreach (var node in reader.ChildNodes)
            {
                if (reader.Name == XmlFile)
                {
                    ushort fileNum;
                    // A missing or non-hex Number attribute aborts the whole load, and a repeated
                    // file number makes SortedList.Add throw.
                    if (!reader.GetAttribute(XmlNumber).TryParseHex(out fileNum))
                        throw new Exception("No File Number");
                    var fileDatum = new DsiFileConfigData { Number = fileNum, GroupData = new SortedList<ushort, DsiGroupConfigData>() };
                    FileData.Add(fileNum, fileDatum);
                    ReadGroups(reader, fileDatum);
                }
            }
        }

        private void ReadGroups(XmlReaderEx reader, DsiFileConfigData fileCfgData)
        {
            foreach (var node in reader.ChildNodes)
            {
                if (reader.Name == XmlGroup)
                {
                    ushort groupNum;
                    if (!reader.GetAttribute(XmlNumber).TryParseHex(out groupNum))
                        throw new Exception("No File Number");
                    // The name is taken exactly as the attribute reads, and Elements is filled
                    // only if an Element child follows.
                    var groupDatum = new DsiGroupConfigData{
                        Number = groupNum,
                        Name = reader.GetAttribute(XmlName)
                    };
                    // A group number repeated within one file makes SortedList.Add throw.
                    fileCfgData.GroupData.Add(groupNum, groupDatum);
                    ReadElements(reader, groupDatum);
                }
            }
        }
        
        private void ReadElements(XmlReaderEx reader, DsiGroupConfigData groupCfgData)
        {
            foreach (var node in reader.ChildNodes)
            {
                if (reader.Name == XmlElement)
                {
                    // If a group holds more than one Element child, the last one parsed replaces
                    // the earlier lists.
                    var hexString = reader.ReadElementContentAsString();
                    List<ushort> numbers;
                    if (!hexString.TryParseHexList(out numbers))
                        throw new Exception("File-Group elements can't be parsed from DB: " + hexString);
                    groupCfgData.Elements = numbers;
                }
            }
        }

        #endregion

        #region IModuleDataStoreDpiMessages

        /// <summary>
        /// Builds the messages in file-then-group order: for each group, one name message followed
        /// by one message per reference number. An empty store yields an empty list.
        /// </summary>
        public List<OnlineMessage> Save(IModuleData moduleData, bool writeDefaultData)
        {
            var msgList = new List<OnlineMessage>();
            var fileGroupsModuleData = (IDsiFileGroups)moduleData;
            // A connected module that is not an HS DSI device reaches only its own groups; any other
            // module gets an empty list.
            if (fileGroupsModuleData.Node.ConnectedModule.IsNotNull() && !fileGroupsModuleData.Node.ConnectedModule.Data_GetValue<IDsiDeviceInfo>().ExtendedSupportBits.LastRead.Value_Data.HasBit(DsiExtendedSupportBits.IsHsDsiDevice)
                && !fileGroupsModuleData.Node.ConnectedModule.RefEquals(fileGroupsModuleData.Owner))
                return msgList;
            // Any non-HS connected module that gets past the check above is the owner itself, and
            // it still receives the legacy 16-character name message rather than the international
            // one.
            var internationCharsSupported = fileGroupsModuleData.DeviceInfo.Unicode;
            if (fileGroupsModuleData.Node.ConnectedModule.IsNotNull() && !fileGroupsModuleData.Node.ConnectedModule.Data_GetValue<IDsiDeviceInfo>().ExtendedSupportBits.LastRead.Value_Data.HasBit(DsiExtendedSupportBits.IsHsDsiDevice))
                internationCharsSupported = false;
            foreach (var fileConfigData in this.FileData.Values)
            {
                foreach (var groupConfigData in fileConfigData.GroupData.Values)
                {
                    DpiMessage msg;
                    if(internationCharsSupported)
                    {
                        msg = DsiFileGroupsDpiTranslator.MessageWriteInternationalGroupName(0, fileConfigData.Number, groupConfigData.Number);
                        msg.ServiceData = DpiMessage.StringNToBytes(groupConfigData.Name, 0);
                    }
                    else
                    {
                        msg = DsiFileGroupsDpiTranslator.MessageWriteGroupName(0, fileConfigData.Number, groupConfigData.Number);
                        // Legacy names are space-padded to 16 characters before encoding; for
                        // example, "Speed" becomes 5 letters and 11 spaces. PadRight leaves longer
                        // names as they are.
                        msg.ServiceData = OtherEncoding.WestEurope.GetBytes(groupConfigData.Name.PadRight(16, ' '));
                    }
                    msgList.Add(msg);
                    for (int paramRefNum = 0; paramRefNum < groupConfigData.Elements.Count; paramRefNum++)
                    {
                        // Reference attributes are numbered from 1, so list index 0 goes to
                        // reference 1, index 1 to reference 2, and so on.
                        msg = DsiFileGroupsDpiTranslator.GetParameterReferenceMessage(0, fileConfigData.Number, groupConfigData.Number, (ushort) (paramRefNum + 1), MessagePriority.BackgroundLowBandwidth);
                        msg.ServiceType = (DpiService)DpiServiceEx.SetMultipleAttributesSingle;
                        // The 4-byte payload carries the 16-bit reference number in its first two
                        // bytes, in machine byte order; the last two bytes stay zero.
                        msg.ServiceData = new byte[4];
                        BitConverter.GetBytes(groupConfigData.Elements[paramRefNum]).CopyTo(msg.ServiceData, 0);
                        msgList.Add(msg);
                    }
                }
            }
            return msgList;
        }

        /// <summary>
        /// Rebuilds FileData from parsed configuration data. Attribute 1 of an instance is the
        /// group name, attributes above 6 are reference numbers, and attributes 2 to 6 are ignored.
        /// </summary>
        public void Load(DpiConfigParsedData data, List<CipMessage> cipMessages)
        {
            FileData = new SortedList<ushort, DsiFileConfigData>();
            var messages = data.GetAllNormalData(ObjectClasses.FileGroupObjectClassNumber);
            var paramRefDict = new Dictionary<ushort, List<ushort>>();
            foreach (var message in messages)
            {
                if(message.Location.AttributeNumber == 1)
                {
                    // The legacy name is decoded as stored, without trimming.
                    GetGroup(message.Location).Name = OtherEncoding.WestEurope.GetString(message.Data.ToArray());
                }
                else
                {
                    if(message.Location.AttributeNumber > 6)
                    {
                        List<ushort> list;
                        // References are collected per instance number in the order the messages
                        // arrive, so that order becomes the reference order.
                        if(!paramRefDict.TryGetValue(message.Location.InstanceNumber, out list))
                        {
                            list = new List<ushort>();
                            paramRefDict.Add(message.Location.InstanceNumber, list);
                        }
                        // Only the first two bytes of the data are read as the reference number.
                        list.Add(BitConverter.ToUInt16(message.Data.ToArray(), 0));
                    }
                }
            }
            // The international class is read second, so a name found there overwrites a legacy
            // name for the same instance, and its references append to the same per-instance list.
            messages = data.GetAllNormalData(ObjectClasses.InternationalFileGroupObjectClassNumber);
            foreach (var message in messages)
            {
                if(message.Location.AttributeNumber == 1)
                {
                    int position = 0;
                    string name = null;
                    // A name that cannot be decoded leaves the group's name untouched.
                    if(DpiMessage.TryGetStringN(message.Data.ToArray(), ref position, out name))
                    {
                        GetGroup(message.Location).Name = name;
                    }
                }
                else
                {
                    if(message.Location.AttributeNumber > 6)
                    {
                        List<ushort> list;
                        if(!paramRefDict.TryGetValue(message.Location.InstanceNumber, out list))
                        {
                            list = new List<ushort>();
                            paramRefDict.Add(message.Location.InstanceNumber, list);
                        }
                        list.Add(BitConverter.ToUInt16(message.Data.ToArray(), 0));
                    }
                }
            }
            // Lists are assigned only after both classes are read, so each group gets the combined
            // list; groups without reference attributes keep the empty list GetGroup created.
            foreach (var keyValuePair in paramRefDict)
            {
                GetGroup(new DpiConfigId(0, keyValuePair.Key, 0)).Elements = keyValuePair.Value;
            }
        }

        /// <summary>
        /// Splits a DPI instance number into file and group numbers and creates both entries on
        /// first use; for example, instance 0x0203 gives file 2, group 3.
        /// </summary>
        private DsiGroupConfigData GetGroup(DpiConfigId dpiConfigId)
        {
            // Everything above the low 8 bits is the file number, so group numbers range from 0 to
            // 255.
            ushort fileNumber = (ushort)(dpiConfigId.InstanceNumber >> 8);
            ushort groupNumber = (ushort)(dpiConfigId.InstanceNumber & 0xff);
            DsiFileConfigData fileConfigData;
            if(!FileData.TryGetValue(fileNumber, out fileConfigData))
            {
                fileConfigData = new DsiFileConfigData();
                fileConfigData.Number = fileNumber;
                fileConfigData.GroupData = new SortedList<ushort, DsiGroupConfigData>();
                FileData.Add(fileNumber, fileConfigData);
            }
            DsiGroupConfigData groupConfigData;
            if(!fileConfigData.GroupData.TryGetValue(groupNumber, out groupConfigData))
            {
                groupConfigData = new DsiGroupConfigData();
                groupConfigData.Number = groupNumber;
                groupConfigData.Elements = new List<ushort>();
                fileConfigData.GroupData.Add(groupNumber, groupConfigData);
            }
            return groupConfigData;
        }

        /// <summary>
        /// Builds a single file numbered 1 from the USB custom groups. If the module has no
        /// file-group data or no file 1, FileData stays empty.
        /// </summary>
        public void Load(UsbAppFileModule data, Module module)
        {
            FileData = new SortedList<ushort, DsiFileConfigData>();
            byte fileNum = 1;
            var fileConfigData = new DsiFileConfigData { Number = fileNum, GroupData = new SortedList<ushort, DsiGroupConfigData>() };
            DsiGroupConfigData tempGroupConfigData;
            var groupsCfgDataList = new List<DsiGroupConfigData>();
            foreach (var item in data.CustomGroups)
            {
                tempGroupConfigData = new DsiGroupConfigData {Number = item.Key, Name = item.Value.Name};
                tempGroupConfigData.Elements = new List<ushort>();
                // Elements go into a new list, so the store holds a list of its own.
                foreach (var eleIndex in item.Value.Elements)
                {
                    tempGroupConfigData.Elements.Add(eleIndex);
                }
                groupsCfgDataList.Add(tempGroupConfigData);
            }
            IDsiFileGroups fileGroupsData;
            if(module.Data_TryGetValue(out fileGroupsData))
            {
                IDsiFile file;
                if (fileGroupsData.Files.TryGetValue(1, out file))
                {
                    // USB groups are matched in order to the device's erasable groups in file 1
                    // and take those groups' numbers; any left over keep their USB keys, and one
                    // whose key a matched group took is dropped.
                    int index = 0;
                    // Example: with three USB groups and erasable device groups 4 and 5, the first
                    // two USB groups become 4 and 5 and the third keeps its USB key, say 3; had
                    // that key been 4, the group would be dropped.
                    foreach (var cGroup in file.Groups.Values)
                    {
                        // Stops once every USB group has a number, so extra erasable device groups
                        // are left unmatched.
                        if (index == groupsCfgDataList.Count)
                            break;
                        if (cGroup.Descriptor.HasBit(DpiFileGroupDescriptor.Erasable))
                        {
                            groupsCfgDataList[index].Number = cGroup.Number;
                            index++;
                        }
                    }
                    foreach (var item in groupsCfgDataList)
                        if (!fileConfigData.GroupData.ContainsKey(item.Number))
                            fileConfigData.GroupData.Add(item.Number, item);
                    // Added even when there were no USB groups, which gives file 1 with an empty
                    // group list.
                    FileData.Add(fileNum, fileConfigData);
                }
            }
        }

        /// <summary>
        /// Appends every stored group across all files to the USB custom groups under new keys 1,
        /// 2, 3 and so on, in file-then-group order; the stored file and group numbers are not
        /// carried over.
        /// </summary>
        public void Save(UsbAppFileModule data)
        {
            byte groupCounter = 1;
            UsbAppFileCustomGroup usbCustomGroup;
            foreach (var fileData in this.FileData)
            {
                foreach (var groupConfigData in fileData.Value.GroupData)
                {
                    usbCustomGroup = new UsbAppFileCustomGroup();
                    usbCustomGroup.Name = groupConfigData.Value.Name;
                    foreach (var ele in groupConfigData.Value.Elements)
                    {
                        // The first zero ends the group's list and later entries are dropped; for
                        // example, elements 5, 9, 0, 7 give 5 and 9.
                        if (ele == 0)
                            break;
                        usbCustomGroup.Elements.Add(ele);
                    }
                    data.CustomGroups.Add(groupCounter, usbCustomGroup);
                    groupCounter++;
                }
            }
        }

        #endregion
    }
}
