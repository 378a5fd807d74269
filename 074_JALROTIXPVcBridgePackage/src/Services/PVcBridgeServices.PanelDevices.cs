using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

//Data
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Runtime;
using Newtonsoft.Json.Linq;

namespace JALROTIX.PVcBridgePackage.Services
{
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
        #region //IPVcPanelDevice Implementation
        /// <summary>
        /// Get all properties of panel device according to type
        /// </summary>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="deviceId">deivce id</param>
        /// <param name="metaObject">var to hold the properties</param>
        /// <returns>true successfully get the properties</returns>
        bool IPVcPanelDevices.GetPanelDeviceProperties(int screenId, int deviceId, ref MetaObject metaObject)
        {
            bool bRet = false;
            string path = string.Empty;

            try
            {
                // UpdateRuntime is switched off while the loaded values are copied in, so filling
                // the object raises no OnChange, and the old setting is put back afterwards. If
                // GetPropertiesByRef throws, the catch below skips the restore and the flag stays
                // false.
                bool oldVal = metaObject.UpdateRuntime;
                metaObject.UpdateRuntime = false;   //To set data without triggering OnChange event

                path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId;

                bRet = GetPropertiesByRef<MetaObject>(path, ref metaObject);
                metaObject.UpdateRuntime = oldVal; //Restore the value

                // get states runtime properties
                if (bRet)
                {
                    // Exact type matches are used, so a subclass of any type listed here gets no
                    // sub-records loaded. Push button types read the States they inherit from
                    // PushButton. Trend loads its pens, and AnalogGauge loads its needles.
                    if (metaObject.GetType().Equals(typeof(MOMultistateIndicator)))
                    {
                        MOMultistateIndicator ob = (MOMultistateIndicator)metaObject;
                        States sts = ob.States;
                        // The sub-record result overwrites bRet, so a device whose properties
                        // loaded but whose states failed still reports false.
                        bRet = GetPanelDeviceStates(screenId, deviceId, ref sts);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOMaintainedPushButton)))
                    {
                        MOMaintainedPushButton ob = (MOMaintainedPushButton)metaObject;
                        States sts = ob.States;
                        bRet = GetPanelDeviceStates(screenId, deviceId, ref sts);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOMomentaryPushButton)))
                    {
                        MOMomentaryPushButton ob = (MOMomentaryPushButton)metaObject;
                        States sts = ob.States;
                        bRet = GetPanelDeviceStates(screenId, deviceId, ref sts);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOMultistatePushButton)))
                    {
                        MOMultistatePushButton ob = (MOMultistatePushButton)metaObject;
                        States sts = ob.States;
                        bRet = GetPanelDeviceStates(screenId, deviceId, ref sts);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOLatchedPushButton)))
                    {
                        MOLatchedPushButton ob = (MOLatchedPushButton)metaObject;
                        States sts = ob.States;
                        bRet = GetPanelDeviceStates(screenId, deviceId, ref sts);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOEnableSecurity)))
                    {
                        MOEnableSecurity ob = (MOEnableSecurity)metaObject;
                        States sts = ob.States;
                        bRet = GetPanelDeviceStates(screenId, deviceId, ref sts);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOListSelector)))
                    {
                        MOListSelector ob = (MOListSelector)metaObject;
                        States sts = ob.States;
                        bRet = GetPanelDeviceStates(screenId, deviceId, ref sts);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOListIndicator)))
                    {
                        MOListIndicator ob = (MOListIndicator)metaObject;
                        States sts = ob.States;
                        bRet = GetPanelDeviceStates(screenId, deviceId, ref sts);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOScreenSelector)))
                    {
                        MOScreenSelector ob = (MOScreenSelector)metaObject;
                        States sts = ob.States;
                        bRet = GetPanelDeviceStates(screenId, deviceId, ref sts);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOTrend)))
                    {
                        MOTrend ob = (MOTrend)metaObject;
                        TrendPens trendPens = ob.TrendPens;
                        bRet = GetPanelDevicePens(screenId, deviceId, ref trendPens);
                    }
                    else if (metaObject.GetType().Equals(typeof(MOAnalogGauge)))
                    {
                        MOAnalogGauge ob = (MOAnalogGauge)metaObject;
                        Needles needles = ob.Needles;
                        bRet = GetPanelDeviceNeedles(screenId, deviceId, ref needles);
                    }
                }
            }
            catch (Exception) { }
            // Every exception, including a null metaObject, is swallowed and reported as false.
            return bRet;
        }

        /// <summary>
        /// Get panel device name
        /// </summary>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="deviceId">deivce id</param>
        /// <param name="name">var to hold the name</param>
        /// <returns>true successfully get the name</returns>
        bool IPVcPanelDevices.GetPanelDeviceName(int screenId, int deviceId, out string name)
        {
            bool bRet = false;
            name = string.Empty;
            string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId;
            string szProp = "Name";
            object value;

            bRet = GetProperty(path, szProp, out value);
            if (bRet)
            {
                // A stored Name that is not a string counts as failure, and name stays empty.
                string strval = value as string;
                if (strval != null)
                    name = strval;
                else
                    bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Get panel device image
        /// </summary>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="deviceId">deivce id</param>
        /// <param name="metaObject">target param</param>
        /// <returns>true successfully get the image data</returns>
        bool IPVcPanelDevices.GetPanelDeviceSnapshot(int screenId, int deviceId, ref MetaObject metaObject)
        {
            bool bRet = false;
            string path = string.Empty;
            string newPath = string.Empty;
            try
            {
                path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId;
                // The bridge answers the image request with a path, which is stored as is. Only an
                // exception makes this return false, and an error text in the reply is stored as
                // the path.
                newPath = m_LocalSvc.SendBridgeCommand(path, CMD_GETIMAGE, "", REQ_GET);

                metaObject.SnapshotPath = newPath;
                bRet = true;
            }
            catch (Exception) { }
            return bRet;
        }

        /// <summary>
        /// Set panel device position only
        /// </summary>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="deviceId">deivce id</param>
        /// <param name="metaObjectType">type of the deivce</param>
        /// <param name="nPosX">value x</param>
        /// <param name="nPosY">value y</param>
        /// <param name="nWidth">value width</param>
        /// <param name="nHeight">value height</param>
        /// <returns>true successfully set the position value</returns>
        bool IPVcPanelDevices.SetPanelDevicePosition(int screenId, int deviceId, Type metaObjectType, int nPosX, int nPosY, int nWidth, int nHeight)
        {
            bool bRet = false;
            string path = string.Empty;

            try
            {
                // The path stops at PanelDevices, and the device is addressed through idList,
                // because SetProperties takes a list of ids.
                path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices";

                List<int> idList = new List<int>();
                idList.Add(deviceId);

                List<List<string>> propertyNamesList = new List<List<string>>();
                List<string> propertyNames = new List<string>();
                string name;
                // The name list and the value list must keep the same order: width, height, X,
                // then Y. Changing one without the other writes the wrong value to each property.
                GetRuntimePropName(metaObjectType, "AbsWidth", out name);
                propertyNames.Add(name);
                GetRuntimePropName(metaObjectType, "AbsHeight", out name);
                propertyNames.Add(name);
                GetRuntimePropName(metaObjectType, "AbsX", out name);
                propertyNames.Add(name);
                GetRuntimePropName(metaObjectType, "AbsY", out name);
                propertyNames.Add(name);
                propertyNamesList.Add(propertyNames);

                List<List<object>> propertyValsList = new List<List<object>>();
                List<object> propertyVals = new List<object>();
                propertyVals.Add(nWidth);
                propertyVals.Add(nHeight);
                propertyVals.Add(nPosX);
                propertyVals.Add(nPosY);
                propertyValsList.Add(propertyVals);

                bRet = SetProperties(path, idList, propertyNamesList, propertyValsList);

            }
            catch (Exception) { }

            return bRet;
        }

        /// <summary>
        /// Set panel device property which is according to type
        /// </summary>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="deviceId">deivce id</param>
        /// <param name="metaObjectType">type of panel device</param>
        /// <param name="propName">name of the property to set</param>
        /// <param name="propValue">value of the property</param>
        /// <returns>true successfully set the value</returns>
        bool IPVcPanelDevices.SetPanelDeviceProperty(int screenId, int deviceId, Type metaObjectType, string propName, object propValue)
        {
            string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId;
            string name = string.Empty;

            // Design property names are mapped to their runtime names for the device type before
            // sending. Its return value is ignored, so a failed lookup sends the name it leaves in
            // place.
            GetRuntimePropName(metaObjectType, propName, out name);

            return SetProperty(path, name, propValue);
        }

        /// <summary>
        /// Detele panel devices
        /// </summary>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="listIds">id of object tobe deleted</param>
        /// <param name="objectDataList">var to hold undo buffer data</param>
        /// <returns>true successfully delete the object</returns>
        bool IPVcPanelDevices.DeletePanelDevices(int screenId, List<int> listIds, out List<string> objectDataList)
        {
            // init out param
            objectDataList = new List<string>();

            bool bRet = false;
            try
            {
                // Bulid Path
                string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices";

                // Bulid Cmd string
                /// EX:///Block/Remove?Type=Security&params=[]&blockRequests=[{\"subElem\":0,\"cmdData\":[true]}]
                StringBuilder strCmdData = new StringBuilder();
                //remove
                strCmdData.Append("[{\"params\":[],\"blockRequests\":[");
                // Each id becomes one {"subElem":id,"cmdData":[true]}, entry, so ids 4 and 7 give
                // [{"params":[],"blockRequests":[{"subElem":4,...},{"subElem":7,...}]}] once the
                // last comma is trimmed.
                foreach (int id in listIds)
                {
                    strCmdData.Append("{\"subElem\":");
                    strCmdData.Append(id);
                    strCmdData.Append(",");
                    strCmdData.Append("\"cmdData\":[true]},");
                }

                // Drops the trailing comma after the last block request. With an empty id list
                // this removes the "[" opened above instead, so the body is no longer a valid
                // array.
                strCmdData.Remove(strCmdData.Length - 1, 1);
                strCmdData.Append("]}]");

                string bodyCmd = strCmdData.ToString();

                //Send cmd
                string strResponseXML = m_LocalSvc.SendBridgeCommand(path, CMD_BLOCK_REMOVE, bodyCmd, REQ_POST);

                // Process respond
                if (!IsResponseError(strResponseXML))
                {
                    // Parse response string
                    /// (EX://XMLRespond/XMlBridgeRespond /blockResponses [] /deviceData:undoBuffer&ips /Security)
                    var jResponse = JObject.Parse(strResponseXML);
                    JArray blockResponses = (JArray)jResponse["blockResponses"];

                    // Undo data is taken only when the bridge answers one block response per
                    // requested id. Any other count leaves objectDataList empty and returns false,
                    // even if some devices were removed.
                    if (listIds.Count == blockResponses.Count)
                    { // check respond nums is equal to request
                        for (int i = 0; i < blockResponses.Count; i++)
                        {
                            // Responses are read by position, so objectDataList[i] is taken to
                            // hold the undo data for the i-th id sent.
                            var deviceData = blockResponses[i].SelectToken("cmdData.deviceData");
                            objectDataList.Add(deviceData.ToString());
                        }
                        bRet = true;
                    }
                }
            }
            catch (Exception) { }

            return bRet;
        }

        /// <summary>
        /// Detele All States/Pens/Needles
        /// </summary>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="deviceId">id of deivce</param>
        /// <param name="listIds">Ids of all objects tobe deleted</param>
        /// <param name="T">which type of object need to delete</param>
        /// <returns>true delete accessfully</returns>
        bool IPVcPanelDevices.DeletePanelDeviceT(int screenId, int deviceId, List<int> listIds, string T)
        {
            bool bRet = false;

            try
            {
                // Bulid Path
                string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId + "/" + T;

                // Bulid Cmd string
                /// EX:///Block/Remove?Type=Security&params=[]&blockRequests=[{\"subElem\":0,\"cmdData\":[true]}]
                StringBuilder strCmdData = new StringBuilder();
                //remove
                strCmdData.Append("[{\"params\":[],\"blockRequests\":[");
                // Same body shape as the device removal, but each entry carries cmdData [false]
                // instead of [true].
                foreach (int id in listIds)
                {
                    strCmdData.Append("{\"subElem\":");
                    strCmdData.Append(id);
                    strCmdData.Append(",");
                    strCmdData.Append("\"cmdData\":[false]},");
                }
                // Trims the trailing comma. An empty id list cuts the opening "[" of blockRequests
                // instead.
                strCmdData.Remove(strCmdData.Length - 1, 1);
                strCmdData.Append("]}]");

                string bodyCmd = strCmdData.ToString();

                //Send cmd
                string strResponseXML = m_LocalSvc.SendBridgeCommand(path, CMD_BLOCK_REMOVE, bodyCmd, REQ_POST);

                // Process respond
                if (!IsResponseError(strResponseXML))
                {
                    // Only the error check on the response decides success. The bridge gives no
                    // per-item count here.
                    bRet = true;
                    //Marked the Application as modified, so that the updates will be available next time the Project is saved
                    SetApplicationInvalid();
                }
            }
            catch (Exception) { }

            return bRet;
        }
        /// <summary>
        /// set subobjects'  Runtime property (States/Pens/Needles)
        /// </summary>
        /// <typeparam name="T">type of the modified items</typeparam>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="deviceId">id of device</param>
        /// <param name="modifies">the modified items</param>
        /// <param name="typeName">States/pen/needles</param>
        /// <returns></returns>
        bool IPVcPanelDevices.SetRuntimeModifies<T>(int screenId, int deviceId, List<T> modifies, string typeName)
        {
            bool bRet = false;
            string path = string.Empty;
            path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId + "/" + typeName;
            //Bulid Proper Property String List
            List<int> ids = new List<int>();
            List<List<string>> propertyNamesList = new List<List<string>>();
            List<List<object>> propertyValsList = new List<List<object>>();

            State sTemp = new State(); // for struct state
            try
            {
                // modifies is read within the try, so a null list returns false instead of
                // throwing.
                foreach (T oneItem in modifies)
                {
                    object one = oneItem;
                    List<string> propertyNames = new List<string>();
                    List<object> propertyVals = new List<object>();
                    foreach (System.Reflection.PropertyInfo prop in one.GetType().GetProperties())
                    {
                        string propName = prop.Name;
                        object propValue = prop.GetValue(one, null);

                        // The property names Id and Flag are read from State through
                        // GetPropertyName, so modified items of any type are matched against the
                        // State names. The Id value becomes the target id of the row, and the cast
                        // assumes it is an int.
                        if (propName.Equals(GetPropertyName(() => sTemp.Id)))
                        {
                            ids.Add((int)propValue);
                        }
                        // Id addresses the row, and Flag is never sent. Every other public
                        // property is mapped to its runtime name and sent as a value.
                        if (!propName.Equals(GetPropertyName(() => sTemp.Id)) && !propName.Equals(GetPropertyName(() => sTemp.Flag)))
                        {
                            // no need to add runtime value, handled at SetProperties.

                            string rtName;
                            GetRuntimePropName(one.GetType(), propName, out rtName);
                            propertyNames.Add(rtName);
                            propertyVals.Add(propValue);
                        }
                    }
                    // Name and value lists are added per item, in the same order as ids, so
                    // SetProperties can pair them by index. An item with no Id property still adds
                    // lists without adding an id, and the lists then go out of step.
                    propertyNamesList.Add(propertyNames);
                    propertyValsList.Add(propertyVals);
                }
                bRet = SetProperties(path, ids, propertyNamesList, propertyValsList);
            }
            catch (Exception) { }
            return bRet;
        }

        /// <summary>
        ///  add T data to device
        /// </summary>
        /// <typeparam name="T">type of the modified item</typeparam>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="deviceId">id of device</param>
        /// <param name="modifies">  new items</param>
        /// <param name="typeName">States/pen/needles</param>
        /// <returns></returns>
        bool IPVcPanelDevices.SetRuntimeModifiedRow<T>(int screenId, int deviceId, T modifies, string typeName)
        {
            bool bRet = false;
            string path = string.Empty;
            path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId + "/" + typeName;

            //Bulid Proper Property String List
            List<int> ids = new List<int>();
            List<List<string>> propertyNamesList = new List<List<string>>();
            List<List<object>> propertyValsList = new List<List<object>>();

            State sTemp = new State(); // for struct state
            try
            {
                List<string> propertyNames = new List<string>();
                List<object> propertyVals = new List<object>();
                foreach (System.Reflection.PropertyInfo prop in modifies.GetType().GetProperties())
                {
                    string propName = prop.Name;
                    object propValue = prop.GetValue(modifies, null);

                    // An item without an Id property leaves ids empty while one name list and one
                    // value list are still passed on.
                    if (propName.Equals(GetPropertyName(() => sTemp.Id)))
                    {
                        ids.Add((int)propValue);
                    }
                    // Id and Flag are left out of the values for the same reason as in
                    // SetRuntimeModifies.
                    if (!propName.Equals(GetPropertyName(() => sTemp.Id)) && !propName.Equals(GetPropertyName(() => sTemp.Flag)))
                    {
                        // no need to add runtime value, handled at SetProperties.
                        string rtName;
                        GetRuntimePropName(modifies.GetType(), propName, out rtName);
                        propertyNames.Add(rtName);
                        propertyVals.Add(propValue);
                    }
                }
                propertyNamesList.Add(propertyNames);
                propertyValsList.Add(propertyVals);

                bRet = SetProperties(path, ids, propertyNamesList, propertyValsList);
            }
            catch (Exception) { }

            return bRet;
        }



        /// <summary>
        /// set device current state by index
        /// only set 1 data
        /// </summary>
        /// <param name="screenId"></param>
        /// <param name="deviceId"></param>
        /// <param name="curStateIndex"></param>
        /// <returns></returns>
        bool IPVcPanelDevices.SetRuntimeCurrentStateIndex(int screenId, int deviceId, uint curStateIndex)
        {
            bool bRet = false;
            string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId;

            string propertyName = string.Empty;
            // The runtime name is looked up on States, yet it is set on the device path itself
            // rather than on a States child path.
            GetRuntimePropName(typeof(States), "CurrentItemIndex", out propertyName);
            bRet = SetProperty(path, propertyName, curStateIndex);
            return bRet;
        }

        /// <summary>
        /// new object data in device
        /// </summary>
        /// <typeparam name="T">type of the new data</typeparam>
        /// <param name="screenId">id of screen the items belong</param>
        /// <param name="deviceId">id of deivce</param>
        /// <param name="dataInfo">  new data</param>
        /// <param name="newId"> id of the new object</param>
        /// <param name="curId">  cur id</param>
        /// <param name="typeName">States/pen/needles</param>
        /// <returns></returns>
        bool IPVcPanelDevices.NewRuntimeRecord<T>(int screenId, int deviceId, T dataInfo, ref int newId, int? curId, string typeName)
        {
            bool bRet = false;
            string path = string.Empty;
            path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices/" + deviceId + "/" + typeName;

            //Bulid Proper Property String List
            List<string> propertyNames = new List<string>();
            List<object> propertyVals = new List<object>();

            State sTemp = new State(); // for struct state
            try
            {
                foreach (System.Reflection.PropertyInfo prop in dataInfo.GetType().GetProperties())
                {
                    string propName = prop.Name;

                    // Id and Flag are left out because the bridge assigns the new record its id.
                    // The new record is placed using curId.
                    if (!propName.Equals(GetPropertyName(() => sTemp.Id)) && !propName.Equals(GetPropertyName(() => sTemp.Flag)))
                    {
                        object propValue = prop.GetValue(dataInfo, null);

                        // no need to add runtime value, handled at SetProperties.
                        string rtName;
                        GetRuntimePropName(dataInfo.GetType(), propName, out rtName);
                        propertyNames.Add(rtName);
                        propertyVals.Add(propValue);
                    }
                }

                string response = string.Empty;
                bRet = NewObject(path, propertyNames, propertyVals, out response, curId);

                // The parsed reply supplies the new id from devices[0].devId. This sets bRet to
                // true even when NewObject returned false, as long as the reply is not an error.
                if (!IsResponseError(response))
                {
                    var jResponse = JObject.Parse(response);
                    JArray devices = (JArray)jResponse["devices"];
                    newId = (int)devices[0].SelectToken("devId");
                    bRet = true;
                }
            }
            catch (Exception) { }

            return bRet;
        }

        /// <summary>
        /// Copy2ClipBoard(ScreenId,out DeviceClipboardDataList)
        /// </summary>
        /// <param name="screenId">id of screen the devices belong</param>
        /// <param name="deviceClipboardDataList">devices to copy, filled with their object data</param>
        /// <returns>True/False</returns>
        /// Notes:Get DeviceClipboardDataList.Structures are same with LD.All records should be included in deviceClipboardDataList.
        /// DeviceClipboardDataList <-----copiedObjectData
        bool IPVcPanelDevices.CopyPanelDevices(int screenId, ref List<DeviceClipboardData> deviceClipboardDataList)
        {
            bool bRet = false;
            string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices";

            // An empty list returns false without a call to the bridge.
            if (deviceClipboardDataList.Count == 0)//no need to copy
                return bRet;

            Dictionary<int, string> deviceXMLData = new Dictionary<int, string>();
            foreach (DeviceClipboardData eachData in deviceClipboardDataList)//add copied device id
            {
                // The ids must be unique. A device listed twice throws from Dictionary.Add, and
                // the exception is not caught here.
                deviceXMLData.Add(eachData.copiedDevice.Id, string.Empty);
            }
            bRet = GetDeviceXML(path, ref deviceXMLData);
            if (bRet)
            {
                // Each entry gets the object data stored under its device id, and an empty string
                // if the bridge sent no deviceData for it.
                foreach (DeviceClipboardData eachData in deviceClipboardDataList)
                    eachData.copiedObjectData = deviceXMLData[eachData.copiedDevice.Id];
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Paste2Screen(DeviceClipboardDataList,Out pastedDevice)
        /// </summary>
        /// <param name="screenId">TargetScreen</param>
        /// <param name="deviceClipboardDataList">DeviceData to pasted</param>
        /// <returns>ture/false</returns>
        /// Notes:pastedDevice is the list of devices successfully pasted from DeviceClipboardDataList.
        /// Certain devices may not be successfully added due to the constraints of miscellaneous.
        bool IPVcPanelDevices.PastePanelDevices(int screenId, ref List<DeviceClipboardData> deviceClipboardDataList)
        {
            bool bRet = false;
            string path = "/Applications/" + m_AppId + "/Screens/" + screenId + "/PanelDevices";

            // An empty list returns false, the same as a failed paste.
            if (deviceClipboardDataList.Count == 0)//no need to copy
                return bRet;

            //below paste
            var sortedDataList = from element in deviceClipboardDataList orderby element.copiedDeviceZIndex descending select element;
            Dictionary<int, string> deviceXMLData = new Dictionary<int, string>();
            foreach (DeviceClipboardData eachData in sortedDataList)
                deviceXMLData.Add(eachData.copiedDevice.Id, eachData.copiedObjectData);

            Dictionary<int, Device> pastedDevice;
            bRet = CreateDevicesFromXML(path, 0, deviceXMLData, out pastedDevice);
            if (bRet)
            {
                // Devices that the bridge could not create map to null. Their clipboard entries
                // are removed, so the caller's list ends up holding only pasted devices.
                List<int> failedDevices = (from y in pastedDevice where y.Value == null select y.Key).ToList();
                deviceClipboardDataList.RemoveAll(x => failedDevices.Contains(x.copiedDevice.Id));
                foreach (DeviceClipboardData data in deviceClipboardDataList)
                    data.pastedDevice = pastedDevice.Where(x => x.Key == data.copiedDevice.Id).First().Value;
                bRet = true;
            }
            return bRet;
        }
        #endregion

        /// <summary>
        /// Get the object data of the devices
        /// </summary>
        /// <param name="path">path of the panel devices</param>
        /// <param name="deviceXMLData">device ids, filled with their object data</param>
        /// <returns>true successfully get the data</returns>
        private bool GetDeviceXML(string path, ref Dictionary<int, string> deviceXMLData)
        {
            bool bRet = false;
            try
            {
                string strCmdData = string.Empty;
                string strResponse = string.Empty;

                // Bulid Cmd string
                strCmdData = "[{\"params\":[],\"blockRequests\":[";
                // Each id asks for its object data with an empty cmdData object. Ids 3 and 9 give
                // [{"params":[],"blockRequests":[{"subElem":3,"cmdData":{}},{"subElem":9,"cmdData":{}}]}].
                foreach (int id in deviceXMLData.Keys)
                {
                    strCmdData = strCmdData + "{\"subElem\":" + id + ",\"cmdData\":{}},";
                }
                // Removes the trailing comma. With no keys it removes the opening "[" instead.
                // Callers only pass non-empty sets.
                strCmdData = strCmdData.Remove(strCmdData.Length - 1, 1);
                strCmdData += "]}]";

                //Send cmd
                strResponse = m_LocalSvc.SendBridgeCommand(path, CMD_GETOBJECT, strCmdData, REQ_POST);

                // Process respond
                if (!IsResponseError(strResponse))
                {
                    var jResponse = JObject.Parse(strResponse);
                    JArray blockResponses = (JArray)jResponse["blockResponses"];

                    // Results are accepted only when there is one response per requested id. They
                    // are matched by the returned subElem, not by position, so the order of
                    // responses does not matter here.
                    if (deviceXMLData.Count == blockResponses.Count)
                    { // check respond nums is equal to request
                        for (int i = 0; i < blockResponses.Count; i++)
                        {
                            JToken token = blockResponses[i].SelectToken("subElem");
                            // An id that was never requested is added to the dictionary by the
                            // indexer rather than rejected.
                            int id = token.Value<int>();
                            token = blockResponses[i].SelectToken("cmdData.deviceData");
                            if (token != null)
                                deviceXMLData[id] = token.ToString();
                            else
                                deviceXMLData[id] = string.Empty;
                        }
                        bRet = true;
                    }
                }
            }
            catch (Exception) { }

            return bRet;
        }
    }
}
