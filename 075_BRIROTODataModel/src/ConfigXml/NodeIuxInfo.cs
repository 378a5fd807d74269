using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using log4net;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.DataModel.ConfigXml
{
    /// <summary>
    /// Class NodeIuxInfo
    /// </summary>
    internal class NodeIuxInfo
    {
        /// <summary>
        /// XmlTag Node
        /// </summary>
        private const string m_strXmlTag_Node = "Node";

        /// <summary>
        /// XmlTag NodeTranslator
        /// </summary>
        private const string m_strXmlTag_NodeTranslator = "NodeTranslator";

        /// <summary>
        /// The node translators
        /// </summary>
        internal Dictionary<Guid, CacheableObjectData> NodeTranslators = new Dictionary<Guid, CacheableObjectData>();

        /// <summary>
        /// The node object created from the node data
        /// </summary>
        private Node m_staticNode;

        /// <summary>
        /// The database searcher
        /// </summary>
        private IDatabaseSearcher m_databaseSearcher;

        /// <summary>
        /// Gets or sets the owning node file data.
        /// </summary>
        internal NodeFileData Owner { get; set; }

        /// <summary>
        /// Gets the node object, creating it on first use.
        /// </summary>
        internal Node StaticNode
        {
            // The node object is created once from the parsed Node data, with its back-reference,
            // original ID and Initialize done under the lock before other threads can see it.
            get
            {
                lock (this)
                {
                    try
                    {
                        //create the node object if not yet done
                        if (m_staticNode.IsNull() && Node.IsNotNull() && Node.CacheableObject.IsNotNull())
                        {
                            ResponseMessage<object> objectResult = new TypeInfo(Node.CacheableObject).GetObject();
                            // A failed creation is recorded on the owner, not thrown, and
                            // m_staticNode stays null, so the next read tries again.
                            if (objectResult.ResultInfo.IsSuccess == false)
                                Owner.ParseResult = objectResult.ResultInfo;
                            m_staticNode = objectResult.ResponseData as Node;
                            if (m_staticNode.IsNotNull())
                            {
                                m_staticNode.NodeData = this;
                                // Owner must be set by then, or this line throws and the catch
                                // below throws again while setting ParseResult.
                                m_staticNode.OriginalId = Owner.AllData.GetIdForLevel();
                                m_staticNode.Initialize();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from creation or Initialize are kept as the owner's parse
                        // result, and the getter returns whatever was assigned.
                        Owner.ParseResult = new ExceptionResult(ex);
                    }
                }
                return m_staticNode;
            }
        }

        /// <summary>
        /// Gets the database searcher, creating it on first use.
        /// </summary>
        internal IDatabaseSearcher DatabaseSearcher
        {
            get
            {
                // Lazy creation under the same instance lock as StaticNode.
                lock (this)
                {
                    if (m_databaseSearcher == null)
                        m_databaseSearcher = new DatabaseSearcher(Owner.AllData);
                    return m_databaseSearcher;
                }
            }
        }

        /// <summary>
        /// Try getting the config info from XML
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <returns></returns>
        internal static ResponseMessage<NodeIuxInfo> TryParse(XmlNode xmlNode)
        {
            NodeIuxInfo parseData = new NodeIuxInfo();

            //iterate thru each node_data_info node
            ResultInfo resultInfo = ResultInfo.GetSuccessResult();
            // Unknown child elements are ignored; the first failing child stops the parse.
            foreach (XmlNode childNode in xmlNode.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case m_strXmlTag_Node:
                        resultInfo = parseData.TryParseNode(childNode);
                        break;
                    case m_strXmlTag_NodeTranslator:
                        resultInfo = parseData.TryParseTranslator(childNode);
                        break;
                }
                if (resultInfo.IsSuccess == false)
                    return new ResponseMessage<NodeIuxInfo>(resultInfo);
            }
            return new ResponseMessage<NodeIuxInfo>(parseData, DateTime.UtcNow);
        }

        /// <summary>
        /// the Node
        /// </summary>
        internal CacheableObjectData Node;

        /// <summary>
        /// Try parsing the node info
        /// </summary>
        /// <returns></returns>
        private ResultInfo TryParseNode(XmlNode xmlNode)
        {
            //get the object type for that revision
            ResponseMessage<Type> typeResult = new TypeInfo(xmlNode).GetStoredType();
            // A later Node element overwrites an earlier one, so only the last one in the element
            // is kept.
            if (typeResult.ResultInfo.IsSuccess == false)
                return typeResult.ResultInfo;

            //save the parsed data
            Node = new CacheableObjectData(typeResult.ResponseData, xmlNode);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Try parsing the Translator info
        /// </summary>
        /// <returns></returns>
        private ResultInfo TryParseTranslator(XmlNode xmlNode)
        {
            //get translator info
            Guid connectionID;
            ResponseMessage<CacheableObjectData> response = ParseNodeTranslator(xmlNode, out connectionID);
            if (response.ResultInfo.IsSuccess == false)
                return response.ResultInfo;

            // Guid.Empty is refused as a translator connection key.
            if (connectionID == Guid.Empty)
                return new ExceptionResult(new Exception("no translator is allowed for the Empty GUID"));

            // Add throws on a repeated connection ID, and this is not caught here.
            NodeTranslators.Add(connectionID, response.ResponseData);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Parse Translator
        /// </summary>
        /// <returns></returns>
        private static ResponseMessage<CacheableObjectData> ParseNodeTranslator(XmlNode xmlNode, out Guid connectionID)
        {
            // Preset so the out parameter is assigned before the failure return.
            connectionID = Guid.Empty;
            //If no ID specified, throw exception
            if (!ObjectCatalog.GetGuidAttribute(xmlNode, "Connection", out connectionID))
            {
                if (ObjectCatalog.logger.IsErrorEnabled)
                    ObjectCatalog.logger.Error("Unable to get IDs for Node.");
                return new ResponseMessage<CacheableObjectData>(new ExceptionResult(new Exception("Unable to get IDs for Node.")));
            }

            //get the object type for that revision
            ResponseMessage<Type> typeResult = new TypeInfo(xmlNode).GetStoredType();
            if (typeResult.ResultInfo.IsSuccess == false)
                return new ResponseMessage<CacheableObjectData>(typeResult);

            return new ResponseMessage<CacheableObjectData>(new CacheableObjectData(typeResult.ResponseData, xmlNode), DateTime.MinValue);
        }
    }
}
