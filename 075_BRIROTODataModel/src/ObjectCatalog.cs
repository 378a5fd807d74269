/*
 * Maps module IDs to runtime objects built from the parsed XML configuration: nodes, module data,
 * GUI elements and translators. Most lookups go straight to the per-file data classes. GetNode
 * clones a node template, attaches the connection and an optional base cache, then picks a
 * translator through SetNodeTranslator before initializing the node. Nodes flattens the
 * configuration level tree once, under a lock, and caches the result. The saved-object helpers
 * round-trip a type name and assembly pair through SavedObject and TypeInfo, so an instance of the
 * same type can be created again later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel.ConfigXml;
using TypeInfo = BRIROTO.DataModel.ConfigXml.TypeInfo;
using BRIROTO.DataModel;
using ElnoVan;

using log4net;

namespace BRIROTO.DataModel
{
    public static class ObjectCatalog
    {
        #region Constants

        internal const string m_strXmlTag_Id = "ID";
        internal const string m_strXmlTag_Guid = "GUID";
        internal const string m_strXmlTag_Connection = "Connection";
        internal const string m_strXmlTag_ClassType = "ClassType";
        internal const string m_strXmlTag_Header = "Header";
        internal const string m_strXmlTag_CoreData = "CoreData";
        /// <summary>
        /// Extension of catalog XML files, leading dot included, so it can be appended directly to
        /// a file name.
        /// </summary>
        internal const string XmlFileExtension = ".iux";

        #endregion Constants

        #region Static Variables

        // This will only be instantiated once the first time anything is requested.

        private static List<NodeIuxInfo> m_nodesData = null;

        /// <summary>
        /// Root of the configuration level tree; Nodes also locks on this object, so the cache is
        /// built by at most one thread at a time.
        /// </summary>
        private static ConfigDbLevelInfo m_rootAllXmlData = ConfigDbLevelInfo.Root;

        #endregion Static Variables

        #region Properties

        internal static List<NodeIuxInfo> Nodes
        {
            get
            {
                // Both the null check and the build happen inside the lock, so concurrent first
                // readers cannot build the list twice or see a half-filled one.
                lock (m_rootAllXmlData)
                {
                    if (m_nodesData == null)
                    {
                        // The field is set before the common-data check, so a failed common-data
                        // parse leaves an empty list cached and it is never rebuilt on later
                        // reads.
                        m_nodesData = new List<NodeIuxInfo>();

                        if (!CommonDataFileData.ParseResult.IsSuccess)
                            return m_nodesData;

                        // Depth -> Breadth traverse
                        Stack<ConfigDbLevelInfo> stack = new Stack<ConfigDbLevelInfo>();
                        // A stack gives depth-first order: a level's own nodes are added when it
                        // is popped, before any of its children, and children come off in reverse
                        // of their push order.
                        stack.Push(m_rootAllXmlData);
                        while (stack.Count != 0)
                        {
                            ConfigDbLevelInfo cur = stack.Pop();
                            if (cur.NodeData != null)
                            {
                                // A level whose node file failed to parse adds nothing. Its
                                // children are still pushed.
                                if (cur.NodeData.ParseResult.IsSuccess)
                                    m_nodesData.AddRange(cur.NodeData.GetAllData());
                            }
                            // Children are pushed even when this level's node file failed to
                            // parse, so one bad file does not hide its descendants.
                            foreach (ConfigDbLevelInfo child in cur.Children.Values)
                            {
                                stack.Push(child);
                            }
                        }
                    }

                    return m_nodesData;
                }
            }
        }

        /// <summary>
        /// This feature is not thread-safe.  Set the application path before creating locking a thread or on the main thread to prevent data corruption.
        /// </summary>
        internal static string ApplicationPath
        {
            get;
            set;
        }

        internal static string CommonProgramPath
        {
            get;
            set;
        }

        #endregion Properties

        #region Construction and Destruction

        static ObjectCatalog()
        {
            ApplicationPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // The trailing backslash lets callers append a file or folder name directly.
            CommonProgramPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\";
        }

        #endregion Construction and Destruction

        internal static ILog logger = LogManager.GetLogger(typeof(ObjectCatalog));

        /// <summary>
        /// Subscriptions are held by this WeakEvent rather than by a plain delegate field; the add
        /// and remove accessors below only forward to it.
        /// </summary>
        internal static WeakEvent<EventArgs> s_catalogUpdated = new WeakEvent<EventArgs>();
        public static event EventHandler<EventArgs> CatalogUpdated
        {
            [DebuggerStepThrough]
            add
            {
                s_catalogUpdated.Add(value);
            }
            [DebuggerStepThrough]
            remove
            {
                s_catalogUpdated.Remove(value);
            }
        }

        #region General Methods

        /// <summary>
        /// The int hash of the parts is cast to uint; in the default unchecked context a negative
        /// hash wraps, for example -1 becomes 4294967295.
        /// </summary>
        internal static uint GetHashForId(IList<ModuleCatalogIdPart> parts)
        {
            return (uint)IntHashAlgorithm.GetHashCode(parts.ToArray());
        }

        #endregion General Methods

        #region XML Path Methods

        /// <summary>
        /// Returns one path per ID prefix, each chained to the previous one and starting from an
        /// empty CatalogPathInfo. For parts A, B, C the result is A, then A/B, then A/B/C; an ID
        /// with no parts gives an empty list.
        /// </summary>
        internal static List<CatalogPathInfo> GetXmlSubPaths(ModuleId id, string filePrefix)
        {
            List<CatalogPathInfo> subPath = new List<CatalogPathInfo>();
            CatalogPathInfo newParent = new CatalogPathInfo();
            foreach (ModuleCatalogIdPart part in id.AllIdParts)
            {
                newParent = new CatalogPathInfo(newParent, part);
                subPath.Add(newParent);
            }

            return subPath;
        }

        internal static IList<ModuleCatalogIdPart> LoadIdPartsAtNode(XmlReader reader)
        {
            // Moves back from an attribute to its element if needed, so the element's text content
            // can be read.
            reader.MoveToElement();

            // Splits the element text on dashes and drops empty segments; "3--10" yields two
            // parts, "3" and "10". Reading the content also advances the reader past the element.
            string[] idString = reader.ReadElementContentAsString().Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            List<ModuleCatalogIdPart> toReturn = new List<ModuleCatalogIdPart>();
            ModuleCatalogIdPart idPart;
            foreach (string idPartString in idString)
            {
                if (!ModuleCatalogIdPart.TryParse(idPartString, out idPart))
                    throw new Exception("ID Part isn't valid!");
                toReturn.Add(idPart);
            }

            return toReturn;
        }

        /// <summary>
        /// Lists only immediate subdirectories whose names parse as an ID part; other folders are
        /// ignored, and a missing directory yields an empty list. isXml chooses the XML tree or the
        /// database tree as the root.
        /// </summary>
        internal static List<CatalogPathInfo> GetAllChildPaths(CatalogPathInfo parent, bool isXml)
        {
            List<CatalogPathInfo> paths = new List<CatalogPathInfo>();

            DirectoryInfo currentDirectory = new DirectoryInfo(isXml ? parent.XmlDirectory : parent.DatabaseDirectory);
            if (!currentDirectory.Exists)
                return paths;

            DirectoryInfo[] children = currentDirectory.GetDirectories();

            ModuleCatalogIdPart toAdd;
            foreach (DirectoryInfo child in children)
            {
                if (ModuleCatalogIdPart.TryParse(child.Name, out toAdd))
                    paths.Add(new CatalogPathInfo(parent, toAdd));
            }

            return paths;
        }

        internal static bool GetGuidAttribute(XmlNode xmlNode, string strAttribute, out Guid gID)
        {
            // A missing attribute returns false with Guid.Empty; otherwise the result of the GUID
            // parse is returned.
            XmlAttribute xmlAtt = xmlNode.Attributes[strAttribute];
            if (xmlAtt == null)
            {
                gID = Guid.Empty;
                return false;
            }
            gID = Guid.Empty;
            return Math2.TryParseGuid(xmlAtt.Value, out gID);
        }

        #endregion XML Path Methods

        #region XML File Methods

        #region Save Data in XML

        #region GetNativeSaveLoad

        public static ResponseMessage<INativeSaveLoad> GetNativeSaveLoad()
        {
            // Creates an instance of the configured native save/load type. A failed creation is
            // passed on through ResultInfo, and a null instance casts to null.
            ResponseMessage<object> intermediateResponse = new TypeInfo(CommonDataFileData.m_NativeSaveDataV2.CacheableObject).GetObject();
            return new ResponseMessage<INativeSaveLoad>(null, intermediateResponse.ResultInfo, (INativeSaveLoad)intermediateResponse.ResponseData, DateTime.MinValue);
        }

        #endregion GetNativeSaveLoad

        #endregion Save Data in XML

        #region Module Data and DM Attribute Based

        #region ModuleData

        public static ResponseMessage<HashSet<ModuleData>> GetModuleData(ModuleId id)
        {
            return ModuleDataFileData.GetModuleData(id);
        }

        public static ResponseMessage<HashSet<Guid>> GetModuleDataGuid_NoVer(ModuleId id)
        {
            return ModuleDataFileData.GetModuleDataGuid_NoVer(id);
        }

        #endregion ModuleData

        #region Node

        public static ResponseMessage<Node> GetNode(ModuleId id)
        {
            // Public entry point: no base cache and an unconnected connection.
            return GetNode(null, id, Connection_Unconnected.Instance);
        }

        #endregion Node

        #endregion Module Data and DM Attribute Based

        #region Gui Based

        #region HeaderPanel

        public static ResponseMessage<List<object>> GetActionButtons(ModuleId id)
        {
            return GuiFileData.GetActionButtons(id);
        }

        #endregion HeaderPanel

        #region MainPage

        public static ResponseMessage<object> GetMainPage(ModuleId id)
        {
            return GuiFileData.GetMainPage(id);
        }

        #endregion MainPage

        #endregion Gui Based

        #region OCM Internal Methods

        /// <summary>
        /// Reports failures as result messages rather than exceptions; any exception thrown along
        /// the way is wrapped in an ExceptionResult. A missing node entry for the ID gives an
        /// unsupported-device error.
        /// </summary>
        internal static ResponseMessage<Node> GetNode(Node baseCache, ModuleId id, IConnection connection)
        {
            try
            {
                if (connection.IsNull())
                    connection = Connection_Unconnected.Instance;

                ResponseMessage<NodeIuxInfo> nodeFileData = NodeFileData.GetNodeData(id);
                if (!nodeFileData.ResultInfo.IsSuccess)
                    return new ResponseMessage<Node>(nodeFileData);

                if (nodeFileData.ResponseData.IsNull())
                    return new ResponseMessage<Node>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.UnsupportedDevice_Header, string.Format(My.Resources.Resources.UnsupportedDevice_Message, id.ToString()))));

                // Each call clones the static template without its data, so every returned Node is
                // a separate instance that shares only its NodeData.
                Node node = (Node)(object)nodeFileData.ResponseData.StaticNode.CloneWithoutData();
                node.NodeData = nodeFileData.ResponseData;
                node.OriginalId = id;

                node.SetConnection(connection);

                // WARNING: Problem: TestMX model with Comm I/O would go into infinite loop
                // Solution: Only base cache when required.
                if (!ReferenceEquals(baseCache, null))
                {
                    // A base cache may carry only one child cache, and it must be unconnected or
                    // already use this same connection.
                    if (!ReferenceEquals(baseCache.ChildCache, null))
                        throw new InvalidOperationException("Base Cache already has a child - cannot add another child cache");
                    if (!ReferenceEquals(baseCache.Connection, Connection_Unconnected.Instance) &&
                        !ReferenceEquals(baseCache.Connection, connection))
                        throw new InvalidOperationException("Cannot have a base cache that is connected to a data source");

                    baseCache.CheckDisposed();
                }

                // The translator is chosen before the base cache is attached, so a translator
                // failure returns without changing baseCache. Initialize runs last, once the
                // connection, translator and base cache are all set.
                ResultInfo result = SetNodeTranslator(node, connection);
                if (!result.IsSuccess)
                    return new ResponseMessage<Node>(result);

                if (!ReferenceEquals(baseCache, null))
                    node.SetBaseCache(baseCache, false);

                node.Initialize();
                return new ResponseMessage<Node>(node, DateTime.MinValue);
            }
            catch (Exception exc)
            {
                return new ResponseMessage<Node>(new ExceptionResult(exc));
            }
        }

        /// <summary>
        /// Scans type infos from last to first and stops at the first one with a translator for the
        /// connection's primary type, so later entries take precedence. TryGetValue sets the out
        /// value to null when the key is missing, so if nothing matches, the node's translator is
        /// left unchanged and success is returned.
        /// </summary>
        internal static ResultInfo SetNodeTranslator(Node node, IConnection connection)
        {
            CacheableObjectData cacheableObjectSubNodeData = null;

            var infos = FullLevelInfo<NodeIuxInfo>.GetAllTypeInfo(node.OriginalId);
            if (!infos.ResultInfo.IsSuccess)
                return infos.ResultInfo;

            var curList = infos.ResponseData;
            for (int i = curList.Count - 1; i >= 0; --i)
            {
                if (curList[i].NodeTranslators.TryGetValue(connection.PrimaryConnectionType, out cacheableObjectSubNodeData))
                {
                    break;
                }
            }

            if (cacheableObjectSubNodeData.IsNotNull())
            {
                ResponseMessage<object> intermediateResponse = new TypeInfo(cacheableObjectSubNodeData.CacheableObject).GetObject();
                if (!intermediateResponse.ResultInfo.IsSuccess)
                    return intermediateResponse.ResultInfo;

                node.Translator = (Translator)intermediateResponse.ResponseData;
                node.Translator.Initialize(connection, cacheableObjectSubNodeData.XmlData, node);
            }
            return ResultInfo.GetSuccessResult();
        }

        // Only used by DataManager.UpdateModuleData
        internal static ResultInfo SetModuleDataTranslators(IEnumerable<ModuleData> moduleData, ModuleId moduleID, IConnection connection)
        {
            // A wholly offline connection leaves every item's translator as it is and reports
            // success.
            if (ConnectionExtensions.IsWhollyOffline(connection))
                return ResultInfo.GetSuccessResult();

            ResponseMessage<Dictionary<Guid, CacheableObjectData>> translators = ModuleDataFileData.GetAllTranslators(moduleID, connection.PrimaryConnectionType);
            if (!translators.ResultInfo.IsSuccess)
                return translators.ResultInfo;

            CacheableObjectData cacheableObjectData;
            // Items are updated in place one at a time. A failure returns immediately, leaving
            // earlier items already changed and later ones untouched.
            foreach (ModuleData curData in moduleData)
            {
                // An item only gets a translator when its collection key has an entry whose
                // cacheable object is set; otherwise any previous translator is cleared.
                if (translators.ResponseData.TryGetValue((Guid)curData.CollectionKey, out cacheableObjectData) &&
                    object.ReferenceEquals(cacheableObjectData.CacheableObject, null) == false)
                {
                    ResponseMessage<object> intermediateResponse = new TypeInfo(cacheableObjectData.CacheableObject).GetObject();
                    if (!intermediateResponse.ResultInfo.IsSuccess)
                        return intermediateResponse.ResultInfo;

                    curData.Translator = intermediateResponse.ResponseData as Translator;
                    // The as-cast yields null for a created object of the wrong type, which is
                    // reported as an error instead of leaving the translator null.
                    if (curData.Translator == null)
                        return new ExceptionResult(new Exception("Translator specified for ModuleData, but is not a Translator"));

                    curData.Translator.Initialize(connection, cacheableObjectData.XmlData, curData);
                }
                else
                {
                    curData.Translator = null;
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        #endregion OCM Internal Methods

        #region OCM Helper Methods

        public static IList<INewDeviceData> GetAllNewDevices()
        {
            List<INewDeviceData> toReturn = new List<INewDeviceData>();
            // Returns an empty list when the common data failed to parse; otherwise it
            // concatenates the new-device info of every node file.
            if (!CommonDataFileData.ParseResult.IsSuccess)
                return toReturn;

            List<NodeFileData> allNodes = NodeFileData.GetAllNodeData();
            foreach (NodeFileData curNodeFile in allNodes)
            {
                toReturn.AddRange(curNodeFile.GetAllNodeInfo());
            }

            return toReturn;
        }

        /// <summary>
        /// Records only the object's type name and assembly, not its state; LoadObject later
        /// creates a new instance of that type.
        /// </summary>
        public static ResponseMessage<object> SaveObjectType(object toSave)
        {
            SavedObject toStore = new SavedObject();
            TypeInfo storedType = new TypeInfo(toSave.GetType());
            toStore.Type = storedType.Type;
            toStore.Assembly = storedType.Assembly;

            return new ResponseMessage<object>(toStore, DateTime.MinValue);
        }

        internal static TypeInfo GetTypeInfo(object saveObject)
        {
            // This direct cast throws InvalidCastException for anything that is not a SavedObject,
            // unlike LoadObject, which checks first.
            SavedObject saveInfo = (SavedObject)saveObject;
            return new TypeInfo(saveInfo.Type, saveInfo.Assembly);
        }

        internal static object GetSavedObjectType(TypeInfo info)
        {
            return new SavedObject { Type = info.Type, Assembly = info.Assembly };
        }

        /// <summary>
        /// Marked serializable so the token returned by SaveObjectType can go through serializers
        /// that require the attribute.
        /// </summary>
        [System.Serializable()]
        private class SavedObject
        {
            public string Type;
            public string Assembly;
        }

        public static ResponseMessage<object> LoadObject(object savedType)
        {
            SavedObject storedObject = savedType as SavedObject;
            // Null or foreign data throws before the try block, so it is not logged or returned as
            // a result message.
            if (storedObject == null)
                throw new ArgumentException("Cannot load saved data.  Attempted to load unrecognized data", "savedType");

            try
            {
                TypeInfo storedTypeInfo = new TypeInfo(storedObject.Type, storedObject.Assembly);
                ResponseMessage<object> toLoad = storedTypeInfo.GetObject();

                // A failed creation is returned through ResultInfo; only thrown exceptions are
                // logged.
                return new ResponseMessage<object>(null, toLoad.ResultInfo, toLoad.ResponseData, DateTime.MinValue);
            }
            catch (Exception exc)
            {
                if (logger.IsErrorEnabled) logger.Error("Unexpected exception: LoadObject", exc);
                return new ResponseMessage<object>(exc);
            }
        }

        #endregion OCM Helper Methods

        #endregion XML File Methods
    }
}
