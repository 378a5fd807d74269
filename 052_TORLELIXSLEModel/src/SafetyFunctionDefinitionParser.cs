/*
 * Builds an in-memory catalog of safety function blocks from an XML definition stored as a string
 * resource, and answers lookups against it. Parsing runs in two passes. First, every child of the
 * ItemManifest element becomes a template FunctionBlock keyed by its Guid. Then every group under
 * Groups is read into categories, whose Item elements clone a template by Guid and overlay their
 * own attributes. Each clone is also registered in one of four byte-keyed dictionaries chosen by
 * its group's lane, and the public Get methods search those. The manifest must be filled before
 * the groups are read, and each Guid or lane key may appear only once because every dictionary is
 * filled with Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Reflection;

using TORLELIX.SLE.Interfaces;
using TORLELIX.Logger;
using TORLELIX.Utility;


namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// Safety Function Block Library Parser
   /// </summary>
    public class SafetyFunctionDefinitionParser : ISafetyFunctionDefinition
    {
        #region Constant attribute strings

        /// <summary>
        /// Element names, looked up as direct children of the parsed root.
        /// </summary>
        const string RootSFDElement = "SafetyFunctionsDefinition";
        const string GroupsElement = "Groups";
        const string GroupElement = "Group";
        const string CategoryElement = "Category";
        const string ItemManifestElement = "ItemManifest";

        const string NameAttribute = "Name";

        #region Items Attributes
        /// <summary>
        /// Attribute names read from manifest entries, group Item elements and binding entries;
        /// XElement.Attribute matches names case-sensitively, so the XML must use these exact
        /// spellings.
        /// </summary>
        const string FWTypeAttribute = "FWType";
        const string AlternativeFWTypeAttribute = "AlternativeFWType";
        const string UniqueIdAttribute = "UniqueId";
        const string GuidAttribute = "Guid";
        const string GroupTagAttribute = "GroupTag";
        const string ResourceIdAttribute = "ResourceID";
        const string ShortNameResourceIdAttribute = "ShortNameResourceID";
        const string CategoryResourceIdAttribute = "CategoryResourceID";
        const string ShowInToolboxAttribute = "ShowInToolbox";
        const string DefaultAliasPrefixAttribute = "DefaultAliasPrefix";
        const string AllowManualConnectAttribute = "AllowManualConnect";
        const string BindingFunctionBlocksAttribute = "BindingFunctionBlocks";
        const string FunctionBlockAttribute = "FunctionBlock";
        const string IdAttribute = "Id";
        const string FunctionBlockCategoryAttribute = "FunctionBlockCategory";
        const string FunctionTargetCountAttribute = "FunctionTargetCount";
        const string InputsTypeAttribute = "InputsType";
        const string CategoryItemAttribute = "Item";
        const string ItemTypeAttribute = "Type";
        const string InputCountAttribute = "InputPoints";
        const string InputTerminalTypesAttribute = "InputTerminalTypes";
        const string PulseTestingTypesAttribute = "PulseTestingTypes";
        const string DefaultPulseTestingTypeAttribute = "DefaultPulseTestingType";
        const string InputPinLabelsAttribute = "InputPinLabels";
        const string OutputCountAttribute = "OutputPoints";
        const string PropertiesUIAttribute = "PropertiesUIDesc";    // *.xaml
        const string VmDescAttribute = "VmDesc";
        const string VmArgsDescAttribute = "VmArgsDesc";
        const string MuteTypeAttribute = "MuteType";
        const string OverrideOptionAttribute = "OverrideOption";
        const string ThumbnailsIconAttribute = "ThumbnailsIcon";
        const string FunctionIconAttribute = "FunctionIcon";        // *.ico file
        const string F1StringAttribute = "F1String";
        #endregion

        #region GroupTag values
        /// <summary>
        /// Exact GroupTag texts that GetSafetyFunctionLane maps to lanes; any other text, including
        /// a different letter case, makes parsing throw.
        /// </summary>
        const string SMFGroupTag = "SMF";
        const string LLAGroupTag = "LLA";
        const string LLBGroupTag = "LLB";
        const string SOFGroupTag = "SOF";
        #endregion

        #endregion

        /// <summary>
        /// Backing field for Logger, created on first access and reused afterwards.
        /// </summary>
        static BELMEMEXLogger logger_;
        /// <summary>
        /// 日志对象
        /// </summary>
       [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                if (logger_ == null)
                {
                    // Inside the getter, GetCurrentMethod returns the getter itself, so
                    // DeclaringType is this parser class and the logger is named after it.
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }

        /// <summary>
        /// 解析器需要的定义文件
        /// </summary>
        private string DefinitionFileName
        {
            get;
            set;
        }
        /// <summary>
        /// Cached parsed root; null until RootElement is first read.
        /// </summary>
        XElement rootElement_;

        /// <summary>
        /// Groups in document order, as appended by Parse.
        /// </summary>
        List<ISafetyGroup> groups_ = new List<ISafetyGroup>();

        /// <summary>
        /// Template blocks from the manifest, keyed by Guid; group items clone these rather than
        /// changing them.
        /// </summary>
        Dictionary<Guid, IFunctionBlock> itemsContents = new Dictionary<Guid, IFunctionBlock>();
        /// <summary>
        /// Cloned SMF blocks keyed by UniqueId; items whose UniqueId is 0 are left out.
        /// </summary>
        Dictionary<byte, IFunctionBlock> smfBlocksDictionary_ = new Dictionary<byte, IFunctionBlock>();
        /// <summary>
        /// Cloned LLA-lane blocks keyed by UniqueId, filled like the SMF dictionary.
        /// </summary>
        Dictionary<byte, IFunctionBlock> llaBlockDic_ = new Dictionary<byte, IFunctionBlock>();
        /// <summary>
        /// Cloned LLB-lane blocks keyed by UniqueId, filled like the SMF dictionary.
        /// </summary>
        Dictionary<byte, IFunctionBlock> llbBlockDic_ = new Dictionary<byte, IFunctionBlock>();
        /// <summary>
        /// Software-function blocks keyed by firmware type, plus one extra entry per alternative
        /// firmware type pointing to the same block.
        /// </summary>
        Dictionary<byte, IFunctionBlock> sofBlockDic_ = new Dictionary<byte, IFunctionBlock>();

        /// <summary>
       /// 构造方法
       /// </summary>
        public SafetyFunctionDefinitionParser()
        {

        }



        /// <summary>
       /// 构造方法
       /// </summary>
       /// <param name="fileName">传入父类存储的定义文件名称</param>
        public SafetyFunctionDefinitionParser(string fileName)
        {
            // The name must be set before Parse, because RootElement uses it as the resource key
            // when it loads the XML.
            DefinitionFileName = fileName;
            // Parsing happens inside the constructor, so a malformed or incomplete definition
            // surfaces here as an exception.
            Parse();
        }

        /// <summary>
        /// Safety firmware-type library groups
        /// </summary>
        public List<ISafetyGroup> Groups
        {
            get
            {
                // Returns the live list that Parse appends to, so callers share it with the
                // parser.
                return groups_;
            }
        }

         /// <summary>
        /// 根对象
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        XElement RootElement
        {
            get
            {
                // if already loaded, return it
                if (rootElement_ != null)
                    return rootElement_;

                // Get the attribute string from resource
                string fileContent = Resource.ResourceManager.GetString(DefinitionFileName, Resource.Culture);
                // XElement.Parse throws on malformed XML; on success the tree is cached, and every
                // later read reuses it.
                rootElement_ = XElement.Parse(fileContent);
                return rootElement_;
            }
        }
        /// <summary>
        /// Manifest of Safety Library Items located in the ManifestElement
        /// </summary>
        Dictionary<Guid, IFunctionBlock> ItemsManifest
        {
            get
            {
                return itemsContents;
            }
        }

        /// <summary>
        /// Gives the SMF lookups below access to the same dictionary that ParseCategory fills.
        /// </summary>
        Dictionary<byte, IFunctionBlock> SmfBlocksDictionary
        {
            get
            {
                return smfBlocksDictionary_;
            }
        }
                

        /// <summary>
        /// 通过函数块唯一ID查找LLA函数块
        /// </summary>
        /// <param name="uniqueId">xml文件内已经定义好的唯一ID的值</param>
        public IFunctionBlock GetLLADefinition(byte uniqueId)
        {
            // Returns null rather than throwing when no LLA block is registered under this id; id
            // 0 is never registered.
            if (llaBlockDic_.ContainsKey(uniqueId))
            {
                return llaBlockDic_[uniqueId];
            }
            return null;
        }
        /// <summary>
        /// 通过函数块唯一ID查找LLB函数块
        /// </summary>
        /// <param name="uniqueId">xml文件内已经定义好的唯一ID的值</param>
        public IFunctionBlock GetLLBDefinition(byte uniqueId)
        {
            // Same contract as the LLA lookup, against the LLB-lane dictionary.
            if (llbBlockDic_.ContainsKey(uniqueId))
            {
                return llbBlockDic_[uniqueId];
            }
            return null;
        }

        /// <summary>
        /// 通过fw typeid查找SoftwarFunction
        /// </summary>
        /// <param name="typeId">xml文件内已经定义好的FW类型的值</param>
        public IFunctionBlock GetSOFDefinition(byte typeId)
        {
            // The key here is a firmware type, not a UniqueId; an alternative firmware type listed
            // on a block returns that same block.
            if (sofBlockDic_.ContainsKey(typeId))
            {
                return sofBlockDic_[typeId];
            }
            return null;
        }
        /// <summary>
        /// 通过函数块唯一ID查找SMF函数块
        /// </summary>
        /// <param name="uniqueId">xml文件内已经定义好的唯一ID的值</param>
        public IFunctionBlock GetSMFDefinition(byte uniqueId)
        {
           // Id 0 always returns null, because ParseCategory adds only blocks with a UniqueId
           // above 0.
           if (SmfBlocksDictionary.ContainsKey(uniqueId))
            {
                return SmfBlocksDictionary[uniqueId];
            }
            return null;
        }
        /// <summary>
        /// 查找SMF函数块
        /// </summary>
        /// <param name="fbCategory">函数块类型</param>
        public IFunctionBlock GetSMFDefinition(FunctionBlockCategory fbCategory, InputsType type)
        {
            // Returns the first SMF block, in dictionary enumeration order, whose category and
            // inputs type both match; SMF blocks with UniqueId 0 are not searched.
            foreach (IFunctionBlock item in SmfBlocksDictionary.Values)
            {
                if (item.Category == fbCategory && item.InputsType == type)
                {
                    return item;
                }
            }
            return null;
        }

        public IFunctionBlock GetMutingDefinition(MuteType muteType, OverrideOptions overrideStatus, InputsType overrideInputType)
        {
            // Searches only SMF blocks in the Muting category; mute type, override status and
            // inputs type must all match, otherwise the result is null.
            foreach (IFunctionBlock fb in SmfBlocksDictionary.Values)
            {
                if (fb.Category == FunctionBlockCategory.Muting)
                {
                    if (fb.MutingType == muteType
                        && fb.OverrideStatus == overrideStatus
                        && fb.InputsType == overrideInputType)
                    {
                        return fb;
                    }
                }
            }

            return null;
        }

        public List<InputsType> GetInputsTypes(FunctionBlockCategory fbCategory)
        {
            List<InputsType> inputsTypes = new List<InputsType>();
            // Collects each distinct inputs type once, in the order first met. For example, three
            // blocks of the category with types A, B, A give the list A, B. A category with no
            // blocks gives an empty list.
            foreach (IFunctionBlock item in SmfBlocksDictionary.Values)
            {
                if (item.Category == fbCategory
                    && inputsTypes.Contains(item.InputsType) == false)
                {
                    inputsTypes.Add(item.InputsType);
                }
            }
            return inputsTypes;
        }
      
        /// <summary>
        /// 解析XML文件，生成DOM树
       /// </summary>
       /// <returns>DOM树</returns>
        public List<ISafetyGroup> Parse()
        {
            // The manifest must be read first, because ParseCategoryItem looks up each item's Guid
            // in ItemsManifest. A missing ItemManifest or Groups element makes these calls throw
            // NullReferenceException.
            ParseItemsManifest(RootElement.Element(ItemManifestElement));
           var groupElement= RootElement.Element(GroupsElement);
           // Every child of Groups is treated as a group, whatever its element name.
           foreach (var groupXml in groupElement.Elements())
            {
               var group =ParseGroup(groupXml);
               Groups.Add(group);
            }
            // Groups and the dictionaries only grow and are filled with Add, so Parse must run
            // only once per instance; a second run throws ArgumentException when it re-adds the
            // first manifest Guid.
            return Groups;
        }
  
        #region Parse util functions
        private SafetyGroup ParseGroup(System.Xml.Linq.XElement groupElement)
        {
            SafetyGroup group = null;

            // GroupTag and Name are required; reading Value on a missing attribute throws
            // NullReferenceException.
            string groupTagString = groupElement.Attribute(GroupTagAttribute).Value;
            SafetyFunctionLane groupTag = GetSafetyFunctionLane(groupTagString);
            string groupName = groupElement.Attribute(NameAttribute).Value;

            // Create group
            group = new SafetyGroup(groupTag);
            group.Name = groupName;

            // Add Categories
            foreach (XElement category in groupElement.Elements(CategoryElement))
            {
                // Each category receives the group's lane, which decides the dictionary its items
                // are registered in.
                ISafetyCategory safetyCategory = this.ParseCategory(category, groupTag);
                //下面是添加一个种类的功能块的操作
                group.AddCategory(safetyCategory);

            }
            return group;
        }

        private SafetyFunctionLane GetSafetyFunctionLane(string groupTagString)
        {
            // Get groupTag, check the functionblock groupTag property
            SafetyFunctionLane groupTag = SafetyFunctionLane.Smf;
            // Matching is exact and case-sensitive. For example, "LLA" gives LineDiagnostic, while
            // "lla" reaches the default branch and throws. The initial Smf value is overwritten by
            // every branch that does not throw.
            switch (groupTagString)
            {
                case SMFGroupTag:
                    groupTag = SafetyFunctionLane.Smf;
                    break;
                case LLAGroupTag:
                    groupTag = SafetyFunctionLane.LineDiagnostic;
                    break;
                case LLBGroupTag:
                    groupTag = SafetyFunctionLane.LineDiagnosticB;
                    break;
                case SOFGroupTag:
                    groupTag = SafetyFunctionLane.SoftwareFunction;
                    break;
                default:
                    string msg = string.Format(
                        "Unknown safety function group '{0}'",
                        groupTagString);
                    throw new Exception(msg);
            }
            return groupTag;
        }

        private ISafetyCategory ParseCategory(XElement category, SafetyFunctionLane groupTag)
        {
            ISafetyCategory safetyCategory = null;

            // Category attributes
            string categoryName = category.Attribute(NameAttribute).Value;
            // Name and ResourceID are required here, while ShowInToolbox falls back to false when
            // it is absent or not a valid bool.
            string categoryResourceId = category.Attribute(ResourceIdAttribute).Value;
            bool showInToolbox = GetBoolValue(category, ShowInToolboxAttribute, false);

            safetyCategory = new SafetyCategory(categoryName, categoryResourceId, groupTag, showInToolbox);

            // Add only CategoryItems to category
            foreach (var item in category.Elements(CategoryItemAttribute))
            {
                // Each Item yields a fresh clone, so setting GroupTag here affects only this
                // block.
                IFunctionBlock fb = this.ParseCategoryItem(item);
                fb.GroupTag = groupTag;
                // The registration key depends on the lane: UniqueId for SMF, LLA and LLB, and
                // firmware type for software functions. A key of 0 keeps the block in the category
                // but leaves it unreachable by id. A repeated key within a lane throws
                // ArgumentException from Dictionary.Add.
                switch (groupTag)
                {
                    case SafetyFunctionLane.Smf:
                        if (fb.UniqueId > 0)
                            SmfBlocksDictionary.Add(fb.UniqueId, fb);
                        break;
                    case SafetyFunctionLane.LineDiagnostic:
                        if (fb.UniqueId > 0)
                            llaBlockDic_.Add(fb.UniqueId, fb);
                        break;
                    case SafetyFunctionLane.LineDiagnosticB:
                        if (fb.UniqueId > 0)
                            llbBlockDic_.Add(fb.UniqueId, fb);
                        break;
                    case SafetyFunctionLane.SoftwareFunction:
                        if (fb.FirmwareType > 0)
                        {
                            sofBlockDic_.Add(fb.FirmwareType, fb);
                            // Alternative firmware types
                            if (fb.AlternativeFirmwareTypes != null)
                            {
                                foreach (var alternativeType in fb.AlternativeFirmwareTypes)
                                {
                                    // Example: FWType 5 with AlternativeFWType "6,7" registers the
                                    // same block under 5, 6 and 7, so GetSOFDefinition(6) also
                                    // returns it.
                                    sofBlockDic_.Add(alternativeType, fb);
                                }
                            }
                        }
                        break;
                }

                // The block joins the category whether or not it was registered for lookup.
                safetyCategory.AddChild(fb);
            }
            return safetyCategory;
        }

        private IFunctionBlock ParseCategoryItem(XElement element)
        {
            // These label resources are defined in a Resources.xaml of the GUI
            // assembly connected with the string resource id of this module.
            string guidString = element.Attribute(GuidAttribute).Value;
            string itemType = element.Attribute(ItemTypeAttribute).Value;

            string resourceId = element.Attribute(ResourceIdAttribute).Value;
            // Some default names
            string shortNameResourceId = GetAttributeValue(element, ShortNameResourceIdAttribute);
            string categoryResourceId = GetAttributeValue(element, CategoryResourceIdAttribute);

            bool showInToolbox = GetBoolValue(element, ShowInToolboxAttribute, false);
            bool allowManualConnect = GetBoolValue(element, AllowManualConnectAttribute, true);

            byte fwType = StringToNumber(element, FWTypeAttribute);
            byte uniqueId = StringToNumber(element, UniqueIdAttribute);
            byte functionTargetCount = StringToNumber(element, FunctionTargetCountAttribute);
            // An absent or zero FunctionTargetCount becomes 1, so every parsed block has a count
            // of at least 1.
            if (functionTargetCount < 1)
                functionTargetCount = 1;

            // Direct get string value
            string functionBlockCategoryString = GetAttributeValue(element, FunctionBlockCategoryAttribute);
            string inputsTypeString = GetAttributeValue(element, InputsTypeAttribute);

            string thumbnailsIconFile = GetAttributeValue(element, ThumbnailsIconAttribute);
            string fbIcon = GetAttributeValue(element, FunctionIconAttribute);

            byte[] alternativeFwTypes = GetAlternativeFWType(element);
            string muteTypeString = GetAttributeValue(element, MuteTypeAttribute);
            string overrideOptionString = GetAttributeValue(element, OverrideOptionAttribute);

            // F1 String
            string f1String = GetAttributeValue(element, F1StringAttribute);

            // Default alias name
            string defaultAliasPrefix = GetAttributeValue(element, DefaultAliasPrefixAttribute);

            Guid guid = Guid.Parse(guidString);
            // Indexing throws KeyNotFoundException when the Guid is missing from the manifest, so
            // every group item must match a manifest entry.
            IFunctionBlock fbDef = ItemsManifest[guid];
            // must clone the function block, otherwise it will change the other function block instance which has the same Guid
            var newFb = fbDef.Clone();
            // Set properties
            newFb.ResourceId = resourceId;
            newFb.ShortNameResourceId = shortNameResourceId;
            newFb.CategoryResourceId = categoryResourceId;
            newFb.ThumbnailsIconFileName = thumbnailsIconFile;
            newFb.FunctionIconFileName = fbIcon;
            // Absent FWType and UniqueId are stored as 0, which ParseCategory treats as not to be
            // registered.
            newFb.FirmwareType = fwType;
            newFb.UniqueId = uniqueId;
            newFb.AlternativeFirmwareTypes = alternativeFwTypes;
            newFb.FunctionTargetCount = functionTargetCount;
            newFb.F1String = f1String;

            FunctionBlockCategory category;
            string errorMessage;

            // Parse enum values and convert to enum type
            if (Enum.TryParse(functionBlockCategoryString, out category) == false)
            {
                // FunctionBlockCategory is required: a missing attribute gives null, TryParse
                // fails, and parsing stops with an exception. Enum.TryParse also accepts numeric
                // text such as "2".
                errorMessage = string.Format("Wrong FunctionBlockCategory definition:{0}", functionBlockCategoryString);
                Logger.Debug(errorMessage);
                throw new Exception(errorMessage);
            }
            newFb.Category = category;

            // InputsType
            InputsType inputsType = InputsType.None;
            // The logic function block can be parsed to an none value
            if ((string.IsNullOrWhiteSpace(inputsTypeString) == false) &&
                (Enum.TryParse(inputsTypeString, out inputsType) == false))
            {
                // Reached only when InputsType is present but cannot be parsed; an absent or blank
                // value leaves InputsType.None.
                errorMessage = string.Format("Wrong InputsType definition:{0}", inputsTypeString);
                Logger.Debug(errorMessage);
                throw new Exception(errorMessage);
            }
            MuteType muteType;
            // An absent MuteType leaves the value copied from the template clone, while a present
            // but undefined name throws inside TryParseEnum.
            if (TryParseEnum<MuteType>(muteTypeString, out muteType))
            {
                newFb.MutingType = muteType;
            }

            OverrideOptions overrideOption;
            if (TryParseEnum<OverrideOptions>(overrideOptionString, out overrideOption))
            {
                newFb.OverrideStatus = overrideOption;
            }

            newFb.InputsType = inputsType;

            newFb.ShowInToolbox = showInToolbox;

            newFb.DefaultAliasPrefix = defaultAliasPrefix;

            newFb.AllowManualConnect = allowManualConnect;
            PulseTestingType pulseTestingType = PulseTestingType.None;
            // Pulse testing values never throw here. An absent attribute keeps None, and for
            // unparsable text Enum.TryParse stores the enum's zero value.
            XAttribute pulseTestingTypesAttr = element.Attribute(PulseTestingTypesAttribute);
            if (pulseTestingTypesAttr != null)
            {
                Enum.TryParse(pulseTestingTypesAttr.Value, out pulseTestingType);
            }
            newFb.PulseTestingTypes = pulseTestingType;

            PulseTestingType defaultPlsTestingType = PulseTestingType.None;
            XAttribute defaultPlsTestingTypeAttr = element.Attribute(DefaultPulseTestingTypeAttribute);
            if (defaultPlsTestingTypeAttr != null)
            {
                Enum.TryParse(defaultPlsTestingTypeAttr.Value, out defaultPlsTestingType);
            }
            newFb.DefaultPulseTestingType = defaultPlsTestingType;

            // 解析复合逻辑函数块中的BindingFunctionBlocks节点
            newFb = ParseBindingFunctionBlocks(newFb, element);

            return newFb;
        }

        private IFunctionBlock ParseBindingFunctionBlocks(IFunctionBlock fb, XElement elem)
        {
            // Optional child element; when it is absent the block comes back unchanged.
            var bindingFBs = elem.Element(BindingFunctionBlocksAttribute);
            if (bindingFBs != null)
            {
                foreach (var functionBlockXml in bindingFBs.Elements(FunctionBlockAttribute))
                {
                    // Each binding names a lane with the same GroupTag texts plus a byte Id. For
                    // example, GroupTag "LLA" with Id "4" stores a reference that
                    // GetFunctionBlockDefinition(LineDiagnostic, 4) can resolve later. Only
                    // references are stored, so targets need not be parsed yet. The next line
                    // relies on the clone being a FunctionBlock to reach
                    // BindingFunctionBlockItems.
                    var laneType = GetSafetyFunctionLane(functionBlockXml.Attribute(GroupTagAttribute).Value.ToString());
                    var uniqueId = StringToNumber(functionBlockXml, IdAttribute);
                    (fb as FunctionBlock).BindingFunctionBlockItems.Add(new BindingFunctionBlockItem { GroupTag = laneType, Id = uniqueId });
                }
            }

            return fb;
        }

        /// <summary>
        /// 通过函数块的分支类型级唯一ID编码查找对应的定义
        /// </summary>
        /// <param name="lane">函数块lane分支类型编码</param>
        /// <param name="id">函数块唯一ID编码</param>
        public IFunctionBlock GetFunctionBlockDefinition(SafetyFunctionLane lane, byte id)
        {
            // For SoftwareFunction the id is looked up as a firmware type, and for the other lanes
            // as a UniqueId; a lane outside these four returns null.
            switch (lane)
            {
                case SafetyFunctionLane.Smf:
                    return GetSMFDefinition(id);
                case SafetyFunctionLane.LineDiagnostic:
                    return GetLLADefinition(id);
                case SafetyFunctionLane.LineDiagnosticB:
                    return GetLLBDefinition(id);
                case SafetyFunctionLane.SoftwareFunction:
                    return GetSOFDefinition(id);
                default:
                    break;
            }
            return null;
        }

        private IFunctionBlock ParseFunctionBlock(XElement fb)
        {
            // Name, Guid, InputPoints and OutputPoints are required on every manifest entry; the
            // description attributes are optional and passed as null when absent.
            string name = fb.Attribute(NameAttribute).Value;
            string guidString = fb.Attribute(GuidAttribute).Value;

            string propertiesUI = GetAttributeValue(fb, PropertiesUIAttribute);
            string vmDesc = GetAttributeValue(fb, VmDescAttribute);
            string vmArgsDesc = GetAttributeValue(fb, VmArgsDescAttribute);

            string numberInputsString = fb.Attribute(InputCountAttribute).Value;
            string numberOutpusString = fb.Attribute(OutputCountAttribute).Value;

            Guid guid = Guid.Parse(guidString);
            int numberInputs = ConvertUtil.IntParse(numberInputsString);
            int numOutputs = ConvertUtil.IntParse(numberOutpusString);
            string inputTerminalTypes, intputPinLabels;

            inputTerminalTypes = null;
           var inputTerminalTypesAttr = fb.Attribute(InputTerminalTypesAttribute);
            if (inputTerminalTypesAttr != null)
                inputTerminalTypes = inputTerminalTypesAttr.Value;
            intputPinLabels = GetAttributeValue(fb, InputPinLabelsAttribute);

            // The result is the template that items clone. Lane, ids and resource ids are set
            // later, only on the clones made in ParseCategoryItem.
            FunctionBlock funcBlock = new FunctionBlock(guid, name, numberInputs, inputTerminalTypes, intputPinLabels, numOutputs, propertiesUI, vmDesc, vmArgsDesc);
            return funcBlock;
        }
        /// <summary>
        /// 读取Item定义的xml
        /// </summary>
        /// <param name="contentsElement">XElement对象</param>
        private void ParseItemsManifest(XElement contentsElement)
        {
            //遍历每一个Item节点定义
           foreach (var item in contentsElement.Elements())
           {
                // Every child element is treated as a function block, whatever its element name.
                string itemType = item.Name.LocalName;
                string itemName = item.Attribute(NameAttribute).Value;
                string guidString = item.Attribute(GuidAttribute).Value;
                Guid guid = Guid.Parse(guidString);
                // 解析每一个Function Block
                IFunctionBlock fb = this.ParseFunctionBlock(item);
                if (fb != null)
                    ItemsManifest.Add(guid, fb);

           }
        }


        static byte StringToNumber(XElement element, string attributeName)
        {
            // Starts at 0, so an absent attribute yields 0, which callers read as unset.
            byte num = 0;
            XAttribute attr = element.Attribute(attributeName);
            if (attr != null)
            {
                // Conversion is left to ConvertUtil, which receives num by reference.
                ConvertUtil.StringToNumber(attr.Value, ref num);
            }
            return num;
        }
        /// <summary>
        /// 读xml文件时，节点没有该属性时设置为空
        /// </summary>
        /// <param name="element">节点对象</param>
        /// <param name="attributeName">属性名称</param>
        /// <returns>属性值</returns>
        static string GetAttributeValue(XElement element, string attributeName)
        {
            // Returns null for an absent attribute and an empty string for an attribute written
            // empty, so callers can tell the two apart.
            string val = null;
            XAttribute attr = element.Attribute(attributeName);
            if (attr != null)
            {
                val = attr.Value;
            }
            return val;
        }

        static bool GetBoolValue(XElement element, string attributeName, bool defaultValue)
        {
            string stringValue = GetAttributeValue(element, attributeName);
            bool result = defaultValue;
            // TryParse sets result to false on failure, so the default must be restored here. For
            // example, an absent AllowManualConnect gives null, TryParse fails, and the result
            // goes back to true. bool.TryParse accepts "true" or "false" in any letter case.
            if (bool.TryParse(stringValue, out result) == false)
            {
                result = defaultValue;
            }
            return result; ;
        }

        static byte[] GetAlternativeFWType(XElement element)
        {
            XAttribute attr = element.Attribute(AlternativeFWTypeAttribute);
            // null, not an empty array, means no alternatives; ParseCategory checks for null
            // before iterating.
            if (attr == null)
                return null;

            string alternativeFWTypes = attr.Value;
            return GetAlternativeFWType(alternativeFWTypes);
        }

        static byte[] GetAlternativeFWType(string typeIdsString)
        {
            // check
            if (string.IsNullOrWhiteSpace(typeIdsString))
                return null;

            // Splits on commas only; for example, "6,7" gives the array {6, 7}. Each entry starts
            // at 0 before ConvertUtil writes to it by reference.
            string[] typeIds = typeIdsString.Split(',');
            byte[] fwTypes = new byte[typeIds.Count()];
            for (int i = 0; i < typeIds.Count(); i++)
            {
                ConvertUtil.StringToNumber(typeIds[i], ref fwTypes[i]);
            }
            return fwTypes;
        }

        static bool TryParseEnum<TEnum>(string value, out TEnum result)
            where TEnum : struct
        {
            result = default(TEnum);
            // Blank input is not an error: it returns false with the default value, so callers
            // keep their current setting.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            // IsDefined with a string matches declared names exactly and case-sensitively. So
            // numeric text such as "1", or a misspelled name, is rejected here and throws instead
            // of being parsed.
            if (Enum.IsDefined(typeof(TEnum), value))
            {
                return Enum.TryParse<TEnum>(value, out result);
            }
            else
            {
                string message = string.Format("Undefined Enum value '{0}' for Enum type {1}", value, typeof(TEnum));
                Logger.Debug(message);
                throw new Exception(message);
            }
        }
        #endregion
    }
}
