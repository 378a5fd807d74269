/*
 * Parses the shared settings file DataModelInfo.iux into process-wide native save entries,
 * required module data and a tree of per-folder settings, then answers lookups against that tree.
 * GetRoot parses on demand. TryParse hands each top-level element to its parser and keeps the
 * first failure in ParseResult. The Hierarchal element becomes one CommonDataFolderLevel per
 * Folder, each linked to its ConfigDbLevelInfo through CommonData. FullLevelInfo walks from Root
 * along a module id's parts to gather defaults and matching sub-level entries, which
 * GetPreferredConnectionTypes flattens most-specific-first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElnoVan;
using BRIROTO.GUI.Utilities;
using BRIROTO.BasicObjects;
using System.Xml;

namespace BRIROTO.DataModel.ConfigXml
{
    /// <summary>
    /// Process-wide holder of the common settings file; its fields stay filled after the first
    /// parse and are cleared only before the file is parsed again.
    /// </summary>
    internal static class CommonDataFileData
    {
        internal const String m_strXmlTag_Id = "ID";
        const String m_strXmlTag_NativeSaveV1 = "NativeSaveV1";
        const String m_strXmlTag_NativeSaveV2 = "NativeSaveV2";
        const String m_strXmlTag_RequiredData = "RequiredData";
        const String m_strXmlTag_Hierarchal = "Hierarchal";

        /// <summary>
        /// Holds at most one entry. A second NativeSaveV1 element fails the parse, detected by
        /// Value2 already being non-null.
        /// </summary>
        internal static ValuePair<Guid, CacheableObjectData> m_NativeSaveDataV1;
        internal static CacheableObjectData m_NativeSaveDataV2;
        internal static List<ValuePair<Guid, CacheableObjectData>> m_RequiredModuleData = new List<ValuePair<Guid, CacheableObjectData>>();
        /// <summary>
        /// Stays null until a parse of the Hierarchal element succeeds, and GetRoot uses null as
        /// its signal to parse.
        /// </summary>
        static CommonDataFolderLevel RootLevelData;

        internal static CommonDataFolderLevel GetRoot(ConfigDbLevelInfo allData)
        {
            // Locking on the required-data list serialises concurrent first calls, so only one of
            // them reads the file and fills the fields.
            lock (m_RequiredModuleData)
            {
                if (RootLevelData.IsNull())
                {
                    ConfigFileData data = ConfigFileData.GetConfigFileData(CatalogPathInfo.ConfigDirectory + 
                        "\\DataModelInfo.iux").ResponseData;
                    // Clearing first means a repeated parse after a failure does not trip the
                    // duplicate checks on values left from the earlier attempt.
                    m_NativeSaveDataV1 = default(ValuePair<Guid, CacheableObjectData>);
                    m_NativeSaveDataV2 = null;
                    m_RequiredModuleData.Clear();
                    TryParse(data, allData);
                }
            }
            // After a failed parse this is still null, so the next call reads the file again. The
            // failure itself is reported through ParseResult.
            return RootLevelData;
        }

        public static ResultInfo ParseResult { get; private set; }

        public static void TryParse(ConfigFileData fileData, ConfigDbLevelInfo allData)
        {
            // Starts as success and is overwritten only by a null file or a failing element, so it
            // reflects the latest parse.
            ParseResult = ResultInfo.GetSuccessResult();//optimism
            if(fileData.IsNull())
            {
                ParseResult = new ExceptionResult(new Exception("Common XML file must exist and be readable"));
                return;
            }
            ResultInfo result = ResultInfo.GetSuccessResult();
            // Elements are handled in document order and unknown names are ignored. The first
            // failure stops the loop, so later elements, including a Hierarchal one, are not
            // parsed.
            foreach (XmlNode node in fileData.XmlNode)
            {
                if (node.NodeType == XmlNodeType.Comment) { continue; }
                switch (node.Name)
                {
                    case m_strXmlTag_NativeSaveV1: result = ParseNativeSaveV1(node); break;
                    case m_strXmlTag_NativeSaveV2: result = ParseNativeSaveV2(node); break;
                    case m_strXmlTag_RequiredData: result = ParseRequiredInfo(node); break;
                    case m_strXmlTag_Hierarchal: result = ParseHierarchy(node, allData); break;
                    default: result = ResultInfo.GetSuccessResult(); break;
                }
                if (!result.IsSuccess)
                {
                    ParseResult = result;
                    break;
                }
            }
        }

        /// <summary>
        /// Needs an ID guid attribute and a resolvable stored type. The entry pairs that guid with
        /// the resolved type and the XML node.
        /// </summary>
        private static ResultInfo ParseNativeSaveV1(XmlNode xmlNode)
        {
            Guid guid;
            if (!ObjectCatalog.GetGuidAttribute(xmlNode, m_strXmlTag_Id, out guid))
            {
                return new ExceptionResult(new Exception("No ID defined for object in common data"));
            }
            CacheableObjectData data;
            var typeResult = new TypeInfo(xmlNode).GetStoredType();
            if (!typeResult.ResultInfo.IsSuccess)
            {
                return typeResult.ResultInfo;
            }
            data = new CacheableObjectData(typeResult.ResponseData, xmlNode);

            // The duplicate check runs after the data is built, so a second element fails even
            // when it is itself valid.
            if (m_NativeSaveDataV1.Value2 != null)
            {
                if (ObjectCatalog.logger.IsInfoEnabled)
                {
                    ObjectCatalog.logger.Error("More than one Native Save V1 object in common XML file");
                }
                return new ExceptionResult(new Exception("More than one Native Save V1 object in common XML file"));
            }
            m_NativeSaveDataV1.Value1 = guid;
            m_NativeSaveDataV1.Value2 = data;
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Works like the V1 parser but reads no ID. A second NativeSaveV2 element fails.
        /// </summary>
        private static ResultInfo ParseNativeSaveV2(XmlNode xmlNode)
        {
            CacheableObjectData data;
            var typeResult = new TypeInfo(xmlNode).GetStoredType();
            if (!typeResult.ResultInfo.IsSuccess)
            {
                return typeResult.ResultInfo;
            }
            data = new CacheableObjectData(typeResult.ResponseData, xmlNode);

            if (m_NativeSaveDataV2 != null)
            {
                if (ObjectCatalog.logger.IsInfoEnabled)
                {
                    ObjectCatalog.logger.Error("More than one Native Save V2 object in common XML file");
                }
                return new ExceptionResult(new Exception("More than one Native Save V2 object in common XML file"));
            }
            m_NativeSaveDataV2 = data;
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// The node must produce an object that is a ModuleData. Its DataGuid becomes the key,
        /// paired with the stored type and the node.
        /// </summary>
        private static ResultInfo ParseRequiredInfo(XmlNode xmlNode)
        {
            TypeInfo typeInfo = new TypeInfo(xmlNode);
            var objectResult = typeInfo.GetObject();
            if (!objectResult.ResultInfo.IsSuccess)
            {
                return objectResult.ResultInfo;
            }
            ModuleData data = objectResult.ResponseData as ModuleData;
            if (data.IsNull())
            {
                return new ExceptionResult(new Exception("Data specified is not a ModuleData"));
            }
            var typeResult = typeInfo.GetStoredType();
            if (!typeResult.ResultInfo.IsSuccess)
            {
                return typeResult.ResultInfo;
            }
            // Required entries are appended and never checked for duplicates.
            m_RequiredModuleData.Add(new ValuePair<Guid, CacheableObjectData>(data.DataGuid, new CacheableObjectData(typeResult.ResponseData, xmlNode)));
            return ResultInfo.GetSuccessResult();
        }

        #region Hierarchal

        /// <summary>
        /// Parses the whole hierarchy against the given level (Root when reached through GetRoot)
        /// and publishes it only on success, so a failure leaves RootLevelData unchanged.
        /// </summary>
        private static ResultInfo ParseHierarchy(XmlNode rootNode, ConfigDbLevelInfo allData)
        {
            var parseResult = CommonDataFolderLevel.TryParse(rootNode, allData, null);
            if (!(parseResult.ResultInfo.IsSuccess)) { return parseResult.ResultInfo; }
            RootLevelData = parseResult.ResponseData;
            return ResultInfo.GetSuccessResult();
        }

        #endregion

    }


    /// <summary>
    /// Holds per-level settings of type T. DefaultInfo applies to the level itself, and SubInfo
    /// entries apply to child levels whose id part falls in an entry's range.
    /// </summary>
    internal class FullLevelInfo<T>
    {
        /// <summary>
        /// Maps a tree level to its FullLevelInfo and is set by a derived class's static
        /// constructor. As a static of a generic class it is separate for each T, and it stays null
        /// until that derived class is first used.
        /// </summary>
        protected static Func<ConfigDbLevelInfo, FullLevelInfo<T>> GetInfoFromFull;

        /// <summary>
        /// Starts as success and keeps the first failure from TryParse.
        /// </summary>
        public ResultInfo ParseResult = ResultInfo.GetSuccessResult();

        public FullLevelInfo(ConfigDbLevelInfo allData)
        {
            AllData = allData;
        }

        public List<SubLevelInfo<T>> SubInfo { get; private set; }
        public ConfigDbLevelInfo AllData { get; private set; }
        public T DefaultInfo { get; private set; }

        internal const String m_strXmlTag_SubPartLevel = "SubPartLevel";

        /// <summary>
        /// SubPartLevel children become SubInfo entries in order. If any other child exists,
        /// parseData runs on the whole node to fill DefaultInfo, so a node whose only children are
        /// SubPartLevel elements gets no DefaultInfo.
        /// </summary>
        protected ResultInfo TryParse(XmlNode node, Func<XmlNode, ResponseMessage<T>> parseData)
        {
            SubInfo = new List<SubLevelInfo<T>>();
            bool isData = false;
            foreach (XmlNode xmlNode in node.ChildNodes)
            {
                if (xmlNode.Name == m_strXmlTag_SubPartLevel)
                {
                    var subResult = SubLevelInfo<T>.TryParse(xmlNode, parseData);
                    if (!subResult.ResultInfo.IsSuccess)
                    {
                        ParseResult = subResult.ResultInfo;
                        return subResult.ResultInfo;
                    }
                    SubInfo.Add(subResult.ResponseData);
                    continue;
                }
                // Any other node counts here, including Folder elements, text and comments, so a
                // level that has subfolders still gets a DefaultInfo.
                isData = true;
            }
            if (isData)
            {
                var dataResult = parseData(node);
                if (!dataResult.ResultInfo.IsSuccess)
                {
                    ParseResult = dataResult.ResultInfo;
                    return dataResult.ResultInfo;
                }
                DefaultInfo = dataResult.ResponseData;
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Returns this level's default plus those of the parent's sub-level entries whose range
        /// covers this level's id part.
        /// </summary>
        public List<T> GetInfoForThisLevel()
        {
            List<T> returnList = new List<T>();

            if (DefaultInfo.IsNotNull())
            {
                returnList.Add(DefaultInfo);
            }
            ConfigDbLevelInfo parent = AllData.Parent;
            //if the parent is the root node do not add Sub Level data
            if (parent.Parent.IsNull()) { return returnList; }

            var parentInfo = GetInfoFromFull(parent);
            ModuleCatalogIdPart idPart = AllData.DirectoryPath.IdPart;
            //if this is the root nothing else to add
            if (parentInfo.IsNull()) { return returnList; }
            //add sub levels for this level (only sub levels)
            foreach (SubLevelInfo<T> data in parentInfo.SubInfo)
            {
                if (data.SubLevelId.IsInRange(idPart))
                {
                    returnList.Add(data.Data);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Unlike GetInfoForThisLevel this ignores ranges: it returns the default followed by every
        /// sub-level entry in file order.
        /// </summary>
        public List<T> GetAllData()
        {
            List<T> list = new List<T>();
            if (DefaultInfo.IsNotNull())
            {
                list.Add(DefaultInfo);
            }
            foreach (SubLevelInfo<T> data in SubInfo)
            {
                if (data.IsNotNull())
                {
                    list.Add(data.Data);
                }
            }
            return list;
        }

        /// <summary>
        /// Walks down from Root along the id's parts, adding at each level its DefaultInfo and
        /// those SubInfo entries whose range contains the next part. For parts [A, B], Root adds
        /// its default and entries covering A, and level A adds its default and entries covering B.
        /// Level B adds only its default before the loop ends, so the list runs from root to most
        /// specific.
        /// </summary>
        public static ResponseMessage<List<T>> GetAllTypeInfo(ModuleId id)
        {
            List<T> returnList = new List<T>();
            List<ModuleCatalogIdPart> allParts = id.AllIdParts;
            if (allParts.Count == 0)
            {
                return new ResponseMessage<List<T>>(returnList, DateTime.UtcNow);
            }
            // -1 stands for Root, so allParts[idPosition + 1] is the part of the child about to be
            // entered.
            int idPosition = -1;
            ConfigDbLevelInfo level = ConfigDbLevelInfo.Root;
            while (level.IsNotNull())
            {
                FullLevelInfo<T> info = GetInfoFromFull(level);
                if (info.IsNotNull())
                {
                    // A level whose settings failed to parse stops the walk with a failure
                    // response instead of a partial list.
                    if (!info.ParseResult.IsSuccess)
                    {
                        return new ResponseMessage<List<T>>(level.NodeData.ParseResult);
                    }
                    if (info.DefaultInfo.IsNotNull())
                    {
                        returnList.Add(info.DefaultInfo);
                    }
                    if (allParts.Count > idPosition + 1)
                    {
                        foreach (SubLevelInfo<T> data in info.SubInfo)
                        {
                            if(data.SubLevelId.IsInRange(allParts[idPosition + 1]))
                            {
                                returnList.Add(data.Data);
                            }
                        }
                    }
                }
                idPosition++;
                if (idPosition >= allParts.Count)
                {
                    break;
                }
                // If no child has that part, TryGetValue sets level to null and the loop ends with
                // what was gathered so far.
                level.Children.TryGetValue(allParts[idPosition], out level);
            }
            return new ResponseMessage<List<T>>(returnList, DateTime.UtcNow);
        }
    }


    /// <summary>
    /// FullLevelInfo over CommonDataIuxInfo, built from the Hierarchal section: one instance for
    /// the section itself and one per Folder element.
    /// </summary>
    internal class CommonDataFolderLevel : FullLevelInfo<CommonDataIuxInfo>
    {
        public CommonDataFolderLevel(ConfigDbLevelInfo allData) : base(allData)
        {}

        static CommonDataFolderLevel()
        {
            // Makes FullLevelInfo<CommonDataIuxInfo> read a level's settings from its CommonData
            // property, which TryParse fills.
            GetInfoFromFull = (ConfigDbLevelInfo info) => { return info.CommonData; };
        }

        #region Data Parsing
        public FullLevelInfo<CommonDataIuxInfo> Data { get; private set; }
        public Dictionary<ModuleCatalogIdPart, CommonDataFolderLevel> SubLevels { get; private set; }

        const String m_strXmlTag_Folder = "Folder";

        /// <summary>
        /// Folder nodes need a parsable ID attribute. When no level is passed in, the parent's
        /// child for that id part is fetched or created, while the section root is parsed against
        /// the level passed in.
        /// </summary>
        public static ResponseMessage<CommonDataFolderLevel> TryParse(XmlNode xmlNode, ConfigDbLevelInfo allData, ConfigDbLevelInfo parentAllData)
        {
            if (xmlNode.Name == m_strXmlTag_Folder)
            {
                XmlAttribute idPartAttribute = xmlNode.Attributes["ID"];
                if (idPartAttribute.IsNull())
                {
                    if (ObjectCatalog.logger.IsWarnEnabled)
                    {
                        ObjectCatalog.logger.Warn("Folder in hierarchy does not have a Module ID Part");
                    }
                    return new ResponseMessage<CommonDataFolderLevel>(new ExceptionResult(
                        new Exception("Folder in hierarchy does not have a Module ID Part")));
                }
                ModuleCatalogIdPart idPart;
                if (!ModuleCatalogIdPart.TryParse(idPartAttribute.Value, out idPart))
                {
                    if (ObjectCatalog.logger.IsWarnEnabled)
                    {
                        ObjectCatalog.logger.Warn("Unable to parse Module ID Part from Folder in hierarchy");
                    }
                    return new ResponseMessage<CommonDataFolderLevel>(new ExceptionResult(
                        new Exception("Unable to parse Module ID Part from Folder in hierarchy")));
                }
                if (allData.IsNull())
                {
                    allData = parentAllData.GetInitChildForCommonData(idPart);
                }
            }
            CommonDataFolderLevel level = new CommonDataFolderLevel(allData);
            // This link from the tree level to this object is what GetInfoFromFull follows during
            // lookups.
            allData.CommonData = level;
            level.SubLevels = new Dictionary<ModuleCatalogIdPart, CommonDataFolderLevel>();
            var parseResult = level.TryParse(xmlNode, CommonDataIuxInfo.TryParse);
            if (!parseResult.IsSuccess)
            {
                return new ResponseMessage<CommonDataFolderLevel>(parseResult);
            }
            foreach (XmlNode subLevelNode in xmlNode.ChildNodes)
            {
                if (subLevelNode.Name == m_strXmlTag_Folder)
                {
                    // The recursive call passes null with this level as parent, so each subfolder
                    // resolves its own tree level from its ID. The first failing subfolder fails
                    // the whole parse.
                    var subLevelResult = TryParse(subLevelNode, null, allData);
                    if (!subLevelResult.ResultInfo.IsSuccess)
                    {
                        return new ResponseMessage<CommonDataFolderLevel>(subLevelResult);
                    }
                    // Keyed by id part, so for two Folder elements with the same ID only the later
                    // one is kept here.
                    level.SubLevels[subLevelResult.ResponseData.AllData.DirectoryPath.IdPart] = subLevelResult.ResponseData;
                }
            }
            return new ResponseMessage<CommonDataFolderLevel>(level, DateTime.UtcNow);
        }
        #endregion

        #region Utility Functions

        public static ResponseMessage<List<Guid>> GetPreferredConnectionTypes(ModuleId id)
        {
            if (!CommonDataFileData.ParseResult.IsSuccess)
            {
                return new ResponseMessage<List<Guid>>(CommonDataFileData.ParseResult);
            }
            var allTypeResult = FullLevelInfo<CommonDataIuxInfo>.GetAllTypeInfo(id);
            if (!allTypeResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<List<Guid>>(allTypeResult);
            }

            List<Guid> retVal = new List<Guid>();
            List<CommonDataIuxInfo> allInfo = allTypeResult.ResponseData;
            // Walks from the most specific level back to the root, so a deeper level's connections
            // come first and duplicates are kept. For levels root, A and B holding [g1], [] and
            // [g2], the result is [g2, g1].
            for (int levelIndex = allInfo.Count - 1; levelIndex >= 0; levelIndex--)
            {
                retVal.AddRange(allInfo[levelIndex].PreferredConnections);
            }

            return new ResponseMessage<List<Guid>>(retVal, DateTime.MinValue);
        }

        #endregion
    }

    /// <summary>
    /// Settings read from one level's XML: preferred connection guids and an exclude flag.
    /// </summary>
    internal class CommonDataIuxInfo
    {
        public List<Guid> PreferredConnections = new List<Guid>();
        public bool ExcludePrimaryModule = false;

        const String m_strXmlTag_PreferConnection = "PreferConnection";
        const String m_strXmlTag_CatalogExclude = "CatalogExclude";

        public static ResponseMessage<CommonDataIuxInfo> TryParse(XmlNode xmlNode)
        {
            CommonDataIuxInfo returnInfo = new CommonDataIuxInfo();
            ResultInfo result = ResultInfo.GetSuccessResult();
            // Unknown child names leave result untouched, so it still holds the last success.
            foreach (XmlNode innerNode in xmlNode.ChildNodes)
            {
                switch (innerNode.Name)
                {
                    case m_strXmlTag_PreferConnection:
                        result = returnInfo.ParseConnections(innerNode);
                        break;
                    case m_strXmlTag_CatalogExclude:
                        // Set by the element's presence alone; its content is not read.
                        returnInfo.ExcludePrimaryModule = true;
                        break;
                }
                if (!result.IsSuccess)
                {
                    return new ResponseMessage<CommonDataIuxInfo>(result);
                }
            }
            return new ResponseMessage<CommonDataIuxInfo>(returnInfo, DateTime.UtcNow);
        }

        /// <summary>
        /// Reads guids in order from child elements, also named PreferConnection, inside the outer
        /// PreferConnection element, and skips other children. The first missing or unparsable
        /// Connection attribute fails the whole element.
        /// </summary>
        private ResultInfo ParseConnections(XmlNode xmlNode)
        {
            Guid connection;
            foreach (XmlNode connectionNode in xmlNode)
            {
                if (connectionNode.Name != m_strXmlTag_PreferConnection)
                {
                    continue;
                }
                if (!ObjectCatalog.GetGuidAttribute(connectionNode, "Connection", out connection))
                {
                    if (ObjectCatalog.logger.IsErrorEnabled)
                    {
                        ObjectCatalog.logger.Error("failed to parse Connection Guid");
                    }
                    return new ExceptionResult(new Exception("failed to parse Connection Guid"));
                }
                PreferredConnections.Add(connection);
            }
            return ResultInfo.GetSuccessResult();
        }
    }
}
