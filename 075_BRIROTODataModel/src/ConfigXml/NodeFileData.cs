using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.DataModel.ConfigXml
{
    /// <summary>
    /// NodeFileData class
    /// </summary>
    internal class NodeFileData : FullLevelInfo<NodeIuxInfo>
    {
        #region Class Members

        #region constant members

        /// <summary>
        /// Node File Prefix
        /// </summary>
        private const string m_strNodePrefix = "N_";

        #endregion

        #endregion

        #region Class Constructors

        /// <summary>
        /// The static constructor tells the base class how to find this level's node data on a
        /// ConfigDbLevelInfo.
        /// </summary>
        static NodeFileData()
        {
            GetInfoFromFull = info => info.NodeData;
        }

        /// <summary>
        /// NodeFileData
        /// </summary>
        /// <param name="allData"></param>
        private NodeFileData(ConfigDbLevelInfo allData)
            : base(allData)
        {
            
        }

        /// <summary>
        /// Gets node file data.
        /// </summary>
        /// <param name="allData"></param>
        /// <returns></returns>
        public static NodeFileData GetNodeFileData(ConfigDbLevelInfo allData)
        {
            //get the data
            ResponseMessage<ConfigFileData> pluginData = ConfigFileData.GetConfigFileData(allData.DirectoryPath.GetXmlPath(m_strNodePrefix));
            // A failed read still returns an object, carrying the failure in ParseResult, so the
            // level's error stays visible to callers.
            if (pluginData.ResultInfo.IsSuccess == false)
                return new NodeFileData(allData) { ParseResult = pluginData.ResultInfo };
            // Null here means no node file at this level; callers must tell this apart from a
            // failure.
            if (pluginData.ResponseData.IsNull())
                return null;

            //parse the data
            ResponseMessage<NodeFileData> parseData = TryParse(pluginData.ResponseData, allData);
            // A parse failure is kept the same way, and callers read ParseResult instead of a
            // null.
            if (parseData.ResultInfo.IsSuccess == false)
                return new NodeFileData(allData) { ParseResult = parseData.ResultInfo };

            return parseData.ResponseData;
        }

        /// <summary>
        /// Try parsing the config data
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="allData"></param>
        /// <returns></returns>
        private static ResponseMessage<NodeFileData> TryParse(ConfigFileData fileData, ConfigDbLevelInfo allData)
        {
            //If no file info, return null
            if (fileData.IsNull())
                return new ResponseMessage<NodeFileData>(null, DateTime.UtcNow);

            //get the group data
            NodeFileData parsedData = new NodeFileData(allData);

            //get the full level info
            ResultInfo resultInfo = parsedData.TryParse(fileData.XmlNode, NodeIuxInfo.TryParse);
            if (resultInfo.IsSuccess == false)
                return new ResponseMessage<NodeFileData>(resultInfo);

            //Update owner/parent information
            if (parsedData.DefaultInfo.IsNotNull())
                parsedData.DefaultInfo.Owner = parsedData;
            // Owner must be set before StaticNode or DatabaseSearcher are used, since both reach
            // through it.
            foreach (SubLevelInfo<NodeIuxInfo> sublevel in parsedData.SubInfo)
                sublevel.Data.Owner = parsedData;

            return new ResponseMessage<NodeFileData>(parsedData, DateTime.UtcNow);
        }

        /// <summary>
        /// Gets all node data.
        /// </summary>
        /// <returns>
        /// A List&lt;NodeFileData&gt;
        /// </returns>
        public static List<NodeFileData> GetAllNodeData()
        {
            //iterate thru the database finding all node data
            List<NodeFileData> allNodes = new List<NodeFileData>();

            //do a depth-first search for all node data
            Stack<ConfigDbLevelInfo> toSearch = new Stack<ConfigDbLevelInfo>();
            toSearch.Push(ConfigDbLevelInfo.Root);
            // Locking Root covers the whole walk, so Children dictionaries are read under the same
            // lock that guards them elsewhere. Order is depth-first, not sorted.
            lock (ConfigDbLevelInfo.Root)
            {
                while (toSearch.Count > 0)
                {
                    //get the next node
                    ConfigDbLevelInfo curNode = toSearch.Pop();

                    //save the data
                    if (curNode.NodeData.IsNotNull())
                        allNodes.Add(curNode.NodeData);

                    //add all children to the search
                    foreach (ConfigDbLevelInfo child in curNode.Children.Values)
                        toSearch.Push(child);
                }
            }

            return allNodes;
        }

        /// <summary>
        /// Gets the new device info of all node data at this level.
        /// </summary>
        /// <returns>
        /// A List&lt;INewDeviceData&gt;
        /// </returns>
        public List<INewDeviceData> GetAllNodeInfo()
        {
            List<INewDeviceData> allNodeInfo = new List<INewDeviceData>();

            // A level that failed to parse yields an empty list, not an exception.
            if (!ParseResult.IsSuccess)
                return allNodeInfo;

            //go through all node data
            foreach (NodeIuxInfo sublevelNodeData in GetAllData())
            {
                //If this fails, log it
                if (sublevelNodeData.StaticNode.IsNotNull())
                {
                    // One node throwing is logged and skipped, so the other nodes are still
                    // listed.
                    try
                    {
                        // Reading StaticNode may create the node on first use.
                        allNodeInfo.AddRange(sublevelNodeData.StaticNode.GetNewNodes());
                    }
                    catch (Exception ex)
                    {
                        if (ObjectCatalog.logger.IsErrorEnabled)
                            ObjectCatalog.logger.Error("Unexpected exception: GetAllNewDevices", ex);
                    }
                }
            }

            return allNodeInfo;
        }

        /// <summary>
        /// Gets the node data for a specific id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        /// The node data
        /// </returns>
        public static ResponseMessage<NodeIuxInfo> GetNodeData(ModuleId id)
        {
            //get all data stored for that id
            ResponseMessage<List<NodeIuxInfo>> allData = GetAllTypeInfo(id);
            if (allData.ResultInfo.IsSuccess == false)
                return new ResponseMessage<NodeIuxInfo>(allData.ResultInfo);
            List<NodeIuxInfo> nodeData = allData.ResponseData;

            //get the first non-default node data, backwards because the last added object is the most specific to that ID
            for (int index = nodeData.Count - 1; index >= 0; index--)
            {
                // Entries with no node object, such as those whose creation failed, are skipped.
                // If none has one, the result is a success carrying null.
                if (nodeData[index].StaticNode.IsNotNull())
                    return new ResponseMessage<NodeIuxInfo>(nodeData[index], DateTime.UtcNow);
            }
            return new ResponseMessage<NodeIuxInfo>(null, DateTime.UtcNow);
        }

        #endregion
    }
}
