/*
 * Reads and writes .pf5 files as XML with a Node root that holds optional Drive and Peripheral
 * elements. Each of these carries ID attributes and optional Parameters, CustomGroups and
 * DlxMessages sections. Export asks the node to save its configuration, turns the module stores
 * into a UsbAppFileData through the INodeStore52xUsbApp header, and lets each module data store
 * add its values through SaveModule before serializing. Import parses the XML into UsbAppFileData,
 * and CreateNode gets a matching node from ObjectCatalog. CreateNode then loads node-level config
 * first and per-port module data second. UsbAppFileConnection reuses the internal static
 * LoadFileInfo and CreateNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI._520Usb;
using BRIROTO.StdDrive.DSI._520UsbApp;
using ElnoVan;
using System.Xml;
using System.IO;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DSI._750.DsiDrive.GeneralPm;
using BRIROTO.DataModel.UseFile;

namespace BRIROTO.StdDrive.StdDriveConnections
{
    public class UsbAppFileImportExport : FileImportExport
    {
        public override Guid PrimaryConnectionType
        {
            // A fixed constant, so every instance reports the same type Guid.
            get { return new Guid("598EB152-DBC8-42A4-A92E-7996327A73B3"); }
        }

        protected override InitialIdCreator CloneWithoutData()
        {
            return new UsbAppFileImportExport();
        }

        public override string ImportFileExtension
        {
            get { return ".pf5"; }
        }

        public override string ImportFileExtensionDescription
        {
            get { return My.Resources.Resources.UsbApp520FileDesc; }
        }

        public override string ExportFileExtension
        {
            get { return ".pf5"; }
        }

        public override string ExportFileExtensionDescription
        {
            get { return My.Resources.Resources.UsbApp520FileDesc; }
        }
        public override NodeCompatibility CanExport(Module module)
        {
            return IsCompatibleModule(module, true);
        }

        public override NodeCompatibility CanImportTo(Module module)
        {
            // With no target module, importing can only produce a new node.
            if (module.IsNull())
            {
                return NodeCompatibility.CompatibleNewNode;
            }
            return IsCompatibleModule(module, true);
        }

        /// <summary>
        /// Accepts only modules with a DsiId on a PF52x IDsiNode. When allowPeripheral is true, the
        /// primary module or a module on the Virtual port gives CompatibleExisting, and any other
        /// port gives CompatibleNewNode. For example, a non-primary module where GetPort returns 2
        /// falls through to CompatibleExisting, while one on port 1 returns CompatibleNewNode.
        /// </summary>
        private NodeCompatibility IsCompatibleModule(Module module, bool allowPeripheral)
        {
            DsiId dsiModuleId = module.ModuleID as DsiId;
            if (dsiModuleId.IsNull())
            {
                return NodeCompatibility.Incompatible;
            }
            IDsiNode dsiNode = module.Node as IDsiNode;
            if (dsiNode.IsNull())
            {
                return NodeCompatibility.Incompatible;
            }
            if (!dsiNode.IsPf52x)
            {
                return NodeCompatibility.Incompatible;
            }
            if (allowPeripheral)
            {
                if (!dsiNode.PrimaryModule.RefEquals(module) && dsiNode.GetPort(module) != (byte)PortType.Virtual)
                {
                    return NodeCompatibility.CompatibleNewNode;
                }
            }
            else
            {
                if (!dsiNode.PrimaryModule.RefEquals(module))
                {
                    return NodeCompatibility.Incompatible;
                }
            }
            return NodeCompatibility.CompatibleExisting;
        }

        public override ResultInfo Export(Module module, NodeCompatibility exportType, string filePath)
        {
            FileInfo info = new FileInfo(filePath);

            // Saves only non-module data at node level. The per-module values are gathered
            // afterwards by SaveModule.
            MelvizaNodeStoreSection node = module.Node.SaveConfigData(SaveConfigOptions.NonModuleData);
            INodeStore52xUsbApp nodeStore = node.Header as INodeStore52xUsbApp;
            // A node whose header is not a 52x USB app store cannot be written in this format, so
            // the export is reported as canceled rather than failed.
            if (nodeStore.IsNull())
            {
                return ResultInfo.GetCanceledResult();
            }

            // SaveModules decides which of Drive and Peripheral exist. Only those that are not
            // null are filled and written below.
            UsbAppFileData data = nodeStore.SaveModules(node.Modules);
            ResultInfo result;

            if (data.Drive.IsNotNull())
            {
                Module tmpModule = module.Node.PrimaryModule;
                // The Drive section is always filled from the node's primary module, whichever
                // module was passed in.
                result = SaveModule(tmpModule, data.Drive);
                if (!result.IsSuccess)
                {
                    return result;
                }
            }

            if (data.Peripheral.IsNotNull())
            {
                // The Peripheral section is filled from the module on the Virtual port (2),
                // matching the port CreateNode loads it back into.
                Module tmpModule = ((IDsiNode)module.Node).Ports[(byte)PortType.Virtual];
                result = SaveModule(tmpModule, data.Peripheral);
                if (!result.IsSuccess)
                {
                    return result;
                }
            }

            // All module data is gathered before the file is touched, so an early return leaves
            // any existing file unchanged.
            if (!info.Directory.Exists)
            {
                info.Directory.Create();
            }
            // FileMode.Create truncates an existing file. Exceptions from file access are not
            // caught here and reach the caller.
            using (FileStream stream = info.Open(FileMode.Create, FileAccess.Write))
            {
                SaveFileInfo(data, stream);
            }

            return ResultInfo.GetSuccessResult();
        }

        public override ResponseMessage<INode> Import(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return new ResponseMessage<INode>(
                        new ResultInfo(
                            new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.FileNotExist, filePath))));
                }

                UsbAppFileData data;
                // FileShare.ReadWrite lets the file be read even while other handles with write
                // access are open. The stream is closed before the node is built.
                using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (ReferenceEquals(stream, null))
                    {
                        return new ResponseMessage<INode>(
                            new ResultInfo(
                                new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.CannotOpenFile, filePath))));
                    }

                    data = LoadFileInfo(stream);
                }

                // Building the node needs only the parsed data, not the file.
                var node = CreateNode(data);
                return node;
            }
            catch (Exception ex)
            {
                // Any exception, including XML parse errors and the format errors thrown by the
                // Load helpers, becomes an error response instead of propagating.
                return new ResponseMessage<INode>(new ExceptionResult(ex));
            }
        }

        internal static UsbAppFileData LoadFileInfo(Stream stream)
        {
            UsbAppFileData data = new UsbAppFileData();
            // A null XmlResolver stops the document from fetching any external resources it
            // references.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            try
            {
                doc.Load(stream);
            }
            catch
            {
                // Some files fail to load directly from the stream; retry by
                // reading the whole stream as text, detecting its encoding.
                stream.Position = 0;
                // The second argument makes StreamReader detect the encoding from a byte order
                // mark. Without one, it reads the text as UTF-8.
                StreamReader reader = new StreamReader(stream, true);
                string text = reader.ReadToEnd();

                // A failure here is not caught and reaches the caller's catch.
                doc.Load(new StringReader(text));
            }

            // Returns the first child element named Node. A document with another root leaves this
            // null, and the next line then throws.
            XmlNode root = doc["Node"];
            XmlNode drive = root["Drive"];
            // A missing Drive or Peripheral element leaves that property null, which CreateNode
            // and Export both handle.
            if (drive.IsNotNull())
            {
                data.Drive = LoadPort(drive);
            }
            XmlNode peripheral = root["Peripheral"];
            if (peripheral.IsNotNull())
            {
                data.Peripheral = LoadPort(peripheral);
            }
            return data;
        }

        private static void SaveFileInfo(UsbAppFileData data, Stream stream)
        {
            // CloseOutput is false so writer.Close leaves the caller's stream open for its own
            // using block. Entitize writes line breaks in text as character references so they
            // read back unchanged.
            System.Xml.XmlWriter writer = XmlWriter.Create(
               stream, new XmlWriterSettings { CloseOutput = false, Encoding = Encoding.UTF8, OmitXmlDeclaration = false, NewLineHandling = NewLineHandling.Entitize, Indent = true });
            writer.WriteStartDocument();
            writer.WriteStartElement("Node");

            // Drive is always written before Peripheral. LoadFileInfo finds each by name, so the
            // order is not needed when reading.
            if (data.Drive.IsNotNull())
            {
                writer.WriteStartElement("Drive");
                SavePort(data.Drive, writer);
                writer.WriteEndElement();
            }

            if (data.Peripheral.IsNotNull())
            {
                writer.WriteStartElement("Peripheral");
                SavePort(data.Peripheral, writer);
                writer.WriteEndElement();
            }

            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();
        }

        private static void SavePort(UsbAppFileModule usbAppFileModule, XmlWriter writer)
        {
            // Attributes must be written before any child element of the current element, so the
            // ID goes first. Brand is written as its integer value, and LoadId reads it back as a
            // byte.
            writer.WriteAttributeString("Brand", ((int)usbAppFileModule.ID.BrandCode).ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Family", usbAppFileModule.ID.FamilyCode.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Config", usbAppFileModule.ID.ConfigCode.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteAttributeString("MajorRev", usbAppFileModule.ID.Version.Major.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteAttributeString("MinorRev", usbAppFileModule.ID.Version.Minor.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Empty collections produce no element at all. LoadPort then leaves the matching
            // collection empty, so a round trip keeps it empty.
            if (usbAppFileModule.ParameterData.Count > 0)
            {
                SaveParameters(usbAppFileModule.ParameterData, writer);
            }
            if (usbAppFileModule.CustomGroups.Count > 0)
            {
                SaveCustomGroups(usbAppFileModule.CustomGroups, writer);
            }
            if (usbAppFileModule.DeviceLogixMessages.Count > 0)
            {
                SaveDlxMessages(usbAppFileModule.DeviceLogixMessages, writer);
            }
        }

        /// <summary>
        /// Writes each message as one text node of two-digit uppercase hex per byte. For example,
        /// bytes 0x0A, 0xFF become "0AFF", which LoadDlxMessages splits back into pairs.
        /// </summary>
        private static void SaveDlxMessages(List<List<byte>> list, XmlWriter writer)
        {
            writer.WriteStartElement("DlxMessages");

            foreach (List<byte> dlxMessage in list)
            {
                writer.WriteStartElement("DlxMessage");
                foreach (byte by in dlxMessage)
                {
                    writer.WriteString(by.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void SaveParameters(SortedList<ushort, ushort> parameters, XmlWriter writer)
        {
            writer.WriteStartElement("Parameters");

            // SortedList enumerates in ascending instance order, so parameters are written sorted.
            // For example, instance 5 with value 300 becomes a Parameter element with Instance="5"
            // and text 300.
            foreach (KeyValuePair<ushort, ushort> kvp in parameters)
            {
                writer.WriteStartElement("Parameter");
                writer.WriteAttributeString("Instance", kvp.Key.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteString(kvp.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        private static void SaveCustomGroups(SortedList<byte, UsbAppFileCustomGroup> groups, XmlWriter writer)
        {
            writer.WriteStartElement("CustomGroups");

            foreach (KeyValuePair<byte, UsbAppFileCustomGroup> group in groups)
            {
                // Each group is written as an Instance attribute, a Name child, then one Element
                // child per entry, in list order.
                writer.WriteStartElement("CustomGroup");
                writer.WriteAttributeString("Instance", group.Key.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteStartElement("Name");
                writer.WriteString(group.Value.Name);
                writer.WriteEndElement();
                foreach (ushort element in group.Value.Elements)
                {
                    writer.WriteStartElement("Element");
                    writer.WriteString(element.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        internal static UsbAppFileModule LoadPort(XmlNode node)
        {
            UsbAppFileModule module = new UsbAppFileModule();
            // The five ID attributes are required. LoadId throws if any is missing or cannot be
            // parsed.
            module.ID = LoadId(node);

            // Child element names other than the three handled ones are ignored. A repeated
            // section adds to the same collection rather than replacing it.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Parameters":
                        {
                            LoadParameters(childNode, module.ParameterData);
                        }
                        break;

                    case "CustomGroups":
                        {
                            LoadCustomGroups(childNode, module.CustomGroups);
                        }
                        break;

                    case "DlxMessages":
                        {
                            LoadDlxMessages(childNode, module.DeviceLogixMessages);
                        }
                        break;

                    default:
                        {
                            // no action, just continue
                        }
                        break;
                }
            }
            return module;
        }

        private static void LoadDlxMessages(XmlNode childNode, List<List<byte>> list)
        {
            foreach (XmlNode msg in childNode.ChildNodes)
            {
                if (msg.Name == "DlxMessage")
                {
                    string text = msg.InnerText;
                    // Two hex characters make one byte, so an odd length cannot be split. For
                    // example, "0AF" throws, while "0AFF" gives [0x0A, 0xFF] and an empty message
                    // adds an empty list.
                    if (text.Length % 2 != 0)
                    {
                        throw new Exception("Odd message lenth - half a byte");
                    }
                    List<byte> bytes = new List<byte>();
                    byte tmpB;
                    for (int index = 0; index < text.Length; index += 2)
                    {
                        if (!Math2.TryParseHex(text.Substring(index, 2), out tmpB))
                        {
                            throw new Exception("Unable to parse DlxMessage as bytes: " + text);
                        }
                        bytes.Add(tmpB);
                    }
                    list.Add(bytes);
                }
            }
        }

        /// <summary>
        /// Child nodes not named Parameter are skipped. A repeated instance overwrites the earlier
        /// value through the indexer, so the last one in the file wins.
        /// </summary>
        internal static void LoadParameters(XmlNode paramNode, SortedList<ushort, ushort> paramData)
        {
            ushort instance;
            ushort value;
            foreach (XmlNode node in paramNode.ChildNodes)
            {
                if (node.Name == "Parameter")
                {
                    if (!Math2.TryParseInteger(node.Attributes["Instance"].Value, out instance))
                    {
                        throw new Exception("Unable to parse parameter instance");
                    }
                    if (!Math2.TryParseInteger(node.InnerText, out value))
                    {
                        throw new Exception("Unable to parse parameter value");
                    }
                    paramData[instance] = value;
                }
            }
        }

        private static void LoadCustomGroups(XmlNode groupNode, SortedList<byte, UsbAppFileCustomGroup> groupData)
        {
            // Enumerating the XmlNode itself visits its child nodes.
            foreach (XmlNode node in groupNode)
            {
                if (node.Name == "CustomGroup")
                {
                    byte instance;
                    if (!Math2.TryParseInteger(node.Attributes["Instance"].Value, out instance))
                    {
                        throw new Exception("Unable to parse group instance");
                    }
                    UsbAppFileCustomGroup group = new UsbAppFileCustomGroup();
                    foreach (XmlNode innerNode in node)
                    {
                        if (innerNode.Name == "Name")
                        {
                            // The name is trimmed with TrimNullWhite. Without a Name child, the
                            // group keeps whatever default UsbAppFileCustomGroup sets.
                            group.Name = innerNode.InnerText.TrimNullWhite();
                        }
                        else if (innerNode.Name == "Element")
                        {
                            ushort element;
                            if (!Math2.TryParseInteger(innerNode.InnerText, out element))
                            {
                                throw new Exception("Unable to parse parameter value");
                            }
                            group.Elements.Add(element);
                        }
                    }
                    // A duplicate group instance replaces the earlier group entirely.
                    groupData[instance] = group;
                }
            }
        }

        internal static DsiId LoadId(XmlNode xmlElement)
        {
            byte brandCode;
            if (!Math2.TryParseInteger(xmlElement.Attributes["Brand"].Value, out brandCode))
            {
                throw new Exception("Unable to parse brand");
            }
            ushort family;
            if (!Math2.TryParseInteger(xmlElement.Attributes["Family"].Value, out family))
            {
                throw new Exception("Unable to parse family");
            }
            ushort config;
            if (!Math2.TryParseInteger(xmlElement.Attributes["Config"].Value, out config))
            {
                throw new Exception("Unable to parse config");
            }
            ushort major;
            if (!Math2.TryParseInteger(xmlElement.Attributes["MajorRev"].Value, out major))
            {
                throw new Exception("Unable to parse major rev");
            }
            ushort minor;
            if (!Math2.TryParseInteger(xmlElement.Attributes["MinorRev"].Value, out minor))
            {
                throw new Exception("Unable to parse minor rev");
            }
            // The brand byte is cast directly to RaStdDrvBrandCode, and the version is built from
            // major and minor only.
            return new DsiId(new Version(major, minor), (RaStdDrvBrandCode)brandCode, family, config);
        }

        internal static ResponseMessage<INode> CreateNode(UsbAppFileData data)
        {
            // The node type is chosen from the Drive ID when present, otherwise from the
            // Peripheral ID. If both are null, reading ID throws.
            UsbAppFileModule firstModule = data.Drive;
            if (firstModule.IsNull())
            {
                firstModule = data.Peripheral;
            }
            // A failed catalog lookup is passed back as the result without building anything.
            ResponseMessage<Node> response = ObjectCatalog.GetNode(firstModule.ID);
            if (!response.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<INode>(response);
            }

            DsiNode node = (DsiNode)response.ResponseData;
            MelvizaNodeStoreSection nodeData = new MelvizaNodeStoreSection();
            // A fresh config object from the node serves as the header, and it must implement
            // INodeStore52xUsbApp for the cast below.
            nodeData.Header = node.GetNewConfigObj();
            var nodeStore = (INodeStore52xUsbApp)nodeData.Header;
            IList<MelvizaModuleStoreSection> modStores;
            nodeStore.LoadModules(data, out modStores);

            // The header is stamped with the ID parts of the module that chose the node type,
            // marked as Version1, before the node loads it.
            nodeData.Header.ModuleID = new UnknownId(firstModule.ID.AllIdParts);
            nodeData.Header.SavedVersion = DsiModuleData.Version1;
            foreach (MelvizaModuleStoreSection modStore in modStores)
            {
                nodeData.Modules.Add(modStore);
            }

            // Node-level data is loaded before the ports are filled, because the per-port modules
            // read below come from node.Ports after this load.
            ResultInfo result = node.LoadConfigData(nodeData, LoadConfigOptions.NodeIsAlreadyCreated);
            if (!result.IsSuccess)
            {
                return new ResponseMessage<INode>(result);
            }

            Module module;
            if (node.Ports.TryGetValue(0, out module))
            {
                module = node.Ports[0];
                // Port 0 receives the Drive section.
                result = LoadModule(module, data.Drive);
                if (!result.IsSuccess)
                {
                    return new ResponseMessage<INode>(result);
                }
            }
            if (node.Ports.TryGetValue((byte)PortType.Virtual, out module))
            {
                // The Virtual port (2) receives the Peripheral section, mirroring where Export
                // reads it from.
                result = LoadModule(module, data.Peripheral);
                if (!result.IsSuccess)
                {
                    return new ResponseMessage<INode>(result);
                }
            }

            return new ResponseMessage<INode>(node, DateTime.UtcNow);
        }

        /// <summary>
        /// Builds a module store from scratch for this module. Only data objects whose new config
        /// object implements IModuleDataStore52xUsbApp are filled from the file module. Each is
        /// stamped with the data Guid, the module ID and Version2_PF520 and keyed by Guid. Any
        /// other data object is left out of the store passed to LoadConfigData.
        /// </summary>
        private static ResultInfo LoadModule(Module module, UsbAppFileModule usbAppFileModule)
        {
            List<IConfigModuleData> modDatas;
            module.Data_GetAllOfInterface(out modDatas);
            MelvizaModuleStoreSection mss = new MelvizaModuleStoreSection();

            foreach (IConfigModuleData modData in modDatas)
            {
                var modDataConfig = modData.GetNewConfigObj();
                var modDataCfg = modDataConfig as IModuleDataStore52xUsbApp;
                if (!modDataCfg.IsNull())
                {
                    modDataCfg.Load(usbAppFileModule, module);
                    modDataConfig.DataGuid = modData.DataGuid;
                    modDataConfig.ModuleID = new UnknownId(module.ModuleID.AllIdParts);
                    modDataConfig.SavedVersion = DsiModuleData.Version2_PF520;
                    mss.ModuleData.Add(modData.DataGuid, modDataConfig);
                }
            }

            // ModuleIsAlreadyCreated tells the module to apply the data to itself as it exists,
            // without recreating it.
            module.LoadConfigData(mss, LoadConfigOptions.ModuleIsAlreadyCreated);
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Lets every module data object that saves to an IModuleDataStore52xUsbApp write its part
        /// into the same UsbAppFileModule. One file section can therefore collect values from
        /// several data objects, and others contribute nothing.
        /// </summary>
        private static ResultInfo SaveModule(Module module, UsbAppFileModule usbAppFileModule)
        {
            List<IConfigModuleData> modDatas;
            module.Data_GetAllOfInterface(out modDatas);
            foreach (IConfigModuleData modData in modDatas)
            {
                var mdStore = modData.SaveConfigData(SaveConfigOptions.Full);
                var dsiModule = mdStore as IModuleDataStore52xUsbApp;
                if (!dsiModule.IsNull())
                {
                    dsiModule.Save(usbAppFileModule);
                }
            }
            return ResultInfo.GetSuccessResult();
        }
    }
}
