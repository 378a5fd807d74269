/*
 * Creates, reorders and reads the sub-items of panel devices on a screen by sending JSON command
 * bodies to m_LocalSvc.SendBridgeCommand, and lists screens and tags for device editors. The write
 * paths (block device creation, z-order moves, single object add or insert) build their JSON by
 * string concatenation, post it, and call SetApplicationInvalid only after IsResponseError reports
 * no error. The read paths for states, trend pens and needles share one pattern: enumerate the
 * children under a device path, fetch all their runtime properties in one block request, and copy
 * each value onto a typed object by reflection. They then read the device-level name (and for
 * states the current index) from the parent path. Every public or private entry point swallows
 * exceptions and reports failure through its bool result or an empty or partial return value.
 */
namespace JALROTIX.PVcBridgePackage.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using JALROTIX.PVcBridgePackage.Interfaces;
    using JALROTIX.CommonLibrary.Runtime;
    using JALROTIX.PanelDeviceLibrary.MetaObjects;
    using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
    using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
    using JALROTIX.PVcGlobalDataService.Interfaces;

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
        #region IPVcPanelDevices Implementation

        /// <summary>
        /// Creates devices in one block SETOBJECT request and maps each source device id (the
        /// dictionary key) to the created device, or to null when none was created for it. Returns false on an error response, a
        /// count mismatch or any exception.
        /// </summary>
        private bool CreateDevicesFromXML(string path, int createParams, Dictionary<int, string> deviceXMLData, out Dictionary<int, Device> newDeviceData)
        {
            // Stays false unless the response passes the error check and the count check, so any
            // exception below also yields false.
            bool rt = false;
            // Assigned before the try so the out value is never unassigned, even if the request or
            // parsing throws; on a later exception it may hold a partial map.
            newDeviceData = new Dictionary<int, Device>();

            try
            {
                string blockParams = string.Empty;
                string blockResp = string.Empty;

                // For createParams 1 and one entry {5: X} the finished body is
                // [{"params":[1],"blockRequests":[{"subElem":"5","cmdData":[{"deviceData":X},1]}]},1];
                // each dictionary value is inserted raw, so it must already be valid JSON.
                blockParams += "[{\"params\":[" + createParams.ToString() + "]," + "\"blockRequests\":[";
                foreach (KeyValuePair<int, string> pair in deviceXMLData)
                {
                    blockParams += "{\"subElem\":\"" + pair.Key + "\"";
                    blockParams += ",\"cmdData\":[{\"deviceData\":" + pair.Value + "}," + createParams.ToString() + "]},";
                }
                // Drops the trailing comma left by the last block request before the array is
                // closed.
                blockParams = blockParams.Remove(blockParams.Length - 1, 1);
                blockParams += "]}," + createParams.ToString() + "]";

                blockResp = m_LocalSvc.SendBridgeCommand(path,
                                                         CMD_SETOBJECT,
                                                         blockParams,
                                                         REQ_POST);

                // Only a non-error reply is parsed; an error reply leaves the result false and the
                // map empty.
                if (false == IsResponseError(blockResp))
                {
                    JObject jBlockResp = JObject.Parse(blockResp);
                    JArray blockRespList = (JArray)jBlockResp["blockResponses"];
                    // A reply whose block count differs from the request count is rejected as a
                    // whole, so no devices are reported for a partial reply.
                    if (deviceXMLData.Count == blockRespList.Count)
                    {
                        for (int i = 0; i < blockRespList.Count; i++)
                        {
                            JToken pick = null;
                            pick = blockRespList[i].SelectToken("subElem");
                            // The response subElem is the dictionary key that was sent, so each
                            // result is keyed by the same source device id as its request.
                            int sourceDeviceId = pick.Value<int>();
                            // The created id and type are read from the nested cmdData object of
                            // each block response.
                            pick = blockRespList[i].SelectToken("cmdData.devId");
                            if (pick != null)
                            {
                                Device device = new Device();
                                device.Id = pick.Value<int>();
                                pick = blockRespList[i].SelectToken("cmdData.devType");
                                device.DeviceType = pick.Value<string>();
                                // Dictionary.Add throws on a repeated subElem, which the catch
                                // turns into a false result with only the earlier entries filled
                                // in.
                                newDeviceData.Add(sourceDeviceId, device);
                            }
                            else
                            {
                                // A block response with no devId records the source device id with a null
                                // device, so callers must check each value for null even when the
                                // method returns true.
                                newDeviceData.Add(sourceDeviceId, null);
                            }
                        }
                        // Reached only after every block response has been mapped.
                        SetApplicationInvalid();
                        rt = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return rt;
        }

        bool IPVcPanelDevices.ChangeZOrder(int screenId, List<Device> listDevicesToMove, Device referenceDevice)
        {
            bool rt = false;

            try
            {
                string actionParams = string.Empty;
                string response = string.Empty;
                // The move is addressed to the screen's PanelDevices collection, not to a single
                // device.
                string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices";

                // Builds [[r,r,...],[d1,d2,...]]: the first array repeats the reference device id
                // (or null when no reference device is given) once per device to move, so it pairs
                // position by position with the ids in the second array; for two devices and
                // reference 7 the body is [[7,7],[d1,d2]].
                actionParams = "[[";
                for (int i = 0; i < listDevicesToMove.Count; i++)
                {
                    if (null == referenceDevice)
                    {
                        actionParams += "null,";
                    }
                    else
                    {
                        actionParams += referenceDevice.Id.ToString() + ",";
                    }
                }
                // Removes the trailing comma after the last reference entry before the inner array
                // is closed.
                actionParams = actionParams.Remove(actionParams.Length - 1, 1);
                actionParams += "],";
                actionParams += "[";
                for (int i = 0; i < listDevicesToMove.Count; i++)
                {
                    actionParams += listDevicesToMove[i].Id.ToString() + ",";
                }
                // Same trailing comma removal for the list of moved device ids.
                actionParams = actionParams.Remove(actionParams.Length - 1, 1);
                actionParams += "]]";

                response = m_LocalSvc.SendBridgeCommand(path,
                                                        CMD_MOVESUBELEMENT,
                                                        actionParams,
                                                        REQ_POST);

                // The returned bool depends only on the error check of the reply; nothing in the
                // reply body is read.
                if (false == IsResponseError(response))
                {
                    SetApplicationInvalid();
                    rt = true;
                }
            }
            catch (Exception)
            {
            }

            return rt;
        }

        DataTable IPVcPanelDevices.GetScreenList(int screenId, int deviceId)
        {
            // The table is returned even when filling it fails part way, so callers get whatever
            // rows were added before the exception.
            DataTable dt = new DataTable();

            try
            {
                dt.Columns.Add("ScreenNum", typeof(long));
                dt.Columns.Add("ScreenName", typeof(string));
                // A first row with screen number 0 and an empty name always precedes the real
                // screens.
                DataRow row = dt.NewRow();
                row["ScreenNum"] = 0;
                row["ScreenName"] = string.Empty;
                dt.Rows.Add(row);

                List<uint> screenIdList;
                // The screen numbers and display names come from the global data service, not from
                // the bridge; without that service the table holds only the leading row.
                IPVcGlobalDataService svcGlobalData = Package.GetGlobalService(typeof(SPVcGlobalDataService))
                                                        as IPVcGlobalDataService;
                if (null != svcGlobalData)
                {
                    svcGlobalData.GetScreenNumberList(out screenIdList);
                    foreach (uint tempScreenId in screenIdList)
                    {
                        row = dt.NewRow();
                        string tempScreenName = svcGlobalData.GetScreenDisplayName(tempScreenId);
                        // Screen numbers arrive as uint and are widened to long to match the
                        // ScreenNum column type.
                        row["ScreenNum"] = (long)tempScreenId;
                        row["ScreenName"] = tempScreenName;
                        dt.Rows.Add(row);
                    }
                }
            }
            catch (Exception)
            {
            }

            return dt;
        }

        List<string> IPVcPanelDevices.GetTagList()
        {
            List<string> list = new List<string>();
            // The tag manager is looked up through the global service registered for
            // SPVcBridgeServices rather than taken from this instance.
            IPVcTagManager tm = Package.GetGlobalService(typeof(SPVcBridgeServices))
                                                        as IPVcTagManager;
            if (null != tm)
            {
                tm.GetAllTagNames(out list);
            }
            // Normalizes a missing service or a null out list to an empty list, so the result is
            // never null.
            if (null == list)
            {
                list = new List<string>();
            }
            return list;
        }
        /// <summary>
        /// Fills panelDeviceStates with one State per child of the device's States collection and
        /// returns true, or clears it and returns false on any failure.
        /// </summary>
        private bool GetPanelDeviceStates(int screenId, int deviceId, ref States panelDeviceStates)
        {
            bool rt = false;
            try
            {
                string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId + "/States";
                List<Device> list;
                // Each enumerated child contributes only its id; all other fields come from the
                // property block read below.
                if (EnumDevices(path, out list))
                {
                    // Existing items are replaced, and their order follows the enumeration so that
                    // row i of the block reply lands on Items[i].
                    panelDeviceStates.Items.Clear();
                    for (int i = 0; i < list.Count; i++)
                    {
                        Device d = list[i];
                        State panelDeviceState = new State();
                        panelDeviceState.Id = d.Id;
                        panelDeviceStates.Items.Add(panelDeviceState);
                    }

                    // Flag and Id are left out of the requested property list: Id was already set
                    // from the enumeration.
                    List<string> excludedPropNames = new List<string>();
                    State sTemp = new State();
                    excludedPropNames.Add(GetPropertyName<EditFlagEnum>(() => sTemp.Flag));
                    excludedPropNames.Add(GetPropertyName<int?>(() => sTemp.Id));
                    List<string> propNameList;
                    GetRuntimePropNameList(typeof(State),
                                            excludedPropNames,
                                            out propNameList);

                    string response;
                    // The reply's valBlock is expected to hold one array per device in list order,
                    // and within it one value per entry of propNameList in the same order, which
                    // is how the loops below index it.
                    GetPropertyBlock(path, list, propNameList, out response);

                    JObject jbasicResp = JObject.Parse(response);
                    JArray jvalBlockResp = (JArray)jbasicResp["valBlock"];
                    for (int i = 0; i < jvalBlockResp.Count; i++)
                    {
                        JArray jResp = (JArray)jvalBlockResp[i];
                        object obj = panelDeviceStates.Items[i];
                        for (int j = 0; j < propNameList.Count; j++)
                        {
                            string runtimePropName = propNameList[j];
                            PropertyInfo pInfo;
                            GetPropInfoByRuntimePropName(typeof(State),
                                                            runtimePropName,
                                                            out pInfo);
                            if (pInfo != null)
                            {
                                JToken jToken = jResp[j];
                                // Values that come back as JSON objects are skipped, leaving that
                                // property at its default.
                                if (JTokenType.Object != jToken.Type)
                                {
                                    JValue jProperty = (JValue)jResp[j];
                                    // Enum properties arrive as numbers and go through the mapping
                                    // helpers; a value that does not parse as an int leaves the
                                    // property unchanged.
                                    if (pInfo.PropertyType.Equals(typeof(EnumPatternStyle)))
                                    {
                                        int temp;
                                        bool bRep = Int32.TryParse(jProperty.Value.ToString(), out temp);
                                        if (bRep)
                                        {
                                            object objVal = GetEnumPatternStyleByInt(temp);
                                            pInfo.SetValue(obj, objVal, null);
                                        }
                                    }
                                    else if (pInfo.PropertyType.Equals(typeof(EnumAlignment)))
                                    {
                                        int temp;
                                        bool bRep = Int32.TryParse(jProperty.Value.ToString(), out temp);
                                        if (bRep)
                                        {
                                            object objVal = GetEnumAlignmentByInt(temp);
                                            pInfo.SetValue(obj, objVal, null);
                                        }
                                    }
                                    else if (pInfo.PropertyType.Equals(typeof(EnumStretchMode)))
                                    {
                                        int temp;
                                        bool bRep = Int32.TryParse(jProperty.Value.ToString(), out temp);
                                        if (bRep)
                                        {
                                            object objVal = GetEnumStretchModeByInt(temp);
                                            pInfo.SetValue(obj, objVal, null);
                                        }
                                    }
                                    else if (pInfo.Name.Equals(GetPropertyName<string>(() => sTemp.FontName)))
                                    {
                                        // Quote characters are stripped from the font name string
                                        // before it is stored.
                                        string sVal = jProperty.Value.ToString().Replace("\"", "");
                                        pInfo.SetValue(obj, sVal, null);
                                    }
                                    else if (pInfo.Name.Equals(GetPropertyName<long?>(() => sTemp.Value)))
                                    {
                                        // Convert.ChangeType does not accept a Nullable<T> target
                                        // type, so the value is converted to long first and then
                                        // stored as long?.
                                        object objVal = Convert.ChangeType(jProperty.Value, typeof(long));
                                        long? nullableValue = (long)objVal;
                                        pInfo.SetValue(obj, nullableValue, null);
                                    }
                                    else
                                    {
                                        // All other properties are converted to the reflected
                                        // property type directly; a conversion failure throws and
                                        // aborts the whole read through the catch below.
                                        object objVal = Convert.ChangeType(jProperty.Value, pInfo.PropertyType);
                                        pInfo.SetValue(obj, objVal, null);
                                    }
                                }
                            }
                        }
                    }

                    // The current index and device name are device-level properties, so the path
                    // is switched back from the States collection to the device itself.
                    path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId;
                    object curStateIndexObj = GetCurrentStateIndex(path);
                    // A null read leaves CurrentItemIndex as it was.
                    if (curStateIndexObj != null)
                    {
                        panelDeviceStates.CurrentItemIndex = Convert.ToUInt32(curStateIndexObj);
                    }

                    object nameObj = GetPanelDeviceName(path, typeof(States));
                    if (nameObj != null)
                    {
                        panelDeviceStates.DeviceName = Convert.ToString(nameObj);
                    }

                    List<string> fontList = null;
                    // The font list is taken from this instance's own IPVcSystemInfo
                    // implementation.
                    IPVcSystemInfo svcSysInfo = this;
                    if (null != svcSysInfo)
                    {
                        svcSysInfo.GetFontList(out fontList);
                    }

                    if (null != fontList)
                    {
                        panelDeviceStates.FontList = fontList;
                    }

                    rt = true;
                }
            }
            catch (Exception)
            {
            }

            // On failure the object is reset so callers never see a half-filled item list; unlike
            // the pen and needle readers this also turns off CanAddRemoveItems.
            if (false == rt)
            {
                panelDeviceStates.Items.Clear();
                panelDeviceStates.CanAddRemoveItems = false;
                panelDeviceStates.DeviceName = string.Empty;
            }
            return rt;
        }

        /// <summary>
        /// Same read pattern as the states reader, applied to the Pens collection and TrendPen
        /// items.
        /// </summary>
        private bool GetPanelDevicePens(int screenId, int deviceId, ref TrendPens panelDevicePens)
        {
            bool rt = false;
            try
            {
                string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId + "/Pens";
                List<Device> list;
                if (EnumDevices(path, out list))
                {
                    // Items are rebuilt in enumeration order so row i of valBlock maps to
                    // Items[i].
                    panelDevicePens.Items.Clear();
                    for (int i = 0; i < list.Count; i++)
                    {
                        Device d = list[i];
                        TrendPen panelDevicePen = new TrendPen();
                        panelDevicePen.Id = d.Id;
                        panelDevicePens.Items.Add(panelDevicePen);
                    }

                    List<string> excludedPropNames = new List<string>();
                    TrendPen pTemp = new TrendPen();
                    excludedPropNames.Add(GetPropertyName<EditFlagEnum>(() => pTemp.Flag));
                    excludedPropNames.Add(GetPropertyName<int?>(() => pTemp.Id));
                    List<string> propNameList;
                    GetRuntimePropNameList(typeof(TrendPen),
                                            excludedPropNames,
                                            out propNameList);

                    string response;
                    // Reply rows follow the order of list and columns follow propNameList, as in
                    // the states reader.
                    GetPropertyBlock(path, list, propNameList, out response);

                    JObject jbasicResp = JObject.Parse(response);
                    JArray jvalBlockResp = (JArray)jbasicResp["valBlock"];
                    for (int i = 0; i < jvalBlockResp.Count; i++)
                    {
                        JArray jResp = (JArray)jvalBlockResp[i];
                        object obj = panelDevicePens.Items[i];
                        for (int j = 0; j < propNameList.Count; j++)
                        {
                            string runtimePropName = propNameList[j];
                            PropertyInfo pInfo;
                            GetPropInfoByRuntimePropName(typeof(TrendPen),
                                                            runtimePropName,
                                                            out pInfo);
                            if (pInfo != null)
                            {
                                JToken jToken = jResp[j];
                                if (JTokenType.Object != jToken.Type)
                                {
                                    JValue jProperty = (JValue)jResp[j];

                                    // EnumLineStyle is the only property with special conversion
                                    // here; an unparsable number leaves it unchanged.
                                    if (pInfo.PropertyType.Equals(typeof(EnumLineStyle)))
                                    {
                                        int temp;
                                        bool bRep = Int32.TryParse(jProperty.Value.ToString(), out temp);
                                        if (bRep)
                                        {
                                            object objVal = GetEnumLineStyleByInt(temp);
                                            pInfo.SetValue(obj, objVal, null);
                                        }
                                    }
                                    else
                                    {
                                        // A failed conversion throws and the catch below clears
                                        // the pens.
                                        object objVal = Convert.ChangeType(jProperty.Value, pInfo.PropertyType);
                                        pInfo.SetValue(obj, objVal, null);
                                    }
                                }
                            }
                        }
                    }

                    // DeviceName is read from the device path, not from the Pens collection.
                    path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId;
                    object nameObj = GetPanelDeviceName(path, typeof(TrendPens));
                    if (nameObj != null)
                    {
                        panelDevicePens.DeviceName = Convert.ToString(nameObj);
                    }

                    rt = true;
                }
            }
            catch (Exception)
            {
            }

            // Failure clears the items and name but leaves every other field of the pens object as
            // it was.
            if (false == rt)
            {
                panelDevicePens.Items.Clear();
                panelDevicePens.DeviceName = string.Empty;
            }
            return rt;
        }

        /// <summary>
        /// Same read pattern applied to the Needles collection, with no enum conversions.
        /// </summary>
        private bool GetPanelDeviceNeedles(int screenId, int deviceId, ref Needles panelDeviceNeedles)
        {
            bool rt = false;
            try
            {
                string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId + "/Needles";
                List<Device> list;
                if (EnumDevices(path, out list))
                {
                    panelDeviceNeedles.Items.Clear();
                    for (int i = 0; i < list.Count; i++)
                    {
                        Device d = list[i];
                        Needle panelDeviceNeedle = new Needle();
                        panelDeviceNeedle.Id = d.Id;
                        panelDeviceNeedles.Items.Add(panelDeviceNeedle);
                    }

                    List<string> excludedPropNames = new List<string>();
                    Needle nTemp = new Needle();
                    excludedPropNames.Add(GetPropertyName<EditFlagEnum>(() => nTemp.Flag));
                    excludedPropNames.Add(GetPropertyName<int?>(() => nTemp.Id));
                    List<string> propNameList;
                    GetRuntimePropNameList(typeof(Needle),
                                            excludedPropNames,
                                            out propNameList);

                    string response;
                    GetPropertyBlock(path, list, propNameList, out response);

                    JObject jbasicResp = JObject.Parse(response);
                    JArray jvalBlockResp = (JArray)jbasicResp["valBlock"];
                    for (int i = 0; i < jvalBlockResp.Count; i++)
                    {
                        JArray jResp = (JArray)jvalBlockResp[i];
                        object obj = panelDeviceNeedles.Items[i];
                        for (int j = 0; j < propNameList.Count; j++)
                        {
                            string runtimePropName = propNameList[j];
                            PropertyInfo pInfo;
                            GetPropInfoByRuntimePropName(typeof(Needle),
                                                            runtimePropName,
                                                            out pInfo);
                            if (pInfo != null)
                            {
                                JToken jToken = jResp[j];
                                if (JTokenType.Object != jToken.Type)
                                {
                                    JValue jProperty = (JValue)jResp[j];

                                    // Every needle property goes through Convert.ChangeType, so
                                    // any value that cannot be converted to its property type
                                    // fails the whole read.
                                    object objVal = Convert.ChangeType(jProperty.Value, pInfo.PropertyType);
                                    pInfo.SetValue(obj, objVal, null);
                                }
                            }
                        }
                    }

                    path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId;
                    object nameObj = GetPanelDeviceName(path, typeof(Needles));
                    if (nameObj != null)
                    {
                        panelDeviceNeedles.DeviceName = Convert.ToString(nameObj);
                    }

                    rt = true;
                }
            }
            catch (Exception)
            {
            }

            if (false == rt)
            {
                // Reset on failure so callers see no partial needle list.
                panelDeviceNeedles.Items.Clear();
                panelDeviceNeedles.DeviceName = string.Empty;
            }
            return rt;
        }

        /// <summary>
        /// Reads the current state index of the device at path, returning whatever GetProperty
        /// yields; callers treat a null result as no value.
        /// </summary>
        private object GetCurrentStateIndex(string path)
        {
            object prop;

            string runtimePropName;
            // The design-time property name is mapped to its runtime name on the States type
            // before the read.
            GetRuntimePropName(typeof(States), "CurrentItemIndex", out runtimePropName);
            GetProperty(path, runtimePropName, out prop);

            return prop;
        }

        /// <summary>
        /// Reads the device name stored under the runtime name that objType maps for its DeviceName
        /// property, so the same helper serves States, TrendPens and Needles.
        /// </summary>
        private object GetPanelDeviceName(string path, Type objType)
        {
            object prop;

            string runtimePropName;
            GetRuntimePropName(objType, "DeviceName", out runtimePropName);
            GetProperty(path, runtimePropName, out prop);

            return prop;
        }

        /// <summary>
        /// Creates one object under path with the given runtime property names and values, posting
        /// either an insert (when curStateId is given) or an add; response receives the raw reply,
        /// even when it is an error reply.
        /// </summary>
        private bool NewObject(string path,
                                List<string> rtPropNames,
                                List<object> propVals,
                                out string response,
                                int? curStateId)
        {
            bool rt = false;
            response = string.Empty;
            try
            {
                string bodyParams = string.Empty;

                StringBuilder rtPropNameList = new StringBuilder();
                StringBuilder valList = new StringBuilder();

                // Both lists are joined by ConvertCommaSeparatedString and wrapped in brackets, so
                // names and values must be in the same order to pair up.
                string rtPropNameListStr = ConvertCommaSeparatedString<string>(rtPropNames);
                rtPropNameList.Append("[");
                rtPropNameList.Append(rtPropNameListStr);
                rtPropNameList.Append("]");

                string valListStr = ConvertCommaSeparatedString<Object>(propVals);
                valList.Append("[");
                valList.Append(valListStr);
                valList.Append("]");

                // With curStateId 3 the body is [3,"",[names],[values]]; without it the leading id
                // is dropped and the body is ["",[names],[values]].
                bodyParams = (null != curStateId) ? "[" + curStateId.ToString() + ",\"\"," + rtPropNameList.ToString() + "," + valList.ToString() + "]" : "[\"\"," + rtPropNameList.ToString() + "," + valList.ToString() + "]";

                // The command follows the same null test as the body, so an insert always carries
                // the id and an add never does.
                string reqCmd = (null != curStateId) ? CMD_INSERT : CMD_ADD;
                response = m_LocalSvc.SendBridgeCommand(path,
                                                        reqCmd,
                                                        bodyParams,
                                                        REQ_POST);

                if (false == IsResponseError(response))
                {
                    // Called only after a non-error reply, as in the other write paths.
                    SetApplicationInvalid();
                    rt = true;
                }

            }
            catch (Exception)
            {
            }

            return rt;
        }

        /// <summary>
        /// Maps a raw number to an EnumPatternStyle through explicit cases, so any number matching
        /// no listed member, such as 99, comes back as SOLID instead of an undefined enum value.
        /// </summary>
        private EnumPatternStyle GetEnumPatternStyleByInt(int value)
        {
            switch (value)
            {
                case (int)EnumPatternStyle.HORIZONTAL:
                {
                    return EnumPatternStyle.HORIZONTAL;
                }
                case (int)EnumPatternStyle.VERTICAL:
                {
                    return EnumPatternStyle.VERTICAL;
                }
                case (int)EnumPatternStyle.DIAGONAL_FORWARD:
                {
                    return EnumPatternStyle.DIAGONAL_FORWARD;
                }
                case (int)EnumPatternStyle.DIAGONAL_BACKWARD:
                {
                    return EnumPatternStyle.DIAGONAL_BACKWARD;
                }
                case (int)EnumPatternStyle.CROSS:
                {
                    return EnumPatternStyle.CROSS;
                }
                case (int)EnumPatternStyle.DIAGONAL_CROSS:
                {
                    return EnumPatternStyle.DIAGONAL_CROSS;
                }
                case (int)EnumPatternStyle.GRID:
                {
                    return EnumPatternStyle.GRID;
                }
            }

            // SOLID has no case of its own; its number reaches this fallback and is returned as
            // SOLID.
            return EnumPatternStyle.SOLID;
        }

        /// <summary>
        /// Maps a raw number to an EnumAlignment; any number outside the nine listed members falls
        /// back to CENTER_CENTER.
        /// </summary>
        private EnumAlignment GetEnumAlignmentByInt(int value)
        {
            switch (value)
            {
                case (int)EnumAlignment.TOP_LEFT:
                {
                    return EnumAlignment.TOP_LEFT;
                }
                case (int)EnumAlignment.TOP_CENTER:
                {
                    return EnumAlignment.TOP_CENTER;
                }
                case (int)EnumAlignment.TOP_RIGHT:
                {
                    return EnumAlignment.TOP_RIGHT;
                }
                case (int)EnumAlignment.MIDDLE_LEFT:
                {
                    return EnumAlignment.MIDDLE_LEFT;
                }
                case (int)EnumAlignment.CENTER_CENTER:
                {
                    return EnumAlignment.CENTER_CENTER;
                }
                case (int)EnumAlignment.MIDDLE_RIGHT:
                {
                    return EnumAlignment.MIDDLE_RIGHT;
                }
                case (int)EnumAlignment.BOTTOM_LEFT:
                {
                    return EnumAlignment.BOTTOM_LEFT;
                }
                case (int)EnumAlignment.BOTTOM_CENTER:
                {
                    return EnumAlignment.BOTTOM_CENTER;
                }
                case (int)EnumAlignment.BOTTOM_RIGHT:
                {
                    return EnumAlignment.BOTTOM_RIGHT;
                }
            }

            return EnumAlignment.CENTER_CENTER;
        }

        /// <summary>
        /// Maps a raw number to an EnumStretchMode; a number matching none of the four members
        /// falls back to FILL.
        /// </summary>
        private EnumStretchMode GetEnumStretchModeByInt(int value)
        {
            switch (value)
            {
                case (int)EnumStretchMode.FILL:
                {
                    return EnumStretchMode.FILL;
                }
                case (int)EnumStretchMode.UNIFORM:
                {
                    return EnumStretchMode.UNIFORM;
                }
                case (int)EnumStretchMode.UNIFORM_TO_FILL:
                {
                    return EnumStretchMode.UNIFORM_TO_FILL;
                }
                case (int)EnumStretchMode.NONE:
                {
                    return EnumStretchMode.NONE;
                }
            }
            return EnumStretchMode.FILL;
        }

        /// <summary>
        /// Maps a raw number to an EnumLineStyle; anything other than SOLID or DASH becomes SOLID.
        /// </summary>
        private EnumLineStyle GetEnumLineStyleByInt(int value)
        {
            switch (value)
            {
                case (int)EnumLineStyle.SOLID:
                {
                    return EnumLineStyle.SOLID;
                }
                case (int)EnumLineStyle.DASH:
                {
                    return EnumLineStyle.DASH;
                }
            }
            return EnumLineStyle.SOLID;
        }

        /// <summary>
        /// Returns the member name from a lambda such as () =&gt; sTemp.Flag, giving "Flag", so
        /// excluded and compared names stay in step with the property names.
        /// </summary>
        private static string GetPropertyName<T>(Expression<Func<T>> expr)
        {
            // T must match the property type exactly; otherwise the compiler wraps the member
            // access in a conversion node, and this cast throws.
            var body = (MemberExpression)expr.Body;
            return body.Member.Name;
        }

        #endregion
    }
}
