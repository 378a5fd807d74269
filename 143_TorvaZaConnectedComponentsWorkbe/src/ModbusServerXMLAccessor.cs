/*
 * Reads, rewrites and compares a Modbus server mapping XML file: a modbusServer root with a
 * Version attribute, one modbusRegister per register type, and mapping children carrying variable,
 * parent, dataType, address, an optional va and an MBVarInfo child that may nest array bounds.
 * LoadMappingTable goes through LoadModbusXmlFile, which also records the file version, and then,
 * per node, through LoadVarTypeInfo and the array readers. Writing runs InitRootElement, the
 * Generate methods and SaveTo, using the same names the readers look for. UpdateVA and ClearVA
 * edit va attributes in the held DOM and save it. The static CompareMBConfig compares two files
 * through separate instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection; //To get class name for logging
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;

using TorvaZa.ConnectedComponentsWorkbench;
using TorvaZa.ConnectedComponentsWorkbench.BridgedObjects;
using TorvaZa.ConnectedComponentsWorkbench.Controller;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Model;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using ZalveLia.Acf; // For AcfElement related objects
using ZalveLia.Acf.Control;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Each instance is bound to one file name and holds at most one DOM of that file. Loading
    /// replaces the DOM, InitRootElement replaces it with an empty root, and every save writes it
    /// back to the same file.
    /// </summary>
    public class ModbusServerXMLAccessor
    {
        #region Constants

        /// <summary>
        /// Root element name of modbus configuration file
        /// </summary>
        public const string MODBUS_SERVER_ELEMENT = @"modbusServer";

        /// <summary>
        /// Version attribute name of modbus configuration file
        /// </summary>
        public const string MODBUS_VERSION_ATTR = @"Version";

        /// <summary>
        /// Register element name of modbus configuration file
        /// </summary>
        public const string MODBUS_REGISTER_ELEMENT = @"modbusRegister";

        /// <summary>
        /// register name attribute element of modbus configuration file
        /// </summary>
        public const string MODBUS_REGISTER_NAME_ATTR = @"name";

        /// <summary>
        /// mapping entry element name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_ELEMENT = @"mapping";

        /// <summary>
        /// variable attribute name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_VAR_ATTR = @"variable";

        /// <summary>
        /// parent struct attribute  name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_PARENT_ATTR = @"parent";

        /// <summary>
        /// address attribute name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_ADDRESS_ATTR = @"address";

        /// <summary>
        /// va attribute name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_VA_ATTR = @"va";

        /// <summary>
        /// "unknow" GUID of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_UNKNOWN_PARENT = @"{F3C5471C-AF56-4a82-B3F2-867780634428}";

        /// <summary>
        /// data type attribute name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_DATATYPE_ATTR = @"dataType";

        /// <summary>
        /// MBVarInfo element name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_DATATYPE_ELEMENT = @"MBVarInfo";

        /// <summary>
        /// Element data type name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_ELEMTYPE_ATTR = @"ElemType";

        /// <summary>
        /// Subelement data type name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_SUBELEMTYPE_ATTR = @"SubElemType";

        /// <summary>
        /// Size attribute name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_DATASIZE_ATTR = @"DataTypeSize";

        /// <summary>
        /// Array dimension element name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_ARRAYDIMENSION_ATTR = @"ArrayDimension";

        /// <summary>
        /// Array Dimension Attr name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_ARRAYTYPE_ELEMENT = @"MBArrayInfo";

        /// <summary>
        /// Array DimensionInfo element name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_ARRAYDIMENSIONINFO_ELEMENT = @"MBArrayDimensionInfo";

        /// <summary>
        /// Index attribute name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_ARRAYDIMENSIONINDEX_ATTR = @"Index";

        /// <summary>
        /// Array dimension upper value attr name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_ARRAYDIMENSIONUPPER_ATTR = @"Upper";

        /// <summary>
        /// Array dimension lower value attr name of modbus configuration file
        /// </summary>
        public const string MODBUS_MAPPING_ARRAYDIMENSIONLOWER_ATTR = @"Lower";

        /// <summary>
        /// Version 1.0 string
        /// </summary>
        public const string MODBUS_MAPPING_VERSION_1 = @"1.0";

        /// <summary>
        /// Version 2.0 string
        /// </summary>
        public const string MODBUS_MAPPING_VERSION_2 = @"2.0";

        #endregion

        #region Private Data Members
        /// <summary>
        /// Shared by all instances and created on first use through the Logger property.
        /// </summary>
        private static CCWLogger logger;
        /// <summary>
        /// The DOM being read or edited. It is null until a load succeeds or InitRootElement runs,
        /// and each of those replaces it rather than merging into it.
        /// </summary>
        private XmlDocument XmlDocument;

        #endregion

        #region Private Properties
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // Inside this getter, GetCurrentMethod returns the property accessor, so
                    // DeclaringType is this class and the logger is named after it.
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        /// <summary>
        /// Set only by the constructor; every load and save in this class uses it.
        /// </summary>
        private string MappingFileName { get; set; }
        /// <summary>
        /// Starts as 2.0 and is overwritten by each successful LoadModbusXmlFile.
        /// IsVarTypeInfoSupported reads it to decide whether MBVarInfo children are parsed.
        /// </summary>
        private Version MBConfigXmlVersion {get; set;}

        /// <summary>
        /// Gives the comparison code a LINQ to XML view of the held DOM. If no DOM is held it loads
        /// the file first, and it returns null when that load fails. Each read builds a fresh
        /// XDocument copy, so changes made to the returned element reach neither XmlDocument nor
        /// the file.
        /// </summary>
        private XElement XmlElemRoot
        {
            get
            {
                if (this.XmlDocument == null)
                {
                    LoadModbusXmlFile(MappingFileName);
                }
                if (this.XmlDocument == null)
                {
                    return null;
                }
                XDocument xDoc = new XDocument();
                // Disposing the writer completes the XDocument, so Root is read only after the
                // using block ends.
                using (XmlWriter xWriter = xDoc.CreateWriter())
                {
                    this.XmlDocument.WriteTo(xWriter);
                }
                return xDoc.Root;
            }
        }
        #endregion
        #region Public Constructor

        /// <summary>
        /// Does not touch the file; nothing is read until a load method or XmlElemRoot runs.
        /// </summary>
        public ModbusServerXMLAccessor(string fileName)
        {
            MappingFileName = fileName;
            // With this default, an instance that has not yet loaded a file treats MBVarInfo as
            // supported.
            MBConfigXmlVersion = new Version(MODBUS_MAPPING_VERSION_2);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds one ModbusServerMapping for every child of every register node to mappingTable.
        /// Existing entries are kept, and the new ones are added after them. Returns false only
        /// when the file cannot be loaded. A file whose root is not named modbusServer gives true
        /// and adds nothing.
        /// </summary>
        public bool LoadMappingTable(SortableBindingList<ModbusServerMapping> mappingTable)
        {
            bool ret = true;
            // Always reloads, even when a DOM is already held, so unsaved edits in memory are
            // discarded and the version is read again.
            if (LoadModbusXmlFile(MappingFileName))
            {
                XmlNodeList registerNodes = GetModbusRegisterNodes();
                if (registerNodes != null)
                {
                    foreach (XmlNode node in registerNodes)
                    {
                        // Every child node of the register element is handed to LoadMappingNode;
                        // nothing filters them by the mapping element name.
                        XmlNodeList mappingNodes = node.ChildNodes;
                        if (mappingNodes.Count > 0)
                        {
                            foreach (XmlNode mappingNode in mappingNodes)
                            {
                                LoadMappingNode(mappingTable, mappingNode);
                            }
                        }
                    }
                }
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Replaces any held DOM with a bare modbusServer root marked Version 2.0 and writes it
        /// over the file. A save failure surfaces as the exception SaveTo throws again.
        /// </summary>
        public void CreateEmptyMBConfigFile()
        {
            InitRootElement();
            SaveTo(MappingFileName);
        }
        /// <summary>
        /// Rebuilds the whole document from mappingTable and overwrites the file, so mappings
        /// absent from the list are dropped from the file. A null list makes element generation
        /// fail, and the method logs and returns false. Exceptions from writing the file propagate
        /// from SaveTo.
        /// </summary>
        public bool WriteMappingTableToFile(List<ModbusServerMapping> mappingTable)
        {
            bool ret = true;

            // InitRootElement must run first, because GenerateModbusXmlRegisterElements appends to
            // the DocumentElement it creates.
            if (InitRootElement())
            {
                if (GenerateModbusXmlRegisterElements(mappingTable))
                {
                    // From here the result depends only on SaveTo, which returns false for a null
                    // file name and throws on write errors.
                    ret = SaveTo(MappingFileName);
                }
                else
                {
                    ret = false;
                    Logger.ErrorFormat("Failed to save modbus mapping table to {0}: Error in generating XML elements", MappingFileName);
                }
            }
            else
            {
                ret = false;
                Logger.ErrorFormat("Failed to save modbus mapping table to {0}: Error in XML dom", MappingFileName);
            }

            return ret;
        }

        #region Static merhods used in sync
        /// <summary>
        /// Reports whether target is in step with src. A missing target gives false. A missing src
        /// with a target that MappingUtility.IsEmptyMBConfigFile judges empty gives true. Otherwise
        /// src must have been written strictly before target. Then every named register in src
        /// needs a same-named register in target with matching mapping entries, and target may not
        /// hold more registers than src. checkVA also requires each matched target mapping to carry
        /// a non-blank va.
        /// </summary>
        public static bool CompareMBConfig(string src, string target, bool checkVA)
        {
            bool ret = false;
            if (!File.Exists(target))
            {
                return false;
            }
            // File.GetLastWriteTime reports a missing file as a fixed earliest date, so a missing
            // src with a non-empty target passes the time check below and goes on to the load
            // step.
            if (!File.Exists(src) && MappingUtility.IsEmptyMBConfigFile(target))
            {
                ret = true;
            }
            else
            {
                ret = true;
                // Equal write times count as not in step, because the comparison is strict.
                if (File.GetLastWriteTime(src) < File.GetLastWriteTime(target))
                {
                    // Each file gets its own accessor so both DOMs can be held at once, and
                    // XmlElemRoot loads each one on demand.
                    ModbusServerXMLAccessor sourceAccessor = new ModbusServerXMLAccessor(src);
                    XElement srcElem = sourceAccessor.XmlElemRoot;
                    ModbusServerXMLAccessor targetAccessor = new ModbusServerXMLAccessor(target);
                    XElement destElem = targetAccessor.XmlElemRoot;

                    // A file that cannot be loaded fails the comparison.
                    if (srcElem == null || destElem == null)
                    {
                        return false;
                    }

                    IEnumerable<XElement> srcRegisterList = srcElem.Elements(MODBUS_REGISTER_ELEMENT);
                    IEnumerable<XElement> destRegisterList = destElem.Elements(MODBUS_REGISTER_ELEMENT);

                    // Everything below, including the register count check, runs only when src has
                    // at least one register element. With none, the result stays true.
                    if (srcRegisterList != null && srcRegisterList.Count() > 0)
                    {
                        foreach (XElement srcRegister in srcRegisterList)
                        {
                            XAttribute attr = srcRegister.Attribute(MODBUS_REGISTER_NAME_ATTR);
                            if (attr != null)
                            {
                                // Target registers are matched by the value of their name
                                // attribute. If target repeats a name, only the first such
                                // register is compared.
                                IEnumerable<XElement> srcRegisterElemList = destRegisterList.Where(elem => elem.Attribute(MODBUS_REGISTER_NAME_ATTR) != null && elem.Attribute(MODBUS_REGISTER_NAME_ATTR).Value == attr.Value);
                                if (srcRegisterElemList != null && srcRegisterElemList.Count() > 0)
                                {
                                    XElement destRegister = srcRegisterElemList.FirstOrDefault();
                                    // ret is reassigned for each register, so the loop stops at
                                    // the first mismatch, and when all match the last comparison
                                    // sets the result.
                                    ret = CompareRegisterNode(srcRegister, destRegister, checkVA);
                                    if (!ret)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    ret = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A src register without a name is skipped rather than counted as
                                // a mismatch, yet it still counts toward the register total used
                                // below.
                                Logger.Debug("Name attribute absent from <modbusRegister> node");
                            }
                        }
                        // Catches registers present only in target. For example, src with 2
                        // registers and target with 3, where both src registers matched, gives 2 <
                        // 3 and so false.
                        if (ret && srcRegisterList.Count() < destRegisterList.Count())
                        {
                            ret = false;
                        }
                    }
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Writes the VA of each matching table entry into the va attribute of the held DOM's
        /// mapping nodes, then saves the file. The file is loaded only when no DOM is held, so
        /// after WriteMappingTableToFile the DOM it just built is updated in place. Returns false
        /// when loading fails or mappingTable is null. When the root is not named modbusServer, it
        /// returns true without saving.
        /// </summary>
        public bool UpdateVA(IEnumerable<ModbusServerMapping> mappingTable)
        {
            bool ret = true;

            if (this.XmlDocument == null)
            {
                ret = LoadModbusXmlFile(MappingFileName);
            }
            // Checked after the load, so a null table still leaves the file loaded.
            if (mappingTable == null)
            {
                ret = false;
            }

            if (ret)
            {
                XmlNodeList registerNodeList = GetModbusRegisterNodes();
                if (registerNodeList != null)
                {
                    foreach (XmlNode node in registerNodeList)
                    {
                        XmlNodeList childNodeList = node.ChildNodes;
                        if (childNodeList != null)
                        {
                            foreach (XmlNode mappingNode in childNodeList)
                            {
                                XmlAttribute attrVar = mappingNode.Attributes[MODBUS_MAPPING_VAR_ATTR];
                                XmlAttribute attrParent = mappingNode.Attributes[MODBUS_MAPPING_PARENT_ATTR];
                                XmlAttribute attrDT = mappingNode.Attributes[MODBUS_MAPPING_DATATYPE_ATTR];
                                XmlAttribute attrVA = mappingNode.Attributes[MODBUS_MAPPING_VA_ATTR];
                                XmlAttribute attrAddr = mappingNode.Attributes[MODBUS_MAPPING_ADDRESS_ATTR];
                                // Every mapping node ends up with a va attribute, even one that
                                // matches no table entry; for such a node the attribute stays
                                // empty in the saved file.
                                if (attrVA == null)
                                {
                                    attrVA = XmlDocument.CreateAttribute(MODBUS_MAPPING_VA_ATTR);
                                    mappingNode.Attributes.Append(attrVA);
                                }

                                // Nodes lacking any of the four key attributes keep their va
                                // unchanged, apart from the attribute created above.
                                if ((attrVar != null) && (attrParent != null) && (attrAddr != null) && (attrDT != null))
                                {
                                    // A node matches an entry only when variable name, parent,
                                    // data type and Modbus address are all equal.
                                    ModbusServerMapping mapping = FindMappingItem(mappingTable,
                                        attrVar.Value,
                                        attrParent.Value,
                                        attrDT.Value,
                                        attrAddr.Value);
                                    if (mapping != null)
                                    {
                                        // Written as lowercase hexadecimal with a 0x prefix: a VA
                                        // of 4096 becomes "0x1000". The same format is used when
                                        // the file is written.
                                        attrVA.Value = string.Format("0x{0:x}", mapping.VA);
                                    }
                                }
                            }
                        }
                    }

                    ret = SaveTo(MappingFileName);
                }
            }

            return ret;
        }

        /// <summary>
        /// Blanks every existing va attribute in the held DOM, loading the file first if no DOM is
        /// held, and then saves. The attributes stay in place with empty values, and nodes without
        /// one get none. Returns false when the load or the save fails. When the root is not named
        /// modbusServer, it returns true without saving.
        /// </summary>
        public bool ClearVA()
        {
            bool ret = true;

            // make sure the modbus xml DOM exist
            if (this.XmlDocument == null)
            {
                ret = LoadModbusXmlFile(MappingFileName);
            }

            if (ret)
            {
                XmlNodeList registerNodeList = GetModbusRegisterNodes();
                if (registerNodeList != null)
                {
                    foreach (XmlNode node in registerNodeList)
                    {
                        XmlNodeList childNodeList = node.ChildNodes;
                        if (childNodeList != null)
                        {
                            foreach (XmlNode mappingNode in childNodeList)
                            {
                                XmlAttribute attrVA = mappingNode.Attributes[MODBUS_MAPPING_VA_ATTR];
                                if (attrVA != null)
                                {
                                    attrVA.Value = string.Empty;
                                }
                            }
                        }
                    }

                    ret = SaveTo(MappingFileName);
                }
            }

            return ret;
        }

        #endregion

        #region Private Methods

        #region Write modbus mapping table

        /// <summary>
        /// Replaces the held DOM with an empty modbusServer root carrying Version 2.0.
        /// MBConfigXmlVersion is left as it was.
        /// </summary>
        private bool InitRootElement()
        {
            bool ret = false;
            this.XmlDocument = new XmlDocument();
            if (XmlDocument != null)
            {
                // Produces <modbusServer Version="2.0"></modbusServer> from the constants.
                XmlDocument.LoadXml(String.Format("<{0} {1}=\"{2}\"></{0}>", MODBUS_SERVER_ELEMENT, MODBUS_VERSION_ATTR, MODBUS_MAPPING_VERSION_2));
                ret = true;
            }
            else
            {
                Logger.Error("Failed to create XmlDocument object");
            }

            return ret;
        }

        /// <summary>
        /// Adds one modbusRegister element under the root for each ModbusServerRegisterType value
        /// that has at least one mapping. Elements follow the order Enum.GetValues returns and are
        /// named by the value's ToString. Register types without mappings produce no element.
        /// Returns false when there is no DOM or the list is null.
        /// </summary>
        private bool GenerateModbusXmlRegisterElements(List<ModbusServerMapping> mappingTable)
        {
            if (XmlDocument == null || mappingTable == null)
            {
                return false;
            }

            bool ret = true;
            XmlElement xmlRoot = XmlDocument.DocumentElement;
            foreach (ModbusServerRegisterType type in Enum.GetValues(typeof(ModbusServerRegisterType)))
            {
                IEnumerable<ModbusServerMapping> registerMappingList = mappingTable.Where(g => g.RegisterType == type);
                if (registerMappingList.Count() > 0)
                {
                    XmlElement registerElem = XmlDocument.CreateElement(MODBUS_REGISTER_ELEMENT);
                    registerElem.SetAttribute(MODBUS_REGISTER_NAME_ATTR, type.ToString());
                    // The register element is attached before its mapping children are generated,
                    // and the mappings keep the list's order within their register.
                    xmlRoot.AppendChild(registerElem);
                    if (!GenerateModbusXmlMappingsElements(XmlDocument, registerMappingList, ref registerElem))
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Turns each mapping into a mapping element and appends it to root in list order. Each
        /// element gets variable, parent, dataType and address attributes, a va attribute when VA
        /// is non-zero, and an MBVarInfo child. The method returns true in every case.
        /// </summary>
        private bool GenerateModbusXmlMappingsElements(XmlDocument xmlDoc, IEnumerable<ModbusServerMapping> mappingTable, ref XmlElement root)
        {
            bool ret = true;

            foreach (ModbusServerMapping mapping in mappingTable)
            {
                XmlElement xel = xmlDoc.CreateElement(MODBUS_MAPPING_ELEMENT);
                xel.SetAttribute(MODBUS_MAPPING_VAR_ATTR, mapping.VariableName);
                xel.SetAttribute(MODBUS_MAPPING_PARENT_ATTR, mapping.ParentName);
                xel.SetAttribute(MODBUS_MAPPING_DATATYPE_ATTR, mapping.VariableDataType);
                xel.SetAttribute(MODBUS_MAPPING_ADDRESS_ATTR, mapping.ModbusAddress);
                // A zero VA is left out rather than written as 0x0; CompareMappingEntries treats a
                // missing va the same as a blank one.
                if (mapping.VA != 0x0)
                {
                    string vaString = string.Empty;
                    vaString = string.Format("0x{0:x}", mapping.VA);
                    xel.SetAttribute(MODBUS_MAPPING_VA_ATTR, vaString);
                }

                // Create <mapping> element's sub node <MBVarInfo>
                GenerateDataTypeElement(xmlDoc, mapping, xel);

                // The mapping element is attached only after its MBVarInfo child has been built.
                root.AppendChild(xel);
            }

            return ret;
        }

        /// <summary>
        /// Writes the held DOM to fileName. Returns false without writing when no DOM is held or
        /// fileName is null. An exception from the write is logged and thrown again, so callers see
        /// either a result or the exception.
        /// </summary>
        private bool SaveTo(string fileName)
        {
            bool ret = false;
            if (this.XmlDocument != null)
            {
                try
                {
                    if (fileName != null)
                    {
                        this.XmlDocument.Save(fileName);
                        ret = true;
                    }
                }
                catch (Exception e)
                {
                    Logger.ErrorFormat("Failed to save modbus mapping file {0}:\r\n{1}", fileName == null? string.Empty: fileName, e);
                    throw e;
                }
            }
            return ret;
        }
        #endregion

        #region Udpate VA

        /// <summary>
        /// SelectSingleNode on the document with the XPath modbusServer finds the root only if it
        /// has that name. Its ChildNodes are returned as they are, including any non-element nodes.
        /// Null means no DOM is held or the root has another name.
        /// </summary>
        private XmlNodeList GetModbusRegisterNodes()
        {
            XmlNodeList ret = null;
            if (this.XmlDocument != null)
            {
                XmlNode root = this.XmlDocument.SelectSingleNode(MODBUS_SERVER_ELEMENT);
                if (root != null)
                {
                    ret = root.ChildNodes;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the first entry whose four strings all equal the node's values, using
        /// case-sensitive ordinal equality. Returns null when none match or the table is null. When
        /// several entries share the key, the first in the table's order wins.
        /// </summary>
        private static ModbusServerMapping FindMappingItem(IEnumerable<ModbusServerMapping> mappingTable, string varName, string varParent, string varDataType, string mbAddr)
        {
            if (mappingTable == null)
            {
                return null;
            }
            IEnumerable<ModbusServerMapping> searchedNodeList = mappingTable.Where(mappingItem => ((mappingItem.VariableName == varName)
                && (mappingItem.ParentName == varParent) &&
                (mappingItem.VariableDataType == varDataType) &&
                (mappingItem.ModbusAddress == mbAddr)));

            if (searchedNodeList != null)
            {
                return searchedNodeList.FirstOrDefault();
            }
            return null;
        }

        #endregion

        #region Compare Modbus Mapping Items - static methods for Sync
        /// <summary>
        /// Compares two modbusRegister elements. Both must exist and carry equal name attributes,
        /// and then their mapping children are compared; anything else gives false.
        /// </summary>
        private static bool CompareRegisterNode(XElement src, XElement target, bool checkVA)
        {
            bool ret = false;
            if ((src != null) && (target != null))
            {
                XAttribute srcAttr = src.Attribute(MODBUS_REGISTER_NAME_ATTR);
                XAttribute destAttr = target.Attribute(MODBUS_REGISTER_NAME_ATTR);
                if ((srcAttr != null) && (destAttr != null) && (srcAttr.Value == destAttr.Value))
                {
                    // <mapping> elements in current loaded mapping table as source
                    IEnumerable<XElement> srcMappingList = src.Elements(MODBUS_MAPPING_ELEMENT);
                    // <mapping> elements in target modbus configuration file as destination
                    IEnumerable<XElement> destMappingList = target.Elements(MODBUS_MAPPING_ELEMENT);

                    ret = CompareMappingEntries(srcMappingList, destMappingList, checkVA);
                }
            }
            return ret;
        }

        /// <summary>
        /// Requires equal counts of mapping children, then looks up each src entry in the
        /// destination by variable, parent and address; dataType takes no part. A src entry with no
        /// match gives false. With checkVA, so does a match whose va is missing or blank; only the
        /// presence of va is checked, never its value. A src entry lacking one of the three
        /// attributes is logged and skipped.
        /// </summary>
        private static bool CompareMappingEntries(IEnumerable<XElement> xeSrcMapEntries, IEnumerable<XElement> xeDestMapEntries, bool checkVA)
        {
            // Example: 3 src entries against 4 destination entries fail here, before any lookup.
            if (xeSrcMapEntries == null || xeDestMapEntries == null || xeSrcMapEntries.Count() != xeDestMapEntries.Count())
            {
                return false;
            }
            bool ret = true;
            foreach (XElement xel in xeSrcMapEntries)
            {
                XAttribute varNameAttr = xel.Attribute(MODBUS_MAPPING_VAR_ATTR);
                XAttribute parentNameAttr = xel.Attribute(MODBUS_MAPPING_PARENT_ATTR);
                XAttribute mbAddrAttr = xel.Attribute(MODBUS_MAPPING_ADDRESS_ATTR);
                if ((varNameAttr != null) && (parentNameAttr != null) && (mbAddrAttr != null))
                {
                    IEnumerable<XElement> destMapEntries = xeDestMapEntries.Where(
                        elem =>
                        (elem.Attribute(MODBUS_MAPPING_VAR_ATTR) != null) &&
                            (elem.Attribute(MODBUS_MAPPING_VAR_ATTR).Value == varNameAttr.Value) &&
                        (elem.Attribute(MODBUS_MAPPING_PARENT_ATTR) != null) &&
                            (elem.Attribute(MODBUS_MAPPING_PARENT_ATTR).Value == parentNameAttr.Value) &&
                        (elem.Attribute(MODBUS_MAPPING_ADDRESS_ATTR) != null) &&
                            (elem.Attribute(MODBUS_MAPPING_ADDRESS_ATTR).Value == mbAddrAttr.Value));

                    if ((destMapEntries != null) && (destMapEntries.Count() > 0))
                    {
                        if (checkVA)
                        {
                            // With duplicate keys in the destination, only the va of the first
                            // match is inspected.
                            XAttribute destVaAttr = destMapEntries.FirstOrDefault().Attribute(MODBUS_MAPPING_VA_ATTR);
                            // Trim makes a whitespace-only va count as blank.
                            if ((destVaAttr == null) || (destVaAttr.Value.Trim().Length == 0))
                            {
                                ret = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        ret = false;
                        break;
                    }
                }
                else
                {
                    Logger.DebugFormat("Attribute absent from MB mapping item: {0}", xel.ToString());
                }
            }
            return ret;
        }

        #endregion

        #region Load Modbus Mapping File

        /// <summary>
        /// Adds one ModbusServerMapping to mappingTable for the node, unless either argument is
        /// null. Absent parent, dataType and address attributes become empty strings. The va
        /// attribute is not read, so entries built from the file's values start with a VA of 0.
        /// </summary>
        private void LoadMappingNode(SortableBindingList<ModbusServerMapping> mappingTable, XmlNode mappingNode)
        {
            if (mappingTable == null || mappingNode == null)
            {
                return;
            }
            string varName = string.Empty;
            string varParent = string.Empty;
            string varDataType = string.Empty;
            string varMBAddr = string.Empty;
            varName = mappingNode.ToString();

            XmlAttribute attrVar = mappingNode.Attributes[MODBUS_MAPPING_VAR_ATTR];
            XmlAttribute attrParent = mappingNode.Attributes[MODBUS_MAPPING_PARENT_ATTR];
            XmlAttribute attrDT = mappingNode.Attributes[MODBUS_MAPPING_DATATYPE_ATTR];
            XmlAttribute attrAddr = mappingNode.Attributes[MODBUS_MAPPING_ADDRESS_ATTR];

            if (attrVar != null)
            {
                varName = attrVar.Value;
            }
            if (attrParent != null)
            {
                varParent = attrParent.Value;
            }
            if (attrDT != null)
            {
                varDataType = attrDT.Value;
            }
            if (attrAddr != null)
            {
                varMBAddr = attrAddr.Value;
            }
            IMBVarTypeInfo mbVarInfo;
            // LoadVarTypeInfo always supplies a non-null mbVarInfo, either parsed from MBVarInfo
            // or a placeholder with unknown types, so both uses below can rely on it.
            bool retVarInfo = LoadVarTypeInfo(mappingNode, varDataType, out mbVarInfo);
            // Type info from the file is used when parsing succeeded and the info reports itself
            // initialized. Otherwise the project's variable, looked up by name and parent, is
            // preferred.
            if (retVarInfo && mbVarInfo.Initialized)
            {
                // create new mapping item with MBVarInfo
                mappingTable.Add(new ModbusServerMapping(varName, varParent, varDataType, mbVarInfo, varMBAddr, 0x0));
            }
            else
            {
                // check if the variable exists
                IAcfVariable var = MappingUtility.GetIAcfVariable(varName, varParent);
                // The variable is used only when it exists, its status is not ACFST_ERROR and
                // MappingUtility.IsSubElement returns false for the name. Failing that, the entry
                // is still added from the file's values with the mbVarInfo returned above.
                if (var != null &&
                    var.Status != AcfElementStatus.ACFST_ERROR &&
                    !MappingUtility.IsSubElement(varName))
                {
                    mappingTable.Add(new ModbusServerMapping(varDataType, varMBAddr, var));
                }
                else
                {
                    mappingTable.Add(new ModbusServerMapping(varName, varParent, varDataType, mbVarInfo, varMBAddr, 0x0));
                }
            }

        }

        /// <summary>
        /// Presets mbVarInfo to a placeholder: the given data type, ACFVD_UNKNOWN element and
        /// subelement types, size and dimension "0", and no bounds. Parsing happens only for
        /// version 2.0 or later files and nodes with children. It returns true when parsing ran
        /// without an XPathException. That holds even if no MBVarInfo child was found, in which
        /// case the element types and size are empty strings.
        /// </summary>
        private bool LoadVarTypeInfo(XmlNode mappingNode, string varDataType, out IMBVarTypeInfo mbVarInfo)
        {
            bool ret = false; ;
            mbVarInfo = new MBVariableInfo(varDataType, AcfStandardDataType.ACFVD_UNKNOWN.ToString(),
                AcfStandardDataType.ACFVD_UNKNOWN.ToString(), "0", "0", null);
            if (IsVarTypeInfoSupported() && mappingNode.HasChildNodes)
            {
                try
                {
                    // The bare-name XPath selects a direct child element named MBVarInfo, and the
                    // first one wins if there are several.
                    XmlNode mbVarInfoNode = mappingNode.SelectSingleNode(MODBUS_MAPPING_DATATYPE_ELEMENT);
                    string elemDT = string.Empty;
                    string subElemDT = string.Empty;
                    string size = string.Empty;
                    string dim = string.Empty;
                    MBArrayDimensionInfo[] dimInfo = null;
                    if (mbVarInfoNode != null)
                    {
                        // ElemType, SubElemType and DataTypeSize are read back as the text
                        // GenerateDataTypeElement wrote: enum names and the size's ToString.
                        elemDT = mbVarInfoNode.Attributes[MODBUS_MAPPING_ELEMTYPE_ATTR].Value;
                        subElemDT = mbVarInfoNode.Attributes[MODBUS_MAPPING_SUBELEMTYPE_ATTR].Value;
                        size = mbVarInfoNode.Attributes[MODBUS_MAPPING_DATASIZE_ATTR].Value;
                        // The return value of LoadArrayTypeInfo is not used. Only dimInfo matters,
                        // and it stays null for non-array entries.
                        LoadArrayTypeInfo(mbVarInfoNode, out dimInfo);
                    }

                    if (dimInfo != null)
                    {
                        // The dimension count is the array length. An MBArrayInfo with
                        // ArrayDimension 2 gives dim "2", while a non-array entry keeps dim as an
                        // empty string.
                        dim = dimInfo.Count().ToString();
                    }

                    mbVarInfo = new MBVariableInfo(varDataType, elemDT, subElemDT, size, dim, dimInfo);
                    ret = true;
                }
                catch (XPathException e)
                {
                    Logger.DebugFormat("Exception occur when parse <MBVarInfo> node of modbus mapping xml:{0}", e.Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds one MBArrayDimensionInfo per dimension from the MBArrayInfo child of an MBVarInfo
        /// node. Returns true when there is nothing to read or reading finished, and false only
        /// after a logged XPathException or ArgumentException. arrayDimensionInfo stays null when
        /// there is no MBArrayInfo or the dimension count is zero or less. A slot stays null when
        /// no MBArrayDimensionInfo carries its index.
        /// </summary>
        private bool LoadArrayTypeInfo(XmlNode dataTypeNode, out MBArrayDimensionInfo[] arrayDimensionInfo)
        {
            string arrayDimension = string.Empty;
            arrayDimensionInfo = null;
            if (dataTypeNode != null && dataTypeNode.HasChildNodes)
            {
                try
                {
                    // A bare-name XPath matches direct children only, so an MBArrayInfo nested
                    // deeper is not found.
                    XmlNode arrayDataTypeNode = dataTypeNode.SelectSingleNode(MODBUS_MAPPING_ARRAYTYPE_ELEMENT);
                    if (arrayDataTypeNode != null)
                    {
                        arrayDimension = arrayDataTypeNode.Attributes[MODBUS_MAPPING_ARRAYDIMENSION_ATTR].Value;
                        int arrayDimensionCount = Utility.IntParse(arrayDimension);
                        if (arrayDimensionCount > 0)
                        {
                            // get multiple array dimension info
                            arrayDimensionInfo = new MBArrayDimensionInfo[arrayDimensionCount];
                            // Indices are 0-based, matching the Index values
                            // GenerateArrayInfoElement writes.
                            for (int index = 0; index < arrayDimensionCount; ++index)
                            {
                                long upVal = 0;
                                long downVal = 0;
                                if (LoadArrayDimensionInfo(arrayDataTypeNode, index, out upVal, out downVal))
                                {
                                    arrayDimensionInfo[index] = new MBArrayDimensionInfo(upVal, downVal);
                                }
                            }
                        }
                    }
                    return true;
                }
                catch (XPathException e)
                {
                    Logger.DebugFormat("Exception occur when parse <MBArrayInfo> node of modbus mapping xml:{0}", e.Message);
                }
                catch (ArgumentException e)
                {
                    Logger.DebugFormat("Exception occur when parsing array dimension count value of modbus mapping xml:{0}", e.Message);
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans all children of MBArrayInfo for the first whose Index parses to index, and returns
        /// that child's Upper and Lower as longs with true. An Upper or Lower that fails to parse
        /// becomes 0 while the result stays true. No matching child, or an XPathException, gives
        /// false with both outputs 0.
        /// </summary>
        private bool LoadArrayDimensionInfo(XmlNode arrayDataTypeNode, int index, out long upperValue, out long lowerValue)
        {
            upperValue = 0L;
            lowerValue = 0L;
            if (arrayDataTypeNode != null && arrayDataTypeNode.HasChildNodes)
            {
                try
                {
                    // Children are checked in document order, so their order in the file need not
                    // follow the index.
                    foreach (XmlNode arrayDimensionInfoNode in arrayDataTypeNode.ChildNodes)
                    {
                        string curIndex = string.Empty;
                        if (arrayDimensionInfoNode != null)
                        {
                            curIndex = arrayDimensionInfoNode.Attributes[MODBUS_MAPPING_ARRAYDIMENSIONINDEX_ATTR].Value;
                            int curIndexVal = Utility.IntParse(curIndex);
                            // Example: for index 1, with children Index 0 (Upper 9, Lower 0) and
                            // Index 1 (Upper 4, Lower 1), this returns 4 and 1.
                            if (curIndexVal == index)
                            {
                                string upperVal = string.Empty;
                                string lowerVal = string.Empty;
                                upperVal = arrayDimensionInfoNode.Attributes[MODBUS_MAPPING_ARRAYDIMENSIONUPPER_ATTR].Value;
                                lowerVal = arrayDimensionInfoNode.Attributes[MODBUS_MAPPING_ARRAYDIMENSIONLOWER_ATTR].Value;
                                try
                                {
                                    upperValue = Utility.Int64Parse(upperVal);
                                }
                                catch (Exception)
                                {
                                    upperValue = 0;
                                }
                                try
                                {
                                    lowerValue = Utility.Int64Parse(lowerVal);
                                }
                                catch (Exception)
                                {
                                    lowerValue = 0;
                                }
                                return true;
                            }
                        }
                    }
                }
                catch (XPathException e)
                {
                    Logger.DebugFormat("Exception occur when parse <MBArrayDimensionInfo> node of modbus mapping xml:{0}", e.Message);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// True for 2.0 and any later version, such as 2.1 or 3.0, so a version 1.0 file has its
        /// MBVarInfo children ignored.
        /// </summary>
        private bool IsVarTypeInfoSupported()
        {
            return MBConfigXmlVersion != null && MBConfigXmlVersion >= new Version(MODBUS_MAPPING_VERSION_2);
        }

        #endregion

        #region Utilities for for Writing Modbus Xml File
        /// <summary>
        /// Replaces the held DOM with what MappingUtility.LoadXmlFile returns for fileName and, on
        /// success, records the file version from the root's Version attribute. On failure the DOM
        /// becomes null, the version is left as it was, and false is returned.
        /// </summary>
        private bool LoadModbusXmlFile(string fileName)
        {
            bool ret = true;
            this.XmlDocument = MappingUtility.LoadXmlFile(fileName);
            if (this.XmlDocument == null)
            {
                Logger.DebugFormat("Failed to load modbus mapping configuration file {0}", fileName);
                ret = false;
            }
            else
            {
                // new Version needs at least major and minor parts, so a value such as "2" throws
                // ArgumentException, which reaches the caller.
                XmlAttribute verAttr = this.XmlDocument.DocumentElement.Attributes[MODBUS_VERSION_ATTR];
                // no version attribute, then must be Version 1.0
                if(verAttr == null)
                {
                    MBConfigXmlVersion = new Version(MODBUS_MAPPING_VERSION_1);
                }
                else
                {
                    // Consider all MBConfigXml 2.0 or later transparent
                    MBConfigXmlVersion = new Version(verAttr.Value);
                }
            }
            return ret;
        }
        /// <summary>
        /// Appends an MBVarInfo element to the mapping element, with ElemType, SubElemType and
        /// DataTypeSize taken from mapping.MBVarInfo through ToString; LoadVarTypeInfo reads these
        /// three back. When MBVarInfo is null, a debug message is logged and the attributes are
        /// still written, with empty values.
        /// </summary>
        private static void GenerateDataTypeElement(XmlDocument xmlDoc, ModbusServerMapping mapping, XmlElement xel)
        {
            XmlElement dataTypeElem = xmlDoc.CreateElement(MODBUS_MAPPING_DATATYPE_ELEMENT);
            string elemDataType = string.Empty;
            string subElemDataType = string.Empty;
            string dataTypeSize = string.Empty;

            if (mapping.MBVarInfo != null)
            {
                elemDataType = mapping.MBVarInfo.ElemDataType.ToString();
                subElemDataType = mapping.MBVarInfo.SubElemDataType.ToString();
                dataTypeSize = mapping.MBVarInfo.DataTypeSize.ToString();
            }
            else
            {
                Logger.DebugFormat("null reference of ModbusServerMapping.MBVarInfo: {0},{1}", mapping.VariableName, mapping.ModbusAddress);
            }

            dataTypeElem.SetAttribute(MODBUS_MAPPING_ELEMTYPE_ATTR, elemDataType);
            dataTypeElem.SetAttribute(MODBUS_MAPPING_SUBELEMTYPE_ATTR, subElemDataType);
            dataTypeElem.SetAttribute(MODBUS_MAPPING_DATASIZE_ATTR, dataTypeSize);

            // Only the ACFVD_ARRAY element type gets an MBArrayInfo child, so other types load
            // back with null bounds.
            if (mapping.MBVarInfo != null && mapping.MBVarInfo.ElemDataType == AcfStandardDataType.ACFVD_ARRAY)
            {
                GenerateArrayTypeElement(xmlDoc, mapping, dataTypeElem);
            }

            xel.AppendChild(dataTypeElem);
        }

        /// <summary>
        /// Writes MBArrayInfo with ArrayDimension set to MBVarInfo.ArrayDimension, or left empty
        /// when no bounds are present, followed by one MBArrayDimensionInfo per dimension indexed
        /// from 0. Example: bounds 0 to 9 and 1 to 4 give ArrayDimension "2", then Index 0 with
        /// Upper 9 and Lower 0, and Index 1 with Upper 4 and Lower 1.
        /// </summary>
        private static void GenerateArrayTypeElement(XmlDocument xmlDoc, ModbusServerMapping mapping, XmlElement xel)
        {
            XmlElement arrayTypeElem = xmlDoc.CreateElement(MODBUS_MAPPING_ARRAYTYPE_ELEMENT);
            string arrayDimension = string.Empty;

            if (mapping.MBVarInfo != null && mapping.MBVarInfo.ArrayDimensionInfo != null)
            {
                arrayDimension = mapping.MBVarInfo.ArrayDimension.ToString();
            }
            else
            {
                Logger.DebugFormat("null reference of ModbusServerMapping.MBVarInfo: {0},{1}", mapping.VariableName, mapping.ModbusAddress);
            }

            arrayTypeElem.SetAttribute(MODBUS_MAPPING_ARRAYDIMENSION_ATTR, arrayDimension);

            // Each index from 0 to ArrayDimension - 1 is looked up in ArrayDimensionInfo, so that
            // array must hold at least ArrayDimension entries.
            for (int i = 0; i < mapping.MBVarInfo.ArrayDimension; i++)
            {
                GenerateArrayInfoElement(xmlDoc, mapping, arrayTypeElem, i);
            }

            xel.AppendChild(arrayTypeElem);
        }

        /// <summary>
        /// Appends one MBArrayDimensionInfo for dimension indexNum, with its Index, Upper and Lower
        /// written as text. Without bounds information, all three are written empty.
        /// </summary>
        private static void GenerateArrayInfoElement(XmlDocument xmlDoc, ModbusServerMapping mapping, XmlElement xel, int indexNum)
        {
            XmlElement arrayInfoElem = xmlDoc.CreateElement(MODBUS_MAPPING_ARRAYDIMENSIONINFO_ELEMENT);
            string index = string.Empty;
            string upper = string.Empty;
            string lower = string.Empty;

            if (mapping.MBVarInfo != null && mapping.MBVarInfo.ArrayDimensionInfo != null)
            {
                index = indexNum.ToString();
                long upperVal = mapping.MBVarInfo.ArrayDimensionInfo[indexNum].Upper;
                upper = upperVal.ToString();
                lower = mapping.MBVarInfo.ArrayDimensionInfo[indexNum].Lower.ToString();
            }
            else
            {
                Logger.DebugFormat("null reference of ModbusServerMapping.MBVarInfo: {0},{1}", mapping.VariableName, mapping.ModbusAddress);
            }

            arrayInfoElem.SetAttribute(MODBUS_MAPPING_ARRAYDIMENSIONINDEX_ATTR, index);
            arrayInfoElem.SetAttribute(MODBUS_MAPPING_ARRAYDIMENSIONUPPER_ATTR, upper);
            arrayInfoElem.SetAttribute(MODBUS_MAPPING_ARRAYDIMENSIONLOWER_ATTR, lower);

            xel.AppendChild(arrayInfoElem);
        }
        #endregion

        #endregion
    }

}
