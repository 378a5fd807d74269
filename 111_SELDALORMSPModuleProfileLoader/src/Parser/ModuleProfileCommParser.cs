using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using SELDALOR.Logger;
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.MSP.ModuleProfileLoader.Parser
{
    /// <summary>
    /// Module Profile Communication Parser
    /// </summary>
    internal class ModuleProfileCommParser : IModuleProfileParser
    {
        #region tag in module profile

        private const string attrName_MinCCWVersion = "MinCCWVersion";
        private const string attrName_MinFWOSVersion = "MinFWOSVersion";

        // instance's revision info
        private const string attrName_Revision = "Revision";

        // instance's default attribute info
        private const string attrName_Default = "Default";

        //Image Name.
        private const string nodeName_DeviceImage = "DeviceDetailImage";
        private const string nodeName_IconImage = "IconImage";

        private const string attrName_SupportedSlots = "SupportedSlots";
        private const string attrName_MaxNumInSlots = "MaxNumInSlots";

        private const string attrName_CipClass = "CipClass";
        private const string nodeName_UDFBLibrary = "UDFBLibrary";
        private const string nodeName_HelpTopic = "HelpTopic";
        private const string nodeName_NumOfUnusedInputs = "NumOfUnusedInputs";
        private const string nodeName_NumOfUnusedOutputs = "NumOfUnusedOutputs";

        private const string nodeName_NumOfInputGrps = "NumOfInputGrps";
        private const string nodeName_NumOfOutputGrps = "NumOfOutputGrps";
        private const string nodeName_MaxConfigDataLen = "MaxConfigDataLen";

        // tag in identity
        private const string nodeName_Identity = "Identity";
        private const string nodeName_VendorID = "VendorID";
        private const string nodeName_ModuleID = "ModuleID";
        private const string nodeName_VendorName = "VendorName";
        private const string nodeName_ProductType = "ProductType";
        private const string nodeName_ProductCode = "ProductCode";
        private const string nodeName_CatalogNumber = "CatalogNumber";

        // general
        private const string nodeName_ProductDescription = "ProductDescription";
        private const string nodeName_Targets = "TargetFamilies";
        private const string nodeName_Target = "TargetFamily";
        private const string nodeName_TargetExceptions = "TargetExceptions";
        private const string nodeName_TargetException = "TargetException";

        // connection channel
        private const string nodeName_DefaultConfigData = "DefaultConfigData";
        private const string nodeName_DataType = "DataType";
        private const string nodeName_Value = "Value";
        private const string nodeName_NumOfBytes = "NumOfBytes";
        private const string nodeName_NumOfWords = "NumOfWords";
        private const string nodeName_WordOffset = "WordOffset";
        private const string nodeName_NumOfBits = "NumOfBits";
        private const string nodeName_BitOffset = "BitOffset";
        private const string nodeName_IOType = "IOType";
        private const string nodeName_ReadOnly = "ReadOnly";
        private const string nodeName_OffsetPosition = "OffsetPosition";
        private const string nodeName_Monitored = "Monitored";

        // multiple languages
        private const string nodeName_StringID = "StringID";
        private const string nodeName_Text = "Text";
        private const string nodeName_Strings = "Strings";
        private const string nodeName_String = "String";

        // feature page
        private const string nodeName_FeaturePages = "FeaturePages";
        private const string nodeName_FeaturePage = "FeaturePage";
        private const string nodeName_FeaturePageLayouts = "FeaturePageIDs";
        private const string nodeName_FeaturePageLayout = "FeaturePageID";

        // configuration data def
        private const string nodeName_ConfigDataDefs = "ConfigDataIDs";
        private const string nodeName_ConfigDataDef = "ConfigDataID";

        // help id
        private const string nodeName_HelpTopicIDs = "HelpTopicIDs";
        private const string nodeName_HelpTopicID = "HelpTopicID";

        private const string attrName_ID = "ID";

        // page id
        private const string attrName_PageID = "PageID";

        private const string nodeName_Instances = "Instances";
        private const string nodeName_Instance = "Instance";
        private const string attrName_CatalogName = "CatalogName";
        private const string attrName_FWOSMIN = "FWOSMin";
        private const string attrName_FWOSMAX = "FWOSMax";


        private const string nodeName_PageDefinition = "PageDefinition";
        private const string attrName_FeaturePageID = "FeaturePageID";
        private const string attrName_ConfigDataID = "ConfigDataID";
        private const string DefaultProfileVersion = "1.0"; // default version is 1.0

        private const string nodeName_CompanyInfo = "CompanyInfo";
        private const string nodeName_CompanyLogo = "Logo";
        private const string nodeName_CompanyWebsite = "Website";
        private const string nodeName_CompanyContactInfo = "ContactInfo";
        private const string nodeName_CompanySupportInfo = "Support";
        private const string attrName_EmbeddedInGeneral = "EmbeddedInGeneral";
        private const string attrName_FeaturePageName = "FeaturePageName";

        #endregion

        #region tag names

        /// <summary>
        /// SELDALOR VendorID value
        /// </summary>
        public const UInt16 RAVendorID = 0x0001;

        /// <summary>
        /// This is the plugin module type code
        /// </summary>
        public const UInt16 PluginModuleTypeCode = 0x02;

        /// <summary>
        /// This is the Expansion module type code
        /// </summary>
        public const UInt16 ExpansionModuleTypeCode = 0x01;

        /// <summary>
        /// Indicates the Profile version via attribute of root node
        /// </summary>
        private const string attrName_CCWProfileVersion = "CCWProfileVersion";

        // these are node name using by list instances
        private const string nodeName_ModuleTypes = "ModuleTypes";        
        private const string nodeName_ModuleType = "ModuleType";

        // module type attribute
        private const string attrName_Version = "Version";

        // IO information about Identity node -- numbers of 4 ports (HW with TimeStamp module)
        public const string nodeName_NumOfInputs = "NumOfInputs";
        public const string nodeName_NumOfOutputs = "NumOfOutputs";
        public const string nodeName_NumOfStatus = "NumOfStatus";
        public const string nodeName_NumOfControls = "NumOfControls";

        #endregion

        private ICCWLogger logger_;

        /// <summary>
        /// Initializes a new instance of the ModuleProfileCommParser class.
        /// </summary>
        /// <param name="logger"></param>
        public ModuleProfileCommParser(ICCWLogger logger)
        {
            this.logger_ = logger;
        }

        /// <summary>
        /// Get the profile file version
        /// </summary>
        /// <param name="moduleInfoRoot">moduleInfoRoot.</param>
        /// <returns>Version string of the module profile file.</returns>
        public string GetProfileFileVersion(XElement moduleInfoRoot)
        {
            if (moduleInfoRoot == null)
                return string.Empty;

            // get module profile version into module info
            XAttribute moduleProfileVerAttr = moduleInfoRoot.Attribute(attrName_CCWProfileVersion);
            // Profiles without CCWProfileVersion, or with an empty one, are treated as version
            // "1.0". The string is returned as-is and not checked as a version.
            if (moduleProfileVerAttr == null)
            {
                return DefaultProfileVersion; // actually, profile with previous version, will use version 1.0
            }

            if (!string.IsNullOrEmpty(moduleProfileVerAttr.Value))
            {
                return moduleProfileVerAttr.Value;
            }

            return DefaultProfileVersion;
        }

        /// <summary>
        /// Load the Identity for module profile
        /// </summary>
        /// <param name="moduleProfile">Data profile.</param>
        /// <param name="upModuleID">Module id.</param>
        /// <param name="vendorID">Vendor id.</param>
        /// <param name="prodType">Product type.</param>
        /// <param name="prodCode">Product code.</param>
        /// <param name="moduleType">Module type.</param>
        /// <param name="catalogName">Catalog name.</param>
        /// <param name="vendorName">Vendor name.</param>
        /// <returns>true if success, false otherwise.</returns>
        public bool LoadIdentity(
            XElement moduleProfile, 
            out UInt16? upModuleID, 
            out UInt16 vendorID, 
            out UInt16 prodType, 
            out UInt16 prodCode, 
            out UInt16 moduleType,
            out string catalogName,
            out string vendorName)
        {
            // init
            upModuleID = null;
            vendorID = 0;
            prodType = 0;
            prodCode = 0;
            moduleType = 0;
            catalogName = string.Empty;
            vendorName = string.Empty;

            // error check
            if (moduleProfile == null)
                return false;

            // get module identity node
            XElement identityNode = this.GetElementNodeWithNamespace(moduleProfile, nodeName_Identity);
            if (identityNode == null)
                return false;

            // get module ID
            UInt16 tempModuleID = 0;
            // ModuleID is read first and copied out right away. When a later identity tag fails,
            // the caller still gets a non-null module ID alongside a false result and zeroed
            // fields.
            if (this.GetSpecTagValue(identityNode, nodeName_ModuleID, true, ref tempModuleID))
                upModuleID = tempModuleID;
            else
                return false;

            // module type
            if (!this.GetSpecTagValue(identityNode, nodeName_ModuleType, true, ref moduleType))
            {
                return false;
            }

            // Get vendor id
            if (!this.GetSpecTagValue(identityNode, nodeName_VendorID, true, ref vendorID))
                return false;

            // get Product type
            if (!this.GetSpecTagValue(identityNode, nodeName_ProductType, true, ref prodType))
                return false;

            // get product code
            if (!this.GetSpecTagValue(identityNode, nodeName_ProductCode, true, ref prodCode))
                return false;
            
            // get vendor name
            if (!this.GetSpecTagValue(identityNode, nodeName_VendorName, true, out vendorName))
                return false;
            
            // catalog number
            if (!this.GetSpecTagValue(identityNode, nodeName_CatalogNumber, true, out catalogName))
                return false;
            
            // success
            return true;
        }

        /// <summary>
        /// Check if the it is a module profile
        /// </summary>
        /// <param name="rootNode">root node.</param>
        /// <returns>True if it is a module profile, false otherwise.</returns>
        public bool IsModuleProfile(XElement rootNode)
        {
            if (rootNode == null)
                return false;

            // Only the local name is compared, ignoring namespace and case, so any root named
            // ModuleTypes counts as a profile.
            if (string.Equals(rootNode.Name.LocalName, nodeName_ModuleTypes, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// populate the value from attribute
        /// </summary>
        /// <param name="parentRootNode">The specified parent root node.</param>
        /// <param name="tagName">tag name.</param>
        /// <param name="isNode">If is node data type.</param>
        /// <param name="value">Value read from native profile.</param>
        /// <param name="ignoreNodeExistCase">Indicates whether ignore NotFound case.</param>
        /// <returns>true, if success, otherwise return false.</returns>
        private bool GetSpecTagValue(XElement parentRootNode, string tagName, bool isNode, out string value, bool ignoreNodeExistCase = false)
        {
            // A missing optional tag yields an empty string and still returns true.
            value = string.Empty;
            string temp;
            var res = isNode ? this.GetNodeValue(parentRootNode, tagName, out temp) : this.GetAttrValue(parentRootNode, tagName, out temp);
            if (res)
            {
                value = temp;
                return true;
            }
            else if (!ignoreNodeExistCase)
            {
                this.LogErrorMsg(string.Format("Invalid {0}", tagName));
                return false;
            }

            // ignore notFound case
            return true;
        }

        /// <summary>
        /// populate the value from attribute
        /// </summary>
        /// <param name="parentRootNode">The specified parent root node.</param>
        /// <param name="tagName">tag name.</param>
        /// <param name="isNode">If is node data type.</param>
        /// <param name="value">Value read from native profile.</param>
        /// <param name="ignoreNodeExistCase">Indicates whether ignore NotFound case.</param>
        /// <returns>true, if success, otherwise return false.</returns>
        private bool GetSpecTagValue(XElement parentRootNode, string tagName, bool isNode, out bool value, bool ignoreNodeExistCase = false)
        {
            // Unlike the ref overload, this out overload always resets the result to false first.
            // An optional boolean that is missing therefore reads as false, whatever the caller
            // set beforehand.
            value = false;
            string temp;
            var res = isNode ? this.GetNodeValue(parentRootNode, tagName, out temp) : this.GetAttrValue(parentRootNode, tagName, out temp);
            if (res)
            {
                // bool.TryParse accepts only "True" or "False", in any case and after the trim.
                // Values such as "1" or "yes" are logged and rejected.
                if (!bool.TryParse(temp, out value))
                {
                    this.LogErrorMsg(string.Format("Invalid {0}", tagName));
                    return false;
                }

                return true;
            }
            else if (!ignoreNodeExistCase)
            {
                this.LogErrorMsg(string.Format("Invalid {0}", tagName));
                return false;
            }

            // ignore notFound case
            return true;
        }

        /// <summary>
        /// populate the value from attribute
        /// </summary>
        /// <param name="parentRootNode">The specified parent root node.</param>
        /// <param name="tagName">tag name.</param>
        /// <param name="isNode">If is node data type.</param>
        /// <param name="value">Value read from native profile; left unchanged if not found or invalid.</param>
        /// <param name="ignoreNodeExistCase">Indicates whether ignore NotFound case.</param>
        /// <returns>true, if success, otherwise return false.</returns>
        private bool GetSpecTagValue(XElement parentRootNode, string tagName, bool isNode, ref UInt16 value, bool ignoreNodeExistCase = false)
        {
            string temp;
            var res = isNode ? this.GetNodeValue(parentRootNode, tagName, out temp) : this.GetAttrValue(parentRootNode, tagName, out temp);
            if (res)
            {
                // The string is parsed twice, and each failed parse also logs its own "Invalid
                // value!" before the tag-specific message.
                if (this.ConvertString2UShort(temp) == null)
                {
                    this.LogErrorMsg(string.Format("Invalid {0}", tagName));
                    return false;
                }

                UInt16 tempValue = this.ConvertString2UShort(temp).Value;

                // The ref parameter is written only on success. When the tag is missing and
                // ignoreNodeExistCase is true, the caller's initial value stays as the default.
                // LoadModuleInstance relies on this for 0xff slots and 0xFFFF max per slot.
                value = tempValue;
                return true;
            }
            else if (!ignoreNodeExistCase)
            {
                this.LogErrorMsg(string.Format("Invalid {0}", tagName));
                return false;
            }

            // ignore notFound case
            return true;
        }

        /// <summary>
        /// using to get the value from attribute
        /// </summary>
        /// <param name="parentRootNode">The specified parent root node.</param>
        /// <param name="tagName">Attribute name.</param>
        /// <param name="value">Value read from native profile.</param>
        /// <returns>true, if success, otherwise return false.</returns>
        private bool GetAttrValue(XElement parentRootNode, string tagName, out string value)
        {
            value = string.Empty;

            // null check
            if (parentRootNode == null || string.IsNullOrWhiteSpace(tagName))
            {
                return false;
            }

            // populate it from revision attribute
            XAttribute revAttr = parentRootNode.Attribute(tagName);
            if (revAttr != null)
            {
                value = revAttr.Value.Trim();
                return true;
            }

            // failed
            return false;
        }
        
        /// <summary>
        /// using to get the node value
        /// </summary>
        /// <param name="parentRootNode">The specified parent root node.</param>
        /// <param name="tagName">Node name.</param>
        /// <param name="value">Value read from native profile.</param>
        /// <returns>true, if success, otherwise return false.</returns>
        private bool GetNodeValue(XElement parentRootNode, string tagName, out string value)
        {
            value = string.Empty;

            // null check
            if (parentRootNode == null || string.IsNullOrWhiteSpace(tagName))
            {
                return false;
            }

            // get element with namespace
            XElement nodeElem = this.GetElementNodeWithNamespace(parentRootNode, tagName);
            if (nodeElem != null)
            {
                value = nodeElem.Value.Trim();
                return true;
            }

            // failed
            return false;
        }
        
        /// <summary>
        /// Get revision info for instance
        /// </summary>
        /// <param name="instance">Data instance.</param>
        /// <param name="formatRev">Data version format.</param>
        /// <param name="revisonValue">Data revision value.</param>
        /// <returns>true, if success, otherwise return false</returns>
        public bool GetRevisionValue(XElement instance, bool formatRev, out UInt16 revisonValue)
        {
            revisonValue = 0;

            // error check
            if (instance == null)
                return false;

            // get revision value
            if (!formatRev)
                return this.GetSpecTagValue(instance, attrName_Revision, false, ref revisonValue);

            string attrValue;
            bool res = this.GetSpecTagValue(instance, attrName_Revision, false, out attrValue);            
            // An attribute that is present but blank is rejected before formatting.
            if (!res || string.IsNullOrWhiteSpace(attrValue))
                return false;

            // format the input to UInt16 format
            return FormatRevision(attrValue, out revisonValue);
        }

        /// <summary>
        /// Format the input as Dependent revision format
        /// </summary>
        /// <param name="attrValue">Data revision value.</param>
        /// <param name="value">Data formatted revision value.</param>
        /// <returns>true, if success, otherwise return false</returns>
        private bool FormatRevision(string attrValue, out UInt16 value)
        {
            // init
            value = 0;

            // null process
            if (!attrValue.Contains("."))
            {
                UInt16? revValue = this.ConvertString2UShort(attrValue);
                if (revValue == null)
                    return false;

                // assign value
                value = revValue.Value;
                return true;
            }

            // get Major and Minor revision
            int pointPosition = attrValue.IndexOf(".", StringComparison.OrdinalIgnoreCase);
            
            // Major revision
            string majorRevValue = attrValue.Substring(0, pointPosition);
            
            // Minor revision
            string minorRevValue = attrValue.Substring(pointPosition + 1);
            
            // convert major string to uint16
            UInt16? majorValue = this.ConvertString2UShort(majorRevValue);

            // convert minor string to uint16
            UInt16? minorValue = this.ConvertString2UShort(minorRevValue);

            // Both parts must each fit a UInt16. An empty side, as in "3." or ".5", fails.
            if (majorValue == null || minorValue == null)
                return false;

            // calculation
            value = ModuleProfileUtilities.GenerateRevisionValue(majorValue.Value, minorValue.Value);

            // success
            return true;
        }

        /// <summary>
        /// Load module instance data
        /// </summary>
        /// <param name="instance">Data instance.</param>
        /// <param name="formatRev">Data version format.</param>
        /// <param name="moduleInstance">Data module instance.</param>
        /// <returns>true if success, false otherwise.</returns>
        public bool LoadModuleInstance(XElement instance, bool formatRev, out ModuleInstance moduleInstance)
        {
            moduleInstance = null;

            UInt16 tempRevision;
            // 0xff and 0xFFFF are the values kept when SupportedSlots or MaxNumInSlots is absent.
            UInt16 tempDefaultSlot = 0xff;
            UInt16 noneUsedInputBits = 0;
            UInt16 noneUsedOutputBits = 0;
            UInt16 noneUsedInputWord = 0;
            UInt16 noneUsedOutputWord = 0;
            UInt16 maxCfgData = 0;
            bool defaultAttrValue = false;
            List<UInt16> moduleCIPClasses;
            string device, iconImage;
            List<string> targetFamilies;
            List<string> targetExceptions;
            string udfbLibrary, helpTopic;
            UInt16 maxSlotsPerInstance = 0xFFFF;

            // Get CIP class for this instance
            moduleCIPClasses = this.LoadCIPClass(instance);

            // Get TargetFamilies  for this instance
            targetFamilies = this.LoadTargetFamilies(instance);

            // Get TargetExceptions for this instance
            targetExceptions = this.LoadTargetExceptions(instance);

            // mandatory tags
            if (!this.GetSpecTagValue(instance, nodeName_UDFBLibrary, true, out udfbLibrary) ||
                !this.GetSpecTagValue(instance, nodeName_HelpTopic, true, out helpTopic) ||
                !this.GetSpecTagValue(instance, nodeName_NumOfUnusedInputs, true, ref noneUsedInputBits) ||
                !this.GetSpecTagValue(instance, nodeName_NumOfUnusedOutputs, true, ref noneUsedOutputBits) ||
                !this.GetSpecTagValue(instance, nodeName_IconImage, true, out iconImage))                
            {
                return false;
            }

            // remaining tags, some of them optional
            if (
                !this.GetSpecTagValue(instance, nodeName_NumOfInputGrps, true, ref noneUsedInputWord, true) ||
                !this.GetSpecTagValue(instance, nodeName_NumOfOutputGrps, true, ref noneUsedOutputWord, true) ||
                !this.GetSpecTagValue(instance, nodeName_MaxConfigDataLen, true, ref maxCfgData, true) ||
                !this.GetSpecTagValue(instance, nodeName_DeviceImage, true, out device, false) ||
                !this.GetSpecTagValue(instance, attrName_SupportedSlots, false, ref tempDefaultSlot, true) ||
                !this.GetSpecTagValue(instance, attrName_MaxNumInSlots, false, ref maxSlotsPerInstance, true) ||
                !this.GetSpecTagValue(instance, attrName_Default, false, out defaultAttrValue) ||
                !this.GetRevisionValue(instance, formatRev, out tempRevision))                
            {
                return false;
            }

            // get the whole IO information
            List<IChannel> channels = this.LoadIOChannels(instance);
            // An instance must describe at least one of the four channel nodes, or it is rejected.
            if (channels == null || channels.Count == 0)
            {
                this.LogErrorMsg("Failed to load Channel information");
                return false;
            }

            // get the default configuration information
            List<byte> defConfigData = this.LoadDefConfigData(instance);
            if (defConfigData == null)
            {
                this.LogErrorMsg("Failed to load DefConfigurationData information");
                return false;
            }

            moduleInstance = new ModuleInstance(
                tempRevision,
                defaultAttrValue,
                tempDefaultSlot,
                maxSlotsPerInstance,
                moduleCIPClasses,
                device,
                iconImage,
                targetFamilies,
                targetExceptions,
                udfbLibrary,
                helpTopic,
                noneUsedInputBits,
                noneUsedOutputBits,
                noneUsedInputWord,
                noneUsedOutputWord,
                maxCfgData,         // max config data length module used.
                channels,
                defConfigData,
                device,
                iconImage);

            return true;
        }

        /// <summary>
        /// Print out the error info.
        /// </summary>
        /// <param name="errMsg">error message</param>
        public void LogErrorMsg(string errMsg)
        {
            // Without a logger, errors are dropped silently, while the parse results are
            // unchanged.
            if (this.logger_ != null)
            {
                // MethodBase.GetCurrentMethod() refers to this method, so every entry is prefixed
                // with "LogErrorMsg", not with the caller's name.
                this.logger_.ErrorFormat("{0}:{1}", MethodBase.GetCurrentMethod().Name, errMsg);                
            }
        }

        /// <summary>
        /// Get configuration data type from defalut config data node
        /// </summary>
        /// <param name="defConfigNode">configuration data type string</param>
        /// <returns>If get configuration data type success, return the configuration data type</returns>
        private DataType GetConfigDataType(XElement defConfigNode)
        {
            if (defConfigNode == null)
            {
                // A missing DataType node means the values are treated as 16-bit words.
                return DataType.RAWord;
            }

            // data type
            XElement dataTypeNode = this.GetElementNodeWithNamespace(defConfigNode, nodeName_DataType);
            DataType dataType;
            if (dataTypeNode != null)
            {
                try
                {
                    // Enum.Parse here is case-sensitive and also accepts a numeric string, which
                    // is then cast to DataType.
                    dataType = (DataType)Enum.Parse(typeof(DataType), dataTypeNode.Value);
                }
                catch
                {
                    this.LogErrorMsg("Invalid DataType for DefaultConfigData");
                    // An unrecognised DataType falls back to Boolean. FormatDefConfigData has no
                    // Boolean case, so every value then yields no bytes and the buffer ends up all
                    // zeros.
                    dataType = DataType.Boolean;
                }
            }
            else
            {
                return DataType.RAWord;
            }

            return dataType;
        }

        /// <summary>
        /// Get Configuration data list from XElement
        /// </summary>
        /// <param name="xeDefConfigData">default config data node</param>
        /// <returns>If success, return the configuration data list, otherwise return null</returns>
        private List<string> GetDefConfigDataList(XElement xeDefConfigData)
        {
            if (xeDefConfigData == null)
            {
                return null;
            }

            // Def config
            IEnumerable<XElement> configValues = this.GetElementsNodeWithNamespace(xeDefConfigData, nodeName_Value);
            List<string> configDataList = new List<string>();
            if (configValues != null && configValues.Any())
            {
                // Values are kept untrimmed here. ConvertTo trims them later, so surrounding
                // whitespace in a Value node is harmless.
                configDataList.AddRange(configValues.Where(configValue => configValue != null).Select(configValue => configValue.Value));
            }

            return configDataList;
        }

        /// <summary>
        /// Get configuration data length from XElement
        /// </summary>
        /// <param name="xeDefConfigData">default config data node</param>
        /// <returns>If success, return the configuration data length, otherwise return 0</returns>
        private UInt16 GetDefConfigDataNum(XElement xeDefConfigData)
        {
            if (xeDefConfigData == null)
            {
                return 0;
            }

            // Def config data length. If not present, assume 0.
            UInt16 configDataNum = 0;
            // NumOfBytes is read as an attribute of DefaultConfigData, not as a child node. It is
            // mandatory here, so a missing attribute is logged before 0 is returned.
            if (!this.GetSpecTagValue(xeDefConfigData, nodeName_NumOfBytes, false, ref configDataNum))
            {
                return 0;
            }

            return configDataNum;
        }

        /// <summary>
        /// Format Configuration data list to module instance
        /// </summary>
        /// <param name="configDataList">configuration data list</param>
        /// <param name="configDataType">configuration data type</param>
        /// <param name="configDataNum">configuration data length</param>
        /// <returns>If success, return configuration data list, otherwise return null</returns>
        private List<byte> FormatDefConfigDataList(IList<string> configDataList, DataType configDataType, UInt16 configDataNum)
        {
            List<byte> defConfigData = new List<byte>();

            // If no defconfig data was found, fill up with 0.
            if (configDataList == null || !configDataList.Any())
            {
                // With no Value nodes, the default configuration is configDataNum zero bytes.
                defConfigData.AddRange(this.InitByteArray(configDataNum));
            }
            else
            {
                // Convert each value into bytes of the configured data type.
                for (int i = 0; i < configDataList.Count(); i++)
                {
                    // Each value adds its own width: 1 byte for RASigned or RAUnsigned, 2 for
                    // RAInteger or RAWord, and 4 for Dword or RAPercent. A value that fails to
                    // convert adds nothing, so every later value moves down in the buffer.
                    defConfigData.AddRange(this.FormatDefConfigData(configDataList[i], configDataType));
                }

                // Fill the remaining with 0.
                if (defConfigData.Count < configDataNum)
                {
                    defConfigData.AddRange(this.InitByteArray(configDataNum - defConfigData.Count));
                }
            }

            // Resize the DefConfigData to the specified value.
            byte[] defConfigDataMaxLength = new byte[0];
            // The result always has exactly configDataNum bytes. Values that produce more bytes
            // are truncated, and shorter lists were already zero-padded above. For example, RAWord
            // values "1" and "0x0203" with NumOfBytes 6 give 01 00 03 02 00 00 on a little-endian
            // machine. With NumOfBytes 3, the same values give only 01 00 03.
            Array.Resize(ref defConfigDataMaxLength, configDataNum);
            defConfigData.CopyTo(0, defConfigDataMaxLength, 0, configDataNum);
            return defConfigDataMaxLength.ToList();
        }

        /// <summary>
        /// Init byte array as 0
        /// </summary>
        /// <param name="length">number of bytes</param>
        /// <returns>byte array with default configuration data</returns>
        private IEnumerable<byte> InitByteArray(int length)
        {
            byte[] byteArray = new byte[length];
            Array.Clear(byteArray, 0, length);
            return byteArray.ToList();
        }

        /// <summary>
        /// Format Configuration data to special data type
        /// </summary>
        /// <param name="defConfigData">configuration data</param>
        /// <param name="configDataType">configuration data type</param>
        /// <returns>If success, return special type data</returns>
        private List<byte> FormatDefConfigData(string defConfigData, DataType configDataType)
        {
            List<byte> configData = new List<byte>();

            // format configuration data to specific data type
            switch (configDataType)
            {
                case DataType.RASigned:
                    {
                        sbyte convertValue;
                        if (this.ConvertTo<sbyte>(defConfigData, out convertValue))
                        {
                            configData.Add((byte)convertValue);
                        }

                        break;
                    }

                case DataType.RAUnsigned:
                    {
                        byte convertValue;
                        if (this.ConvertTo<byte>(defConfigData, out convertValue))
                        {
                            configData.Add(convertValue);
                        }

                        break;
                    }

                case DataType.RAInteger:
                    {
                        Int16 convertValue;
                        if (this.ConvertTo<Int16>(defConfigData, out convertValue))
                        {
                            // BitConverter uses the machine's byte order, so multi-byte values are
                            // stored low byte first on little-endian hosts. For example, 0x1234
                            // becomes 34 12.
                            configData.AddRange(BitConverter.GetBytes(convertValue));
                        }

                        break;
                    }

                case DataType.RAWord:
                    {
                        UInt16 convertValue = 0;
                        if (this.ConvertTo<UInt16>(defConfigData, out convertValue))
                        {
                            configData.AddRange(BitConverter.GetBytes(convertValue));
                        }

                        break;
                    }

                case DataType.Dword:
                    {
                        UInt32 convertValue = 0;
                        if (this.ConvertTo<UInt32>(defConfigData, out convertValue))
                        {
                            configData.AddRange(BitConverter.GetBytes(convertValue));
                        }

                        break;
                    }

                case DataType.RAPercent:
                    {
                        UInt32 convertValue = 0;
                        if (this.ConvertTo<UInt32>(defConfigData, out convertValue))
                        {
                            configData.AddRange(BitConverter.GetBytes(convertValue));
                        }

                        break;
                    }
            }

            return configData;
        }

        /// <summary>
        /// Convert string value to special data type
        /// </summary>
        /// <typeparam name="T">new value data type</typeparam>
        /// <param name="configDataStr">original configuration data</param>
        /// <param name="value">new value</param>
        /// <returns>If success, return true</returns>
        private bool ConvertTo<T>(string configDataStr, out T value) where T : struct, IConvertible
        {
            // init new value
            value = default(T);

            if (string.IsNullOrWhiteSpace(configDataStr))
            {
                return false;
            }

            string configDataTemp = configDataStr.Trim();

            // convert value to special data type
            switch (Type.GetTypeCode(typeof(T)))
            {
                // sbyte          
                case TypeCode.SByte:
                    sbyte? sByteValue = this.ConvertString2SByte(configDataTemp);
                    if (sByteValue.HasValue)
                    {
                        // The nullable is boxed as its underlying value, so ToType converts that
                        // value to T. T always equals the case's type here, so no range change
                        // occurs.
                        value = (T)((IConvertible)sByteValue).ToType(typeof(T), NumberFormatInfo.InvariantInfo);
                        return true;
                    }

                    break;

                // byte               
                case TypeCode.Byte:
                    byte? byteValue = this.ConvertString2Byte(configDataTemp);
                    if (byteValue.HasValue)
                    {
                        value = (T)((IConvertible)byteValue).ToType(typeof(T), NumberFormatInfo.InvariantInfo);
                        return true;
                    }

                    break;

                // Int16               
                case TypeCode.Int16:
                    Int16? int16Value = this.ConvertString2Short(configDataTemp);
                    if (int16Value.HasValue)
                    {
                        value = (T)((IConvertible)int16Value).ToType(typeof(T), NumberFormatInfo.InvariantInfo);
                        return true;
                    }

                    break;

                // UInt16            
                case TypeCode.UInt16:
                    UInt16? uint16Value = this.ConvertString2UShort(configDataTemp);
                    if (uint16Value.HasValue)
                    {
                        value = (T)((IConvertible)uint16Value).ToType(typeof(T), NumberFormatInfo.InvariantInfo);
                        return true;
                    }

                    break;

                // Int32            
                case TypeCode.Int32:
                    int? int32Value = this.ConvertString2Int32(configDataTemp);
                    if (int32Value.HasValue)
                    {
                        value = (T)((IConvertible)int32Value).ToType(typeof(T), NumberFormatInfo.InvariantInfo);
                        return true;
                    }

                    break;

                // UInt32            
                case TypeCode.UInt32:
                    UInt32? uint32Value = this.ConvertString2UInt32(configDataTemp);
                    if (uint32Value.HasValue)
                    {
                        value = (T)((IConvertible)uint32Value).ToType(typeof(T), NumberFormatInfo.InvariantInfo);
                        return true;
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// Load configuration data
        /// </summary>
        /// <param name="instance">instance node</param>
        /// <returns>configuration data with list data type data</returns>
        private List<byte> LoadDefConfigData(XElement instance)
        {
            if (instance == null)
            {
                return null;
            }
            
            // configuration data info
            XElement defConfigDataNode = this.GetElementNodeWithNamespace(instance, nodeName_DefaultConfigData);
            if (defConfigDataNode == null)
            {
                return null;
            }

            DataType configDataType = this.GetConfigDataType(defConfigDataNode);
            List<string> configDataList = this.GetDefConfigDataList(defConfigDataNode);
            UInt16 configDataNum = this.GetDefConfigDataNum(defConfigDataNode);

            // A NumOfBytes of zero, or a missing or unparsable one, yields an empty list rather
            // than null. That passes the null check in LoadModuleInstance, so the instance still
            // loads, just without default configuration.
            if (configDataNum != 0)
            {
                // Formatted def config data.
                return this.FormatDefConfigDataList(configDataList, configDataType, configDataNum);
            }

            return new List<byte>();
        }

        /// <summary>
        /// Convert UShort Value from string
        /// </summary>
        /// <param name="value">value string</param>
        /// <returns>Ushort value</returns>
        private UInt16? ConvertString2UShort(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            string localString = value.Trim();

            UInt16 result;

            if (localString.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // exclude the 0x bit.
                localString = localString.Substring(2);
                // Hex parsing after the prefix allows no sign. For example, "0x1F" gives 31, while
                // "0x" alone or "0x-1" fails.
                if (!UInt16.TryParse(localString, NumberStyles.HexNumber, null, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }
            else
            {
                // Decimal parsing uses the current culture, so a leading sign and surrounding
                // whitespace are accepted. For example, "65535" is valid, but "65536" overflows
                // and returns null.
                if (!UInt16.TryParse(localString, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Convert Short Value from string
        /// </summary>
        /// <param name="value">value string</param>
        /// <returns>short value</returns>
        private Int16? ConvertString2Short(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            string localString = value.Trim();

            Int16 result;

            if (localString.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // exclude the 0x bit.
                localString = localString.Substring(2);
                // A hex parse into a signed type reads the digits as two's complement. For
                // example, "0xFFFF" gives -1 and "0x8000" gives -32768.
                if (!Int16.TryParse(localString, NumberStyles.HexNumber, null, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }
            else
            {
                if (!Int16.TryParse(localString, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Convert byte Value from string
        /// </summary>
        /// <param name="value">value string</param>
        /// <returns>byte value</returns>
        private byte? ConvertString2Byte(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            string localString = value.Trim();

            byte result;
            // The prefix test is made on the untrimmed input, while the substring is taken from
            // the trimmed one.
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // exclude the 0x bit.
                localString = localString.Substring(2);
                if (!byte.TryParse(localString, NumberStyles.HexNumber, null, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }
            else
            {
                if (!byte.TryParse(localString, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Convert SByte Value from string
        /// </summary>
        /// <param name="value">value string</param>
        /// <returns>SByte value</returns>
        private sbyte? ConvertString2SByte(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            string localString = value.Trim();

            sbyte result;
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // exclude the 0x bit.
                localString = localString.Substring(2);
                // For sbyte, "0xFF" parses to -1 and "0x80" to -128.
                if (!sbyte.TryParse(localString, NumberStyles.HexNumber, null, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }
            else
            {
                if (!sbyte.TryParse(localString, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Convert Int32 Value from string
        /// </summary>
        /// <param name="value">value string</param>
        /// <returns>int32 value</returns>
        private int? ConvertString2Int32(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            string localString = value.Trim();

            int result;
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // exclude the 0x bit.
                localString = localString.Substring(2);
                if (!int.TryParse(localString, NumberStyles.HexNumber, null, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }
            else
            {
                if (!int.TryParse(localString, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Convert UInt32 Value from string
        /// </summary>
        /// <param name="value">value string</param>
        /// <returns>uint32 value</returns>
        private uint? ConvertString2UInt32(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            string localString = value.Trim();

            uint result;
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // exclude the 0x bit.
                localString = localString.Substring(2);
                if (!uint.TryParse(localString, NumberStyles.HexNumber, null, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }
            else
            {
                if (!uint.TryParse(localString, out result))
                {
                    this.LogErrorMsg("Invalid value!");
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Load CIP Class informations
        /// </summary>
        /// <param name="instance">the instance element</param>
        /// <returns>List contains all CIP Class IDs, empty if not exists or error</returns>
        private List<UInt16> LoadCIPClass(XElement instance)
        {
            List<UInt16> cipClasses = new List<UInt16>();

            // null check
            if (instance == null)
            {
                return cipClasses;
            }

            // read the class attribute
            XAttribute classAttr = instance.Attribute(attrName_CipClass);
            // A missing or blank CipClass attribute gives an empty list, never null, for a
            // non-null instance.
            if (classAttr == null || string.IsNullOrWhiteSpace(classAttr.Value))
            {
                return cipClasses;
            }

            // split the class values with , then
            string[] classes = classAttr.Value.Trim().Split(',');

            if (classes.Length > 0)
            {
                // Entries are split on commas and trimmed by the parser. Entries that fail to
                // parse are dropped after their error is logged. For example, "0x10, 20,x" gives
                // [16, 20].
                cipClasses.AddRange(classes.Select(t => this.ConvertString2UShort(t)).Where(tempCIPClassValue => tempCIPClassValue != null).Select(tempCIPClassValue => tempCIPClassValue.Value));
            }

            // return the class id list
            return cipClasses;
        }

        /// <summary>
        /// Load target families
        /// </summary>
        /// <param name="instance">the instance element</param>
        /// <returns>List contains all target families, null if not exists or error</returns>
        private List<string> LoadTargetFamilies(XElement instance)
        {
            if (instance == null)
            {
                return null;
            }

            // target families info
            List<string> targetFamilies = new List<string>();
            XElement targetFamiliesNode = this.GetElementNodeWithNamespace(instance, nodeName_Targets);
            if (targetFamiliesNode != null)
            {
                IEnumerable<XElement> targetFamilyNodes = this.GetElementsNodeWithNamespace(targetFamiliesNode, nodeName_Target);
                if (targetFamilyNodes != null && targetFamilyNodes.Any())
                {
                    targetFamilies.AddRange(targetFamilyNodes.Where(targetFamily => targetFamily != null).Select(targetFamily => targetFamily.Value));
                }
            }

            return targetFamilies;
        }

        /// <summary>
        /// Load target Exceptions
        /// </summary>
        /// <param name="instance">the instance element</param>
        /// <returns>List contains all target Exceptions, null if not exists or error</returns>
        private List<string> LoadTargetExceptions(XElement instance)
        {
            if (instance == null)
            {
                return null;
            }

            // target exceptions info
            List<string> targetExceptions = new List<string>();
            XElement targetExceptionsNode = this.GetElementNodeWithNamespace(instance, nodeName_TargetExceptions);
            if (targetExceptionsNode != null)
            {
                IEnumerable<XElement> targetExceptionNodes = this.GetElementsNodeWithNamespace(targetExceptionsNode, nodeName_TargetException);
                if (targetExceptionNodes != null && targetExceptionNodes.Any())
                {
                    targetExceptions.AddRange(targetExceptionNodes.Where(targetException => targetException != null).Select(targetException => targetException.Value));
                }
            }

            return targetExceptions;
        }

        /// <summary>
        /// Load IO Channel informations
        /// </summary>
        /// <param name="instance">the instance element</param>
        /// <returns>List contains instance's io channels, null if not exists or error</returns>
        private List<IChannel> LoadIOChannels(XElement instance)
        {
            if (instance == null)
            {
                return null;
            }

            List<IChannel> channels = new List<IChannel>();

            // get Input Channel
            XElement inputChannelInfo = this.GetElementNodeWithNamespace(instance, nodeName_NumOfInputs);
            if (inputChannelInfo != null)
            {
                Channel inputChannel = this.LoadChannelInfo(inputChannelInfo);
                if (inputChannel != null)
                {
                    channels.Add(inputChannel);
                }
            }

            // get Output Channel info
            XElement outputChannelInfo = this.GetElementNodeWithNamespace(instance, nodeName_NumOfOutputs);
            if (outputChannelInfo != null)
            {
                Channel outputChannel = this.LoadChannelInfo(outputChannelInfo);
                if (outputChannel != null)
                {
                    channels.Add(outputChannel);
                }
            }

            // get Status Channel info
            XElement statusChannelInfo = this.GetElementNodeWithNamespace(instance, nodeName_NumOfStatus);
            if (statusChannelInfo != null)
            {
                Channel statusChannel = this.LoadChannelInfo(statusChannelInfo);
                if (statusChannel != null)
                {
                    channels.Add(statusChannel);
                }
            }

            // get Control Channel info
            XElement controlChannelInfo = this.GetElementNodeWithNamespace(instance, nodeName_NumOfControls);
            if (controlChannelInfo != null)
            {
                Channel controlChannel = this.LoadChannelInfo(controlChannelInfo);
                if (controlChannel != null)
                {
                    channels.Add(controlChannel);
                }
            }

            return channels;
        }

        /// <summary>
        /// Load channel information
        /// </summary>
        /// <param name="xeChannel">channel node information</param>
        /// <returns>If success, return channel information, otherwise return null</returns>
        private Channel LoadChannelInfo(XElement xeChannel)
        {
            if (xeChannel == null)
            {
                return null;
            }

            // init, some fields are not mandatory.
            UInt16 channelWordLength = 0;
            UInt16 channelWordOffset = 0;
            UInt16 channelBitLength = 0;
            UInt16 channelBitStartCount = 0;
            UInt16 channelValue = 0;
            UInt16 channelOffsetPosition = 0;
            DataType channelDataType = DataType.Boolean;
            IOType channelIOType = IOType.InputOnly;
            bool channelReadonly = true;
            bool channelMonitoring = false;

            // The return values are ignored on purpose. Every channel field is optional, and a
            // missing or unparsable node leaves the initial value shown above.
            this.GetSpecTagValue(xeChannel, nodeName_NumOfWords, true, ref channelWordLength, true);
            this.GetSpecTagValue(xeChannel, nodeName_WordOffset, true, ref channelWordOffset, true);

            this.GetSpecTagValue(xeChannel, nodeName_NumOfBits, true, ref channelBitLength, true);
            this.GetSpecTagValue(xeChannel, nodeName_BitOffset, true, ref channelBitStartCount, true);

            this.GetSpecTagValue(xeChannel, nodeName_Value, true, ref channelValue, true);
            this.GetSpecTagValue(xeChannel, nodeName_OffsetPosition, true, ref channelOffsetPosition, true);

            // The out overload resets values, so ReadOnly is read only when its node exists, and a
            // missing ReadOnly node keeps the channel read-only (true).
            if (this.GetElementNodeWithNamespace(xeChannel, nodeName_ReadOnly) != null)
                this.GetSpecTagValue(xeChannel, nodeName_ReadOnly, true, out channelReadonly, true);
            this.GetSpecTagValue(xeChannel, nodeName_Monitored, true, out channelMonitoring, true);

            // Get DataType
            XElement xeChannelDataType = this.GetElementNodeWithNamespace(xeChannel, nodeName_DataType);
            if (xeChannelDataType != null)
            {
                try
                {
                    channelDataType = (DataType)Enum.Parse(typeof(DataType), xeChannelDataType.Value);
                }
                catch
                {
                    this.LogErrorMsg("Invalid DataType for this channel!");
                }
            }

            // Get IOType
            XElement xeChannelIOType = this.GetElementNodeWithNamespace(xeChannel, nodeName_IOType);
            if (xeChannelIOType != null)
            {
                try
                {
                    channelIOType = (IOType)Enum.Parse(typeof(IOType), xeChannelIOType.Value);
                }
                catch
                {
                    this.LogErrorMsg("Invalid IOType for this channel!");
                }
            }

            // The channel is named after its element, for example NumOfInputs or NumOfStatus. This
            // is how the four channel kinds are told apart.
            Channel channel = new Channel(xeChannel.Name.LocalName, channelWordLength, channelWordOffset, channelBitLength, channelBitStartCount, channelDataType, channelIOType, channelReadonly, channelValue, channelOffsetPosition, channelMonitoring);
            return channel;
        }

        public bool LoadVersionInfo(XElement moduleProfile, out Version moduleProfileVer, out Version minFWOSVer, out Version minCCWVer)
        {
            // init
            moduleProfileVer = new Version(0, 0);
            minFWOSVer = null;
            minCCWVer = null;

            // error check
            if (moduleProfile == null)
                return false;

            // get profile version
            XAttribute modProfileVerAttr = moduleProfile.Attribute(attrName_Version);
            if (modProfileVerAttr != null)
            {
                // new Version throws on a malformed string. Only a missing Version attribute falls
                // back to 0.0.
                moduleProfileVer = new Version(modProfileVerAttr.Value);
            }

            // get minimum CCW version
            XAttribute minCCWVerAttr = moduleProfile.Attribute(attrName_MinCCWVersion);
            // MinCCWVersion is checked before MinFWOSVersion. When it is missing, minFWOSVer stays
            // null even if the profile has one.
            if (minCCWVerAttr != null)
            {
                // A malformed value throws from new Version here, rather than returning false.
                minCCWVer = new Version(minCCWVerAttr.Value);
            }
            else
            {
                this.LogErrorMsg("Invalid MinCCWVersion attribute");
                return false; // mandatory
            }

            // get minimum FWOS version
            XAttribute minFWOSVerAttr = moduleProfile.Attribute(attrName_MinFWOSVersion);
            if (minFWOSVerAttr != null)
            {
                minFWOSVer = new Version(minFWOSVerAttr.Value);
            }
            else
            {
                this.LogErrorMsg("Invalid MinFWOSVersion attribute");
                return false; // mandatory
            }

            // success
            return true;
        }

        public IEnumerable<XElement> InitModuleDesList(XElement moduleRoot)
        {
            // null check
            if (moduleRoot == null)
            {
                return null;
            }

            // init strings list node
            XElement allStringNode = this.GetElementNodeWithNamespace(moduleRoot, nodeName_Strings);
            if (allStringNode != null)
            {
                // init string list
                return this.GetElementsNodeWithNamespace(allStringNode, nodeName_String);
            }

            return null;
        }

        public string GetModuleDescription(XElement elementRoot, IEnumerable<XElement> moduleProfileDes)
        {
            // Null is returned only for missing inputs, which lets callers tell "no string table"
            // apart from "no matching text".
            if (moduleProfileDes == null || !moduleProfileDes.Any() || elementRoot == null)
            {
                return null;
            }

            // parse the description
            string desID = this.GetModuleDescriptionID(elementRoot);

            // LCID for current UICulture
            int lcid = Thread.CurrentThread.CurrentUICulture.LCID;
            // String nodes are matched by a lower-case "id" attribute. Every String node must
            // carry it, since its Value is read without a null check.
            foreach (XElement desNode in moduleProfileDes)
            {
                // string node with specified ID found
                if (string.Equals(desNode.Attribute("id").Value, desID, StringComparison.OrdinalIgnoreCase))
                {
                    // text string nodes
                    IEnumerable<XElement> textStrings = this.GetElementsNodeWithNamespace(desNode, nodeName_Text);

                    // text string node with specified locale found
                    IEnumerable<XElement> destNodes = textStrings.Where(e => (e.Attribute("LCID") != null && e.Attribute("LCID").Value == lcid.ToString()));
                    // When no text exists in the current language, the English (1033) entry is
                    // used.
                    if (!destNodes.Any())
                    {
                        // default text string node use English as default language specified by "1033"
                        destNodes = GetElementsNodeWithNamespace(desNode, nodeName_Text).Where(e => (e.Attribute("LCID") != null && e.Attribute("LCID").Value == "1033"));
                    }

                    if (destNodes.Any())
                    {
                        // With several texts for one language, the first in document order wins.
                        XElement templateNameNode = destNodes.FirstOrDefault();
                        string templateName = templateNameNode.Value;
                        return templateName;
                    }
                }
            }

            // An empty string means the lists were searched and nothing matched. Null means there
            // was nothing to search.
            return string.Empty;
        }

        public string GetModuleDescriptionID(XElement elementRoot)
        {
            if (elementRoot == null)
            {
                return string.Empty;
            }

            XElement desNode = this.GetElementNodeWithNamespace(elementRoot, nodeName_ProductDescription);
            if (desNode == null)
            {
                return string.Empty;
            }

            // StringID
            XAttribute desAttribute = desNode.Attribute(nodeName_StringID);
            if (desAttribute != null)
            {
                return desAttribute.Value;
            }

            return string.Empty;
        }

        #region load module instance and its sub tree

        /// <summary>
        /// Init XelementDom with module profile full path
        /// </summary>
        /// <param name="moduleProfilePathName">module profile full path.</param>
        /// <returns>Xml Element for the native, null if not found or invalid input</returns>
        public XElement InitXmlDomFromFile(string moduleProfilePathName)
        {
            string strName = Path.GetFileNameWithoutExtension(moduleProfilePathName);
            string strExtension = Path.GetExtension(moduleProfilePathName);

            XElement xeProfile;
            // Only paths ending in ".xml" (in any case) with a non-empty file name are opened.
            // Anything else returns null without logging.
            if (strName.Length > 0 && strExtension.Length > 0 &&
                string.Compare(strExtension, ".xml", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (File.Exists(moduleProfilePathName))
                {
                    try
                    {
                        // DTDs are processed, but with a null resolver no external entity or DTD
                        // file is fetched.
                        XmlReaderSettings readerSettings = new XmlReaderSettings
                        {
                            DtdProcessing = DtdProcessing.Parse,
                            XmlResolver = null,
                            IgnoreWhitespace = true
                        };

                        using (XmlReader reader = XmlReader.Create(moduleProfilePathName, readerSettings))
                        {
                            xeProfile = XElement.Load(reader);
                        }
                    }
                    catch (Exception)
                    {
                        this.LogErrorMsg(string.Format("Failed to load the {0}", moduleProfilePathName));
                        xeProfile = null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            return xeProfile;
        }

        /// <summary>
        /// Get module types from module information file.
        /// </summary>
        /// <param name="moduleInfoRoot">Module data file.</param>
        /// <returns>all module types if any, null otherwise.</returns>
        public IEnumerable<XElement> GetModuleTypes(XElement moduleInfoRoot)
        {
            if (moduleInfoRoot != null)
            {
                return this.GetElementsNodeWithNamespace(moduleInfoRoot, nodeName_ModuleType);
            }

            return null;
        }

        /// <summary>
        /// get instance root node for the data
        /// </summary>
        /// <param name="moduleInfoRoot">Module data file.</param>
        /// <returns>XElement root node, null if not exists or error</returns>
        public XElement GetInstanceRoot(XElement moduleInfoRoot)
        {
            if (moduleInfoRoot != null)
            {
                return this.GetElementNodeWithNamespace(moduleInfoRoot, nodeName_Instances);
            }
            
            return null;
        }

        /// <summary>
        /// Get all data of this instance
        /// </summary>
        /// <param name="instanceRoot">Module data file.</param>
        /// <returns>xml element that contains all instance of this module, null if not exist or error</returns>
        public IEnumerable<XElement> GetInstances(XElement instanceRoot)
        {
            if (instanceRoot != null)
            {           
                return this.GetElementsNodeWithNamespace(instanceRoot, nodeName_Instance);
            }

            return null;
        }

        /// <summary>
        /// Get help topic from definition node
        /// </summary>
        /// <param name="pageDefintionNode">page definition node</param>
        /// <param name="helpTopics">All topic definition node</param>
        /// <returns>string for the specified help topic</returns>
        private string GetHelpTopic(XElement pageDefintionNode, IEnumerable<XElement> helpTopics)
        {
            if (pageDefintionNode == null || helpTopics == null)
            {
                return string.Empty;
            }

            var helpIdValue = this.GetHelpTopicId(pageDefintionNode);

            if (!string.IsNullOrEmpty(helpIdValue))
            {
                return this.GetHelpTopic(helpIdValue, helpTopics);
            }
            return string.Empty;
        }

        /// <summary>
        /// Get help topic from hel id list
        /// </summary>
        /// <param name="helpId">help id</param>
        /// <param name="helpTopicIds">help topic list</param>
        /// <returns>string for the specified help topic</returns>
        public string GetHelpTopic(string helpId, IEnumerable<XElement> helpTopicIds)
        {
            // error check
            if (string.IsNullOrWhiteSpace(helpId))
            {
                // A missing help ID yields an empty string, while a missing topic list or no match
                // yields null, so callers may see either.
                return string.Empty;
            }

            if (helpTopicIds == null)
            {
                return null;
            }

            // we will select the matched definition 
            var resHelpTopic = from helpTopicId in helpTopicIds
                               where string.Equals(helpId, this.GetDefIDValue(helpTopicId), StringComparison.OrdinalIgnoreCase)
                               select helpTopicId.Value;

            // return it
            if (resHelpTopic.Any())
            {
                return resHelpTopic.FirstOrDefault();
            }

            // not return
            return null;
        }

        /// <summary>
        /// Get help topic from node
        /// </summary>
        /// <param name="pageDefinitionNode">page definition node</param>
        /// <returns>String contains Help ID value</returns>
        private string GetHelpTopicId(XElement pageDefinitionNode)
        {
            if (pageDefinitionNode == null)
            {
                return string.Empty;
            }

            XAttribute helpAttr = pageDefinitionNode.Attribute(nodeName_HelpTopicID);
            if (helpAttr != null)
            {
                return helpAttr.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// The help topic defintion are defined with Help ID, This functino tries to initialize all
        /// these defintion.
        /// </summary>
        /// <param name="moduleInfoRoot">the xml module profile root</param>
        /// <returns>PageDefinition node list with HelpPage</returns>
        /// <remarks>We need the help ID, we need then read out the page stub name.<br /></remarks>
        public IEnumerable<XElement> GetHelpTopics(XElement moduleInfoRoot)
        {
            if (moduleInfoRoot == null)
            {
                return null;
            }

            // get subnode help topic ID
            XElement helpTopicIdsNode = this.GetElementNodeWithNamespace(moduleInfoRoot, nodeName_HelpTopicIDs);
            if (helpTopicIdsNode == null)
            {
                return null;
            }

            // read out all help topic ID from the list
            return this.GetElementsNodeWithNamespace(helpTopicIdsNode, nodeName_HelpTopicID);
        }

        /// <summary>
        /// Get All Help Topic IDs
        /// </summary>
        /// <param name="moduleInfoRoot">the holding order</param>
        /// <returns>a string list of IDs</returns>
        public List<string> GetHelpTopicIDs(XElement moduleInfoRoot)
        {
            if (moduleInfoRoot == null)
            {
                return null;
            }

            // get all helpTopic node
            var helpTopicNodes = this.GetHelpTopics(moduleInfoRoot);
            // Every HelpTopicID node must have an ID attribute. A missing HelpTopicIDs section
            // gives an empty list.
            return (from helpTopicNode in helpTopicNodes ?? Enumerable.Empty<XElement>()
                    select
                        helpTopicNode.Attribute(attrName_ID).Value).ToList();
        }

        /// <summary>
        /// Get all feature pages layout defined in the xml file
        /// </summary>
        /// <param name="moduleInfoRoot">the xml module profile root</param>
        /// <returns>FeaturePage nodes, null if not exists or error</returns>
        public IEnumerable<XElement> GetFeaturePageLayouts(XElement moduleInfoRoot)
        {
            if (moduleInfoRoot == null)
            {
                return null;
            }

            // get subnode feature page
            XElement featureIdsNode = this.GetElementNodeWithNamespace(moduleInfoRoot, nodeName_FeaturePageLayouts);
            if (featureIdsNode == null)
            {
                return null;
            }

            // get all feature id pages
            return this.GetElementsNodeWithNamespace(featureIdsNode, nodeName_FeaturePageLayout);
        }

        /// <summary>
        /// Get All FeaturePage IDs
        /// </summary>
        /// <param name="moduleInfoRoot">the holding order</param>
        /// <returns>a string list of IDs</returns>
        public List<string> GetFeaturePageDefIDs(XElement moduleInfoRoot)
        {
            if (moduleInfoRoot == null)
            {
                return null;
            }

            // get all feature nodes
            var featurePageNodes = this.GetFeaturePageLayouts(moduleInfoRoot);
            // Every FeaturePageID node must have an ID attribute.
            return (from featurePageNode in featurePageNodes ?? Enumerable.Empty<XElement>()
                    select
                        featurePageNode.Attribute(attrName_ID).Value).ToList();
        }

        /// <summary>
        /// Get all configuration data defined in the xml file
        /// </summary>
        /// <param name="moduleInfoRoot">the xml module profile root</param>
        /// <returns>the configuration data definition node, null if not existing or error</returns>
        public IEnumerable<XElement> GetConfigDataDef(XElement moduleInfoRoot)
        {
            if (moduleInfoRoot == null)
            {
                return null;
            }

            // get subnode configuration data
            XElement configDataNode = this.GetElementNodeWithNamespace(moduleInfoRoot, nodeName_ConfigDataDefs);
            if (configDataNode == null)
            {
                return null;
            }

            // get all configuration data ids
            return this.GetElementsNodeWithNamespace(configDataNode, nodeName_ConfigDataDef);
        }

        /// <summary>
        /// Get All ConfigData IDs
        /// </summary>
        /// <param name="moduleInfoRoot">the holding order</param>
        /// <returns>a string list of IDs</returns>
        public List<string> GetConfigDataDefIDs(XElement moduleInfoRoot)
        {
            if (moduleInfoRoot == null)
            {
                return null;
            }

            // get all configuration data nodes
            var configNodes = this.GetConfigDataDef(moduleInfoRoot);
            // Every ConfigDataID node must have an ID attribute.
            return (from configNodeNode in configNodes ?? Enumerable.Empty<XElement>()
                    select
                        configNodeNode.Attribute(attrName_ID).Value).ToList();
        }

        /// <summary>
        /// Get all feature pages define in the given instance.
        /// </summary>
        /// <param name="moduleInstanceRoot">the instance root node</param>
        /// <param name="moduleFeaturePageLayouts">All Feature Page Layout </param> 
        /// <param name="configDataDefinitions">All Configuration Data</param>
        /// <param name="helpTopics">All help id</param>
        /// <returns>FeaturePageDef defined in the specified order</returns>
        public List<IFeaturePageDef> GetFeaturePageDefs(XElement moduleInstanceRoot, IEnumerable<XElement> moduleFeaturePageLayouts, IEnumerable<XElement> configDataDefinitions, IEnumerable<XElement> helpTopics)
        {
            if (moduleInstanceRoot == null)
            {
                return null;
            }

            // For the return
            List<IFeaturePageDef> featureTabPages = new List<IFeaturePageDef>();

            // get feature page node from this instance
            IEnumerable<XElement> featurePages = this.GetFeaturePageNode(moduleInstanceRoot);
            // An instance without FeaturePage entries returns null, not an empty list.
            if (featurePages == null || !featurePages.Any())
            {
                return null;
            }

            // traverset all feature pages
            foreach (XElement featurePage in featurePages)
            {
                var featurePageDef = this.InitializeFeaturePage(featurePage, moduleFeaturePageLayouts, configDataDefinitions, helpTopics);
                // Pages are kept in document order.
                if (featurePageDef != null)
                {
                    featureTabPages.Add(featurePageDef);
                }
            }

            return featureTabPages;
        }

        /// <summary>
        /// Initialize one featurePage for the instance
        /// </summary>
        /// <param name="featurePageRoot">Feature Page node</param>
        /// <param name="featurePageLayouts">All Feature Page Layout </param> 
        /// <param name="configDataDefinitions">All Configuration Data</param>
        /// <param name="helpTopics">All help id</param>
        /// <returns>IFeaturePageDef initialized</returns>
        private IFeaturePageDef InitializeFeaturePage(XElement featurePageRoot, IEnumerable<XElement> featurePageLayouts, IEnumerable<XElement> configDataDefinitions, IEnumerable<XElement> helpTopics)
        {
            if (featurePageRoot == null)
            {
                return null;
            }

            // get attribute
            string catalogName = this.GetCatalogName(featurePageRoot);
            Version fwosMin = this.GetFWOSMin(featurePageRoot);
            Version fwosMax = this.GetFWOSMax(featurePageRoot);
            List<IPageLayoutDef> featurePageLayout = new List<IPageLayoutDef>();

            // all feature page definition
            if (featurePageRoot.Elements().Any())
            {
                featurePageLayout = this.GetPageDefinitions(featurePageRoot, featurePageLayouts, configDataDefinitions, helpTopics);
            }

            var featurePageDef = new FeaturePageDef(catalogName, fwosMin, fwosMax, featurePageLayout);
            return featurePageDef;
        }

        /// <summary>
        /// Get GetPageDefinitions node for the instance
        /// </summary>
        /// <param name="featurePageRoot">Feature Pages</param>
        /// <param name="featurePageLayouts">All Feature Page Layout </param> 
        /// <param name="configDataDefinitions">All Configuration Data</param>
        /// <param name="helpTopics">All help id</param>
        /// <returns>All page definition node, null if not exists or error</returns>
        private List<IPageLayoutDef> GetPageDefinitions(XElement featurePageRoot, IEnumerable<XElement> featurePageLayouts, IEnumerable<XElement> configDataDefinitions, IEnumerable<XElement> helpTopics)
        {
            if (featurePageRoot == null)
            {
                return null;
            }

            List<IPageLayoutDef> featurePageDefinitions = new List<IPageLayoutDef>();

            // get all PageDefinition for this feature page
            IEnumerable<XElement> pageDefinitions = this.GetElementsNodeWithNamespace(featurePageRoot, nodeName_PageDefinition);
            if (pageDefinitions == null || !pageDefinitions.Any())
            {
                return null;
            }

            // traverse them
            foreach (XElement pageDefinition in pageDefinitions)
            {
                // get feature page GUID and name
                var featurePage = this.GetFeaturePage(pageDefinition, featurePageLayouts);

                // get configuration data
                string configurationDataDef = this.GetConfigurationDataDef(pageDefinition, configDataDefinitions);

                // will target at help Topic
                var helpTopic = this.GetHelpTopic(pageDefinition, helpTopics);

                // embedded in general page?
                var embededInGeneral = this.IsEmbededInGeneralPage(pageDefinition);

                // get featurePageName
                var featurePageName = this.GetFeaturePageName(pageDefinition);

                // init the page layout
                PageLayoutDef pageLayoutDef = new PageLayoutDef(featurePage.Value, configurationDataDef, embededInGeneral, featurePageName, helpTopic, featurePage.Key);

                // Add it to the page
                featurePageDefinitions.Add(pageLayoutDef);
            }

            return featurePageDefinitions;
        }

        /// <summary>
        /// Get the feature page name
        /// </summary>
        /// <param name="pageDefintionNode">feature page's page definition</param>
        /// <returns>string for the feature page name</returns>
        private string GetFeaturePageName(XElement pageDefintionNode)
        {
            // error check
            if (pageDefintionNode == null)
            {
                return string.Empty;
            }

            XAttribute featurePageAttr = pageDefintionNode.Attribute(attrName_FeaturePageName);
            if (featurePageAttr != null)
            {
                return featurePageAttr.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Is this page embedded into general?
        /// </summary>
        /// <param name="pageDefintionNode">feature page's page definition</param>
        /// <returns>true, if it is embedded into general page, false otherwise</returns>
        private bool IsEmbededInGeneralPage(XElement pageDefintionNode)
        {
            if (pageDefintionNode == null)
            {
                return false;
            }

            XAttribute attrEmbededInGeneral = pageDefintionNode.Attribute(attrName_EmbeddedInGeneral);
            if (attrEmbededInGeneral == null)
            {
                return false;
            }

            string value = attrEmbededInGeneral.Value;
            bool res = false;
            bool success = bool.TryParse(value, out res);

            // error or false
            if (!res)
            {
                return false;
            }

            return success;
        }

        /// <summary>
        /// Get the feature page
        /// </summary>
        /// <param name="pageDefintionNode">feature page's page definition</param>
        /// <param name="featurePageLayouts">All Feature Page Layout </param> 
        /// <returns>string for the feature page </returns>
        private KeyValuePair<Guid, string> GetFeaturePage(XElement pageDefintionNode, IEnumerable<XElement> featurePageLayouts)
        {
            // get the def id for the page definition node
            var defIdValue = this.GetFeaturePageID(pageDefintionNode);

            // we loop through all definition, until we find one match the feature page id
            foreach (XElement featurePageDef in featurePageLayouts)
            {
                var currentDefID = this.GetDefIDValue(featurePageDef);
                if (string.Equals(defIdValue, currentDefID, StringComparison.OrdinalIgnoreCase))
                {
                    // tree view node name
                    var pageID = this.GetPageIDValue(featurePageDef);
                    var pageName = featurePageDef.Value;

                    var pageNameID = new KeyValuePair<Guid, string>(pageID, pageName);
                    return pageNameID;
                }
            }

            // no found
            return default(KeyValuePair<Guid, string>);
        }

        /// <summary>
        /// Get the config data defintion for this page
        /// </summary>
        /// <param name="pageDefintionNode">feature page's page definition</param>
        /// <param name="configDataDefinitions">All Configuration Data Def</param>
        /// <returns>string for the configuration data  </returns>
        private string GetConfigurationDataDef(XElement pageDefintionNode, IEnumerable<XElement> configDataDefinitions)
        {
            // error check
            if (pageDefintionNode == null || configDataDefinitions == null)
            {
                return string.Empty;
            }

            // get the def id for the page definition node
            var configDataDefID = this.GetConfigDataID(pageDefintionNode);
            if (string.IsNullOrEmpty(configDataDefID))
            {
                return string.Empty;
            }

            // we loop through all configData Definition, until we find one match the config data id
            foreach (XElement configDataDef in configDataDefinitions)
            {
                var currentDefID = this.GetDefIDValue(configDataDef);
                if (string.Equals(configDataDefID, currentDefID, StringComparison.OrdinalIgnoreCase))
                {
                    // render the configurationUI to this name
                    var configName = configDataDef.Value;
                    return configName;
                }
            }

            // no found
            return string.Empty;
        }

        /// <summary>
        /// Get definition ID for the node. e.g. FeaturedPageID  for PageDefiniation, ConfigDataID for
        /// PageDefintion, FeaturedPageID for FeaturedPageID node. This function just figuring out the attribute value
        /// </summary>
        /// <param name="defNode">A pageDefinition or one node in the FeaturedPageIDs</param>
        /// <returns>string holding the ID value</returns>
        private string GetDefIDValue(XElement defNode)
        {
            // error check
            if (defNode == null)
            {
                return string.Empty;
            }

            // get the id attr
            XAttribute idAttr = defNode.Attribute(attrName_ID);
            if (idAttr == null)
            {
                return string.Empty;
            }

            return idAttr.Value;
        }

        /// <summary>
        /// Get PageID of FeaturePageID node
        /// </summary>
        /// <param name="defNode">A featurePageID node</param>
        /// <returns>Guid holding the ID value</returns>
        private Guid GetPageIDValue(XElement defNode)
        {
            // error check
            if (defNode == null)
            {
                return Guid.Empty;
            }

            // get the id attr
            XAttribute idAttr = defNode.Attribute(attrName_PageID);
            if (idAttr == null)
            {
                return Guid.Empty;
            }

            // create guid according to string value
            try
            {
                // A PageID that is not a valid GUID string is treated like a missing one and gives
                // Guid.Empty.
                return new Guid(idAttr.Value);
            }
            catch (Exception)
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Get the ConfigDataID from XElement
        /// </summary>
        /// <param name="pageDefinitionNode">PageDefinition node</param>
        /// <returns>string contains ConfigDataID</returns>
        private string GetConfigDataID(XElement pageDefinitionNode)
        {
            if (pageDefinitionNode == null)
            {
                return string.Empty;
            }

            // Node in PageDefinition node
            XAttribute configDataAttr = pageDefinitionNode.Attribute(attrName_ConfigDataID);
            if (configDataAttr == null)
            {
                return string.Empty;
            }

            return configDataAttr.Value;
        }

        /// <summary>
        /// Get the FeaturePageID
        /// </summary>
        /// <param name="pageDefinitionNode">PageDefinition node</param>
        /// <returns>string contains FeaturePageID</returns>
        private string GetFeaturePageID(XElement pageDefinitionNode)
        {
            if (pageDefinitionNode == null)
            {
                return string.Empty;
            }

            // Node in PageDefinition node
            XAttribute featurePageAttr = pageDefinitionNode.Attribute(attrName_FeaturePageID);
            if (featurePageAttr != null)
            {
                return featurePageAttr.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Get CatalogName
        /// </summary>
        /// <param name="featurePageRoot">FeaturePages node.</param>
        /// <returns>string contains catalog name.</returns>
        private string GetCatalogName(XElement featurePageRoot)
        {
            // error check
            if (featurePageRoot == null)
            {
                return null;
            }

            // get the catalog name attribute
            XAttribute catalogNameAttr = featurePageRoot.Attribute(attrName_CatalogName);
            if (catalogNameAttr != null)
            {
                return catalogNameAttr.Value;
            }

            return null;
        }

        /// <summary>
        /// GetFWOSMin for CIP
        /// </summary>
        /// <param name="featurePageRoot">FeaturePages node.</param>
        /// <returns>Version info.</returns>
        private Version GetFWOSMin(XElement featurePageRoot)
        {
            // error check
            if (featurePageRoot == null)
            {
                return null;
            }

            // get the minimum firmware version attribute
            XAttribute fwosMinAttr = featurePageRoot.Attribute(attrName_FWOSMIN);
            // When FWOSMin is missing or blank it defaults to 0.0, while a malformed value gives
            // null. Callers therefore get null only for bad text or a null node.
            string fwosMinValue = "0.0";
            if (fwosMinAttr != null)
            {
                if (!string.IsNullOrWhiteSpace(fwosMinAttr.Value))
                {
                    fwosMinValue = fwosMinAttr.Value;
                }
            }

            try
            {
                return new Version(fwosMinValue);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// GetFWOSMax for CIP
        /// </summary>
        /// <param name="featurePageRoot">FeaturePages node.</param>
        /// <returns>Version info.</returns>
        private Version GetFWOSMax(XElement featurePageRoot)
        {
            // error check
            if (featurePageRoot == null)
            {
                return null;
            }

            // get the maximum firmware version attribute
            XAttribute fwosMaxAttr = featurePageRoot.Attribute(attrName_FWOSMAX);
            // When FWOSMax is missing or blank it defaults to 0.0, the same as the minimum, while
            // a malformed value gives null.
            string fwosMaxValue = "0.0";
            if (fwosMaxAttr != null)
            {
                if (!string.IsNullOrWhiteSpace(fwosMaxAttr.Value))
                {
                    fwosMaxValue = fwosMaxAttr.Value;
                }
            }

            try
            {
                return new Version(fwosMaxValue);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Get feature page root node for the given instance
        /// </summary>
        /// <param name="instanceRoot">take the specified instance root xml node</param>
        /// <returns>feature page node, null if not found or error</returns>
        private IEnumerable<XElement> GetFeaturePageNode(XElement instanceRoot)
        {

            if (instanceRoot == null)
            {
                return null;
            }

            // get subnode feature page
            XElement featurePagesNode = this.GetElementNodeWithNamespace(instanceRoot, nodeName_FeaturePages);
            if (featurePagesNode == null)
            {
                return null;
            }

            // get all feature pages
            return this.GetElementsNodeWithNamespace(featurePagesNode, nodeName_FeaturePage);
        }

        #endregion

        #region load identity / global info / company info from native profile

        /// <summary>
        /// Get Identity XElement from module profile
        /// </summary>
        /// <param name="moduleProfileNode">Module data profile.</param>
        /// <returns>If success, return XElement; otherwise return null.</returns>
        public XElement GetIdentityNode(XElement moduleProfileNode)
        {
            if (moduleProfileNode == null)
            {
                return null;
            }

            return this.GetElementNodeWithNamespace(moduleProfileNode, nodeName_Identity);
        }

        /// <summary>
        /// Get company info from xElement.
        /// </summary>
        /// <param name="moduleProfileNode">Data profile.</param>
        /// <returns>company information.</returns>
        public ICompanyInfo GetCompanyInfo(XElement moduleProfileNode)
        {
            if (moduleProfileNode == null)
            {
                return null;
            }

            XElement xeCompanyInfo = this.GetCompanyInfoNode(moduleProfileNode);
            if (xeCompanyInfo == null)
            {
                return null;
            }

            string logo = this.GetCompanyLogoValue(xeCompanyInfo);
            string website = this.GetCompanyWebsiteValue(xeCompanyInfo);
            string contactInfo = this.GetCompanyContactInfo(xeCompanyInfo);
            string supportInfo = this.GetCompanySupportInfo(xeCompanyInfo);

            // Company info counts as absent unless at least one of logo, website, contact or
            // support has non-blank text.
            if (string.IsNullOrWhiteSpace(logo) && string.IsNullOrWhiteSpace(website) && string.IsNullOrWhiteSpace(contactInfo) && string.IsNullOrWhiteSpace(supportInfo))
            {
                return null;
            }

            return new CompanyInfo(logo, website, contactInfo, supportInfo);
        }

        /// <summary>
        /// Get company information XElement from module profile
        /// </summary>
        /// <param name="moduleProfileNode">Data profile.</param>
        /// <returns>If success, return XElement; otherwise return null.</returns>
        private XElement GetCompanyInfoNode(XElement moduleProfileNode)
        {
            if (moduleProfileNode == null)
            {
                return null;
            }

            return this.GetElementNodeWithNamespace(moduleProfileNode, nodeName_CompanyInfo);
        }

        /// <summary>
        /// Get company logo from XElement.
        /// </summary>
        /// <param name="companyInfoNode">Company information.</param>
        /// <returns>Logo value.</returns>
        private string GetCompanyLogoValue(XElement companyInfoNode)
        {
            if (companyInfoNode == null)
            {
                return string.Empty;
            }

            XElement xeLogo = this.GetElementNodeWithNamespace(companyInfoNode, nodeName_CompanyLogo);
            if (xeLogo == null)
            {
                return string.Empty;
            }

            return xeLogo.Value;
        }

        /// <summary>
        /// Get company webSite From XElement.
        /// </summary>
        /// <param name="companyInfoNode">company information.</param>
        /// <returns>webSite value.</returns>
        private string GetCompanyWebsiteValue(XElement companyInfoNode)
        {
            if (companyInfoNode == null)
            {
                return string.Empty;
            }

            XElement xeWebsite = this.GetElementNodeWithNamespace(companyInfoNode, nodeName_CompanyWebsite);
            if (xeWebsite == null)
            {
                return string.Empty;
            }

            return xeWebsite.Value;
        }

        /// <summary>
        /// Get company contactInfo from XElement.
        /// </summary>
        /// <param name="companyInfoNode">company information.</param>
        /// <returns>Company contact info.</returns>
        private string GetCompanyContactInfo(XElement companyInfoNode)
        {
            if (companyInfoNode == null)
            {
                return string.Empty;
            }

            XElement xeContact = this.GetElementNodeWithNamespace(companyInfoNode, nodeName_CompanyContactInfo);
            if (xeContact != null)
            {
                return xeContact.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Get company supportInfo From XElement.
        /// </summary>
        /// <param name="companyInfoNode">company information.</param>
        /// <returns>Company support info.</returns>
        private string GetCompanySupportInfo(XElement companyInfoNode)
        {
            if (companyInfoNode == null)
            {
                return string.Empty;
            }

            XElement xeSupport = this.GetElementNodeWithNamespace(companyInfoNode, nodeName_CompanySupportInfo);
            if (xeSupport != null)
            {
                return xeSupport.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Get XElement from XElement with specified element name
        /// </summary>
        /// <param name="parentNode">The specified parent root node.</param>
        /// <param name="tagName">Target XElement's name.</param>
        /// <returns>Target XElement. If not found, return null.</returns>
        private XElement GetElementNodeWithNamespace(XElement parentNode, string tagName)
        {
            if (parentNode == null || string.IsNullOrWhiteSpace(tagName))
            {
                return null;
            }

            // get element with namespace
            XNamespace metaNamespace = parentNode.GetDefaultNamespace();
            // Element returns only the first direct child with that name. Duplicates are ignored,
            // and deeper descendants are not searched.
            return parentNode.Element(metaNamespace + tagName);
        }

        /// <summary>
        /// Get List of XElement from XElement with specified element name.
        /// </summary>
        /// <param name="parentNode">The specified parent root node.</param>
        /// <param name="tagName">Target XElement's name.</param>
        /// <returns>Target XElement. If not found, return null.</returns>
        private IEnumerable<XElement> GetElementsNodeWithNamespace(XElement parentNode, string tagName)
        {
            if (parentNode == null || string.IsNullOrWhiteSpace(tagName))
            {
                return null;
            }

            // get element with namespace
            XNamespace metaNamespace = parentNode.GetDefaultNamespace();
            // Only direct children are returned, lazily and in document order. An empty sequence,
            // not null, means none exist.
            return parentNode.Elements(metaNamespace + tagName);
        }
        #endregion
    }
}
