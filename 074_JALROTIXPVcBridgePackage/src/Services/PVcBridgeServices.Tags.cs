/*
 * Carries out the tag and global-connection operations of the bridge services. Each call builds a
 * path under "/Applications/" plus m_AppId and sends the request through
 * m_LocalSvc.SendBridgeCommand or the GetProperties, SetProperty and EnumDevices helpers. List
 * getters first enumerate the devices under a collection path and then fetch each one by id. Bulk
 * adds pack every tag into one block request and map the block responses back by position. A
 * successful change calls SetApplicationInvalid, and a change to the tag list also fires
 * FireTagListChangedEvent. Most public methods catch every exception and report failure as false,
 * zero ids or an empty list.
 */
namespace JALROTIX.PVcBridgePackage.Services
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using JALROTIX.PVcBridgePackage.Interfaces;
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;
    using JALROTIX.CommonLibrary.Runtime.SecurityManager;
    using JALROTIX.CommonLibrary.Runtime.TagManager;
    using JALROTIX.CommonLibrary.Runtime;
    using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
    using JALROTIX.CommonLibrary.Designtime;
    using JALROTIX.CommonLibrary.Designtime.Events;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class PVcBridgeServices :
    IPVcAlarmManager,
    IPVcCommunicationManager,
    IPVcLocaleManager,
    IPVcRecipeManager,
    IPVcScreenManager,
    IPVcPanelDevices,
    IPVcApplicationManager,
    IPVcEventPublisher,
    SPVcBridgeServices,
    IPVcSecurityManager,
    IPVcSettingsManager,
    IPVcSystemInfo,
    IPVcTagManager
    {
        /// <summary>
        /// Picks which TagManager subtree and which runtime type SetTagProperty works against.
        /// </summary>
        enum TagEnum
        {
            ExternalTag,
            MemoryTag
        }
        
        /// <summary>
        /// Shared body of SetExternalTagProperty and SetMemoryTagProperty. It builds the item path
        /// for the id, converts propName to its runtime name for the matching type, and writes the
        /// value with SetProperty. Returns false when the enum value is unknown or when any step
        /// throws.
        /// </summary>
        bool SetTagProperty(TagEnum tagType, int id, string propName, object propValue)
        {
            bool result = false;
            try
            {
                string path = string.Empty;
                Type t;
                // For example, with m_AppId 2 and id 15 the path is
                // "/Applications/2/TagManager/ExternalTags/15". The invariant culture keeps both
                // numbers as plain digits whatever the current culture is.
                if (tagType == TagEnum.ExternalTag)
                {
                    path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/ExternalTags/" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    t = typeof(JALROTIX.CommonLibrary.Runtime.TagManager.ExternalTag);
                }
                else if (tagType == TagEnum.MemoryTag)
                {
                    path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/MemoryTags/" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    t = typeof(JALROTIX.CommonLibrary.Runtime.TagManager.MemoryTag);
                }
                else
                {
                    // Reached only by a TagEnum value cast from an integer outside the two
                    // members, and it returns before any request is sent.
                    return false;
                }
                string propNameRT = string.Empty;
                // The runtime name goes to SetProperty, but the "Name" check below still uses the
                // caller's name.
                GetRuntimePropName(t, propName, out propNameRT);
                result = SetProperty(path, propNameRT, propValue);
                // Runs whether SetProperty succeeded or not, provided nothing above threw.
                SetApplicationInvalid();
                // Only a successful change of "Name" fires the tag-list event, because other
                // properties do not change the names that tag lists show.
                if (result && propName == "Name")
                {
                    m_PVcTagManagerEventPublisher.FireTagListChangedEvent();
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        //-- interface IPVcTagManager --//
        public bool AddExternalTag(ExternalTag tag, out int id)
        {
            // id stays 0 on every failure path, including a response that parses but has no devId.
            bool result = false;
            id = 0;
            try
            {
                string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/ExternalTags";
                string qry = string.Empty;
                string response = string.Empty;
                Type t = tag.GetType();
                StringBuilder propNames = new StringBuilder();
                StringBuilder propValues = new StringBuilder();
                List<string> propNameList;
                // These ten names go in as the second argument of GetRuntimePropNameList.
                // AddExternalTags passes null in that position instead.
                List<string> excludePropList = new List<string>();
                excludePropList.Add("Name");
                excludePropList.Add("Description");
                excludePropList.Add("Address");
                excludePropList.Add("MaxValue");
                excludePropList.Add("MinValue");
                excludePropList.Add("Scaling");
                excludePropList.Add("RawMin");
                excludePropList.Add("RawMax");
                excludePropList.Add("ScaledMin");
                excludePropList.Add("ScaledMax");
                GetRuntimePropNameList(t, excludePropList, out propNameList);
                string propNameValue = ConvertCommaSeparatedString(propNameList);
                propNames.Append("[");
                propNames.Append(propNameValue);
                propNames.Append("]");
                List<object> valList;
                // Values are read in the order of propNameList, so the i-th value pairs with the
                // i-th name in the query.
                GetRuntimePropValueList(tag, t, propNameList, out valList);
                string propValueValue = ConvertCommaSeparatedString(valList);
                propValues.Append("[");
                propValues.Append(propValueValue);
                propValues.Append("]");
                // The query has the shape ["", [names], [values]], where each bracket holds the
                // comma-joined output of ConvertCommaSeparatedString. AddExternalTags uses the
                // same shape as each block's cmdData.
                qry = "[\"\"," + propNames.ToString() + "," + propValues.ToString() + "]";
                // Posted to the collection path with no id, because the bridge assigns the id.
                response = m_LocalSvc.SendBridgeCommand(path, CMD_ADD, qry, REQ_POST);
                if (!IsResponseError(response))
                {
                    JObject o = JObject.Parse(response);
                    // The new id is read from the first entry of "devices". If the token is
                    // missing or not an integer, the cast throws, the catch leaves result false,
                    // and id remains 0.
                    id = (int)o.SelectToken("devices[0].devId");
                    result = true;
                    m_PVcTagManagerEventPublisher.FireTagListChangedEvent();
                    SetApplicationInvalid();
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// There is no try/catch here, so an exception from GetProperties reaches the caller.
        /// GetExternalTags catches it.
        /// </summary>
        public bool GetExternalTag(int id, out ExternalTag tag)
        {
            bool result = false;
            string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/ExternalTags/" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            result = GetProperties<ExternalTag>(path, out tag);
            if (result)
            {
                // Id is set from the id used in the path, so it matches the id the caller asked
                // for.
                tag.Id = id;
            }
            return result;
        }

        public bool SetExternalTagProperty(int id, string propName, object propValue)
        {
            return SetTagProperty(TagEnum.ExternalTag, id, propName, propValue);
        }
        
        /// <summary>
        /// All or nothing. One failed fetch, a failed enumeration or any exception returns false
        /// with an empty list. An empty device list returns true with an empty list.
        /// </summary>
        public bool GetExternalTags(out List<ExternalTag> tags)
        {
            bool result = false;
            tags = new List<ExternalTag>();
            try
            {
                bool getResult = true;
                string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/ExternalTags";
                List<Device> devList;
                if (EnumDevices(path,  out devList))
                {                    
                    foreach (Device dev in devList)
                    {
                        ExternalTag tag;
                        bool r = GetExternalTag(dev.Id, out tag);
                        if (!r)
                        {
                            getResult = false;
                            // Stops at the first failure. The tags gathered so far are dropped
                            // below.
                            break;
                        }
                        tags.Add(tag);
                    }

                    if (getResult)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            if (!result)
            {
                // Clears any partly filled list so callers never see a subset reported as a
                // failure.
                tags.Clear();
            }
            return result;
        }

        public void DeleteExternalTags(List<int> ids, out List<bool> results)
        {
            DeleteTags(TagEnum.ExternalTag, ids, out results);
        }

        /// <summary>
        /// Adds every tag in one CMD_BLOCK_ADD round trip. ids always has one entry per tag, and an
        /// entry stays 0 when its tag could not be confirmed.
        /// </summary>
        public void AddExternalTags(List<ExternalTag> tags, out List<int> ids)
        {
            ids = new List<int>();
            // Pre-filling with zeros keeps ids aligned with tags, even when the request fails or
            // an exception stops the loop early.
            for (int i = 0; i < tags.Count; i++)
            {
                ids.Add(0);
            }
            try
            {                
                string path = string.Empty;                
                path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/ExternalTags";                
                StringBuilder qrySb = new StringBuilder();
                // The envelope is [{"params":[],"blockRequests":[block, block, ...]}]. With an
                // empty tags list it becomes [{"params":[],"blockRequests":[]}].
                qrySb.Append("[{\"params\":[],\"blockRequests\":[");
                bool first = true;
                foreach (ExternalTag tag in tags)
                {
                    // The flag puts a comma between blocks but never before the first one.
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        qrySb.Append(",");
                    }
                    List<string> propNameList;
                    // null is passed where AddExternalTag passes its name list, so the block takes
                    // whatever name list that call returns for null.
                    GetRuntimePropNameList(tag.GetType(), null, out propNameList);
                    string propNameValue = ConvertCommaSeparatedString(propNameList);
                    List<object> valList;
                    GetRuntimePropValueList(tag, tag.GetType(), propNameList, out valList);
                    string propValueValue = ConvertCommaSeparatedString(valList);
                    qrySb.Append("{\"subElem\":\"\",\"cmdData\":[\"\"," + "[" + propNameValue + "]" + "," + "[" + propValueValue + "]" + "]}");                    
                }
                qrySb.Append("]}]");

                string qry = qrySb.ToString();                                
                string response = m_LocalSvc.SendBridgeCommand(path, CMD_BLOCK_ADD, qry, REQ_POST);                
                if (!IsResponseError(response))
                {
                    JObject o = JObject.Parse(response);                    
                    JArray blockResponses = (JArray)o["blockResponses"];
                    // Ids are matched to tags by position, so this only works when the counts are
                    // equal. If they differ, every id stays 0 and neither SetApplicationInvalid
                    // nor the event runs.
                    if (blockResponses.Count == ids.Count)
                    {
                        for (int i = 0; i < blockResponses.Count; i++)
                        {
                            // Each block response is checked on its own. For three tags where only
                            // the second block reports an error, ids could end as [7, 0, 9].
                            string blockRespResult = blockResponses[i].ToString();                            
                            if (!IsResponseError(blockRespResult))
                            {
                                JToken cmdData = blockResponses[i].SelectToken("cmdData");
                                JArray devices = (JArray)cmdData["devices"];
                                // Only the first device entry of each block is read, which matches
                                // the one tag sent in that block.
                                JToken devId = devices[0].SelectToken("devId");                                
                                ids[i] = (int)devId;                                
                            }
                        }
                        // Runs once after the loop, even if some blocks failed. An exception
                        // inside the loop skips both calls and keeps the ids read so far.
                        SetApplicationInvalid();
                        m_PVcTagManagerEventPublisher.FireTagListChangedEvent();
                    }
                }
            }
            catch (Exception)
            {
            }
        }        

        /// <summary>
        /// Follows the same flow as AddExternalTag against the MemoryTags path, with a four-name
        /// list passed to GetRuntimePropNameList.
        /// </summary>
        public bool AddMemoryTag(MemoryTag tag, out int id)
        {
            bool result = false;
            id = 0;
            try
            {
                string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/MemoryTags";
                string qry = string.Empty;
                string response = string.Empty;
                Type t = tag.GetType();
                StringBuilder propNames = new StringBuilder();
                StringBuilder propValues = new StringBuilder();
                List<string> propNameList;
                List<string> excludePropList = new List<string>();
                excludePropList.Add("Name");
                excludePropList.Add("Description");
                excludePropList.Add("Retentive");
                excludePropList.Add("InitialValue");
                GetRuntimePropNameList(t, excludePropList, out propNameList);
                string propNameValue = ConvertCommaSeparatedString(propNameList);
                propNames.Append("[");
                propNames.Append(propNameValue);
                propNames.Append("]");
                List<object> valList;
                GetRuntimePropValueList(tag, t, propNameList, out valList);
                string propValueValue = ConvertCommaSeparatedString(valList);
                propValues.Append("[");
                propValues.Append(propValueValue);
                propValues.Append("]");
                // Same ["", [names], [values]] shape as the external-tag add.
                qry = "[\"\"," + propNames.ToString() + "," + propValues.ToString() + "]";
                response = m_LocalSvc.SendBridgeCommand(path, CMD_ADD, qry, REQ_POST);
                if (!IsResponseError(response))
                {
                    JObject o = JObject.Parse(response);
                    id = (int)o.SelectToken("devices[0].devId");
                    result = true;
                    m_PVcTagManagerEventPublisher.FireTagListChangedEvent();
                    SetApplicationInvalid();
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Like GetExternalTag, it has no try/catch, so exceptions from GetProperties propagate.
        /// </summary>
        public bool GetMemoryTag(int id, out MemoryTag tag)
        {
            bool result = false;
            string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/MemoryTags/" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            result = GetProperties<MemoryTag>(path, out tag);
            if (result)
            {
                tag.Id = id;
            }            
            return result;
        }

        public bool SetMemoryTagProperty(int id, string propName, object propValue)
        {
            return SetTagProperty(TagEnum.MemoryTag, id, propName, propValue);
        }

        /// <summary>
        /// All or nothing, in the same way as GetExternalTags: any failure returns false and an
        /// empty list.
        /// </summary>
        public bool GetMemoryTags(out List<MemoryTag> tags)
        {
            bool result = false;
            tags = new List<MemoryTag>();
            try
            {
                bool getResult = true;
                string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/MemoryTags";
                List<Device> devList;
                if (EnumDevices(path,  out devList))
                {
                    foreach (Device dev in devList)
                    {
                        MemoryTag tag;
                        bool r = GetMemoryTag(dev.Id, out tag);
                        if (!r)
                        {
                            getResult = false;
                            break;
                        }
                        tags.Add(tag);
                    }

                    if (getResult)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            if (!result)
            {
                tags.Clear();
            }
            return result;
        }

        public void DeleteMemoryTags(List<int> ids, out List<bool> results)
        {
            DeleteTags(TagEnum.MemoryTag, ids, out results);
        }

        /// <summary>
        /// Mirrors AddExternalTags for memory tags: one block per tag, ids matched by position, and
        /// 0 for any tag not confirmed.
        /// </summary>
        public void AddMemoryTags(List<MemoryTag> tags, out List<int> ids)
        {
            ids = new List<int>();
            for (int i = 0; i < tags.Count; i++ )
            {
                ids.Add(0);
            }
            try
            {
                string path = string.Empty;                
                path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/MemoryTags";
                StringBuilder qrySb = new StringBuilder();
                qrySb.Append("[{\"params\":[],\"blockRequests\":[");
                bool first = true;
                foreach(MemoryTag tag in tags)
                {
                    if (first)
                    {
                        first = false; 
                    }
                    else
                    {
                        qrySb.Append(",");
                    }
                    List<string> propNameList;
                    GetRuntimePropNameList(tag.GetType(), null, out propNameList);
                    string propNameValue = ConvertCommaSeparatedString(propNameList);
                    List<object> valList;
                    GetRuntimePropValueList(tag, tag.GetType(), propNameList, out valList);
                    string propValueValue = ConvertCommaSeparatedString(valList);
                    // Each block's cmdData has the same shape as the single-add query.
                    qrySb.Append("{\"subElem\":\"\",\"cmdData\":[\"\"," + "[" + propNameValue + "]" + "," + "[" + propValueValue + "]" + "]}");
                }
                qrySb.Append("]}]");

                string qry = qrySb.ToString();                
                string response = m_LocalSvc.SendBridgeCommand(path, CMD_BLOCK_ADD, qry, REQ_POST);                
                if (!IsResponseError(response))
                {
                    JObject o = JObject.Parse(response);
                    JArray blockResponses = (JArray)o["blockResponses"];
                    if (blockResponses.Count == ids.Count)
                    {
                        for (int i = 0; i < blockResponses.Count; i++)
                        {
                            string blockRespResult = blockResponses[i].ToString();
                            if (!IsResponseError(blockRespResult))
                            {
                                JToken cmdData = blockResponses[i].SelectToken("cmdData");
                                JArray devices = (JArray)cmdData["devices"];
                                JToken devId = devices[0].SelectToken("devId");
                                ids[i] = (int)devId;
                            }
                        }
                        SetApplicationInvalid();
                        m_PVcTagManagerEventPublisher.FireTagListChangedEvent();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Private, and used only by GetSystemTags. This partial offers only reads for system tags.
        /// </summary>
        private bool GetSystemTag(int id, out SystemTag tag)
        {
            bool result = false;
            string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/SystemTags/" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            result = GetProperties<SystemTag>(path, out tag);
            if (result)
            {
                tag.Id = id;
            }
            return result;
        }

        /// <summary>
        /// Enumerates SystemTags and fetches each tag by id, with the same all-or-nothing result as
        /// the other list getters.
        /// </summary>
        public bool GetSystemTags(out List<SystemTag> tags)
        {
            bool result = false;
            tags = new List<SystemTag>();
            try
            {
                bool getResult = true;
                string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/SystemTags";
                List<Device> devList;
                if (EnumDevices(path, out devList))
                {
                    foreach (Device dev in devList)
                    {
                        SystemTag tag;
                        bool r = GetSystemTag(dev.Id, out tag);
                        if (!r)
                        {
                            getResult = false;
                            break;
                        }
                        tags.Add(tag);
                    }
                    if (getResult)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            if (!result)
            {
                tags.Clear();
            }
            return result;
        }

        /// <summary>
        /// Picks the "ReadTagName" or "WriteTagName" property of the connection by the flag and
        /// writes tagName to it. The result is just SetProperty's outcome, and this method calls
        /// neither SetApplicationInvalid nor the tag-list event.
        /// </summary>
        public bool SetGlobalConnTagName(int id, bool isReadTag, string tagName)
        {
            bool result = false;
            try
            {
                string path = string.Empty;
                Type t;
                path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/GlobalConnectionMgr/GlobalConnections/" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                t = typeof(JALROTIX.CommonLibrary.Runtime.TagManager.GlobalConnection);
                string propNameRT = string.Empty;
                string propName = string.Empty;
                if (isReadTag)
                {
                    propName = "ReadTagName";
                }
                else
                {
                    propName = "WriteTagName";
                }
                GetRuntimePropName(t, propName, out propNameRT);
                result = SetProperty(path, propNameRT, tagName);                
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Private, used by GetGlobalConnections. Id is taken from the requested id in the same way
        /// as for tags.
        /// </summary>
        private bool GetGlobalConnection(int id, out GlobalConnection connection)
        {
            bool result = false;
            string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/GlobalConnectionMgr/GlobalConnections/" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            result = GetProperties(path, out connection);
            if (result)
            {
                connection.Id = id;
            }            
            return result;
        }

        public bool GetGlobalConnUpdateRate(out int updateRate)
        {
            bool result = false;
            updateRate = 0;
            try
            {
                string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/GlobalConnectionMgr";
                // A get query lists only property names. The matching set query in
                // SetGlobalConnUpdateRate adds a second array of values.
                string qry = "[[\"TimeDateUpdateRate\"]]";
                string response = m_LocalSvc.SendBridgeCommand(path, CMD_GETPROPERTY, qry, REQ_POST);
                if (!IsResponseError(response))
                {
                    JObject o = JObject.Parse(response);
                    JArray arr = (JArray)o["propvals"];
                    // Exactly one value must come back. Any other count leaves updateRate at 0 and
                    // returns false.
                    if (arr.Count == 1)
                    {
                        updateRate = (int)arr[0];
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public bool SetGlobalConnUpdateRate(int updateRate)
        {
            bool result = false;
            // The accepted range is inclusive: 60 and 3600 pass, while 59 or 3601 return false
            // without sending a request.
            if (updateRate < 60 || updateRate > 3600)
            {
                return false;
            }
            try
            {
                string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/GlobalConnectionMgr";
                StringBuilder qrySb = new StringBuilder();
                // For updateRate 300 the query is [["TimeDateUpdateRate"],[300]].
                qrySb.Append("[[\"TimeDateUpdateRate\"],[");
                qrySb.Append(updateRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
                qrySb.Append("]]");
                string qry = qrySb.ToString();
                string response = m_LocalSvc.SendBridgeCommand(path, CMD_SETPROPERTY, qry, REQ_POST);
                if (!IsResponseError(response))
                {
                    result = true;
                    // Called only after the bridge reports no error.
                    SetApplicationInvalid();
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Enumerates GlobalConnections and fetches each one by id. Any failure clears the list and
        /// returns false.
        /// </summary>
        public bool GetGlobalConnections(out List<GlobalConnection> connections)
        {
            bool result = false;
            connections = new List<GlobalConnection>();
            try
            {
                bool getResult = true;
                string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/GlobalConnectionMgr/GlobalConnections";
                List<Device> devList;
                if (EnumDevices(path,  out devList))
                {
                    foreach (Device dev in devList)
                    {
                        GlobalConnection conn;
                        bool r = GetGlobalConnection(dev.Id, out conn);
                        if (!r)
                        {
                            getResult = false;
                            break;
                        }
                        connections.Add(conn);
                    }

                    if (getResult)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            if (!result)
            {
                connections.Clear();
            }
            return result;
        }

        public bool SetGlobalConnReadTagName(int id, string tagName)
        {
            return SetGlobalConnTagName(id, true, tagName);
        }

        public bool SetGlobalConnWriteTagName(int id, string tagName)
        {
            return SetGlobalConnTagName(id, false, tagName);
        }     
        
        /// <summary>
        /// Gets the Name of every device under AllTags with one block property request, then sorts
        /// the names with CompareTagName. Fails with an empty list if the enumeration, the block
        /// request or the parsing fails.
        /// </summary>
        public bool GetAllTagNames(out List<string> tagNames)
        {
            bool result = false;
            tagNames = new List<string>();
            try
            {
                string path = "/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/TagManager/AllTags";
                List<Device> devList;
                if (EnumDevices(path, out devList))
                {                    
                    string nameRT;
                    // Only the runtime name of Tag's "Name" property is requested, so each row of
                    // the reply has one value.
                    GetRuntimePropName(typeof(Tag), "Name", out nameRT);                    
                    List<string> propNameList = new List<string>();
                    propNameList.Add(nameRT);
                    string blockPropVal;                    
                    // Both checks are needed: the call itself can fail, and it can succeed yet
                    // return an error response.
                    if (GetPropertyBlock(path, devList, propNameList, out blockPropVal) && !IsResponseError(blockPropVal))
                    {
                        JObject o = JObject.Parse(blockPropVal);
                        // valBlock holds one inner array per device, and element 0 of each is the
                        // requested name.
                        JArray arr = (JArray)o["valBlock"];                        
                        for (int i = 0; i < arr.Count; i++)
                        {
                            JArray subArr = (JArray)arr[i];
                            string name = (string)subArr[0];                            
                            tagNames.Add(name);
                        }   
                        // For example, ["$Clock", "Pump", "Alarm"] sorts to ["Alarm", "Pump",
                        // "$Clock"].
                        tagNames.Sort(CompareTagName);                        
                        result = true; 
                    }
                }
            }
            catch (Exception)
            {
            }
            if (!result)
            {
                tagNames.Clear();
            }
            return result;
        }

        /// <summary>
        /// Sort comparer: null names come first, names without a leading "$" come before names with
        /// one, and names in the same group keep String.Compare order.
        /// </summary>
        private static int CompareTagName(string tag1, string tag2)
        {           
            if (tag1 == null)
            {
                if (tag2 == null)
                {
                    return 0;   // null == null   
                }
                else
                {
                    return -1; // null < non-null
                }
            }

            // at this point, tag1 is not null
            if (tag2 == null)
            {
                return 1;   // non-null > null
            }

            // True when both names start with "$" or neither does, so they are compared with each
            // other directly.
            if ((tag1.StartsWith("$") && tag2.StartsWith("$")) ||
                (!tag1.StartsWith("$") && !tag2.StartsWith("$")))
            {
                // String.Compare with two strings uses the current culture's rules, so the order
                // within a group can change with the culture.
                return String.Compare(tag1, tag2);
            }
            else
            {
                // The groups differ here, so the name without "$" sorts first. ("Motor", "$Time")
                // gives -1, and the reverse pair gives 1.
                if (!tag1.StartsWith("$"))
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
        }
    }
}
