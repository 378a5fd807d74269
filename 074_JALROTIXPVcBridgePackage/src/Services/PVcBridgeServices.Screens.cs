/*
 * Carries out screen, user-defined object (UDO) and panel-device operations by building resource
 * paths under the current application id and sending JSON array payloads through a local services
 * object's SendBridgeCommand, using add, remove or set-property commands. Reads go through the
 * shared helpers GetProperty, GetPropertiesByRef and EnumDevices, and GetRuntimePropName maps
 * design-time property names to the names the service expects. Successful changes publish events
 * through m_PVcScreenManagerEventPublisher, and several of them also call SetApplicationInvalid.
 * Most methods catch every exception and report failure by returning false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Globalization;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.Events;
using static JALROTIX.PanelDeviceLibrary.DeviceManager;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using JALROTIX.CommonLibrary.Runtime;

namespace JALROTIX.PVcBridgePackage.Services
{
    /// <summary>
    /// PVC Bridge Communication Services
    /// </summary>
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
        #region IPVcScreenManager Implementation

        /// <summary>
        /// Get properties uing reflection.
        /// </summary>
        bool IPVcScreenManager.GetScreenProperty(int screenId, string propName, ref ScreenMetaObject screenMetaObject)
        {
            bool retVal = false;
            // url
            string url = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + @"/Screens/" + screenId.ToString(CultureInfo.InvariantCulture);

            // UpdateRuntime is turned off only while GetPropertiesByRef writes into the object,
            // and its previous value is put back afterwards, so the caller sees the flag as it was
            // before the call.
            bool savedUpdateRuntime = screenMetaObject.UpdateRuntime;
            screenMetaObject.UpdateRuntime = false;
            List<string> propNames = new List<string>();

            string runtTimePropName;
            // The name is mapped using the object's concrete runtime type, and only that one
            // mapped name is requested, so just that property is filled.
            GetRuntimePropName(screenMetaObject.GetType(), propName, out runtTimePropName);
            propNames.Add(runtTimePropName);

            // The fetched value is written into the caller's object in place through the ref
            // parameter, and the boolean result is passed straight back to the caller.
            retVal = GetPropertiesByRef<ScreenMetaObject>(url, ref screenMetaObject, propNames);
            screenMetaObject.UpdateRuntime = savedUpdateRuntime;

            return retVal;
        }

        /// <summary>
        /// Set single property using reflection.
        /// </summary>
        /// <param name="metaObjectType">Screen metaobject type.</param>
        bool IPVcScreenManager.SetScreenProperty(int screenId, string propName, object propValue, Type metaObjectType)
        {
            bool retVal = false;
            // url
            string url = "/Applications/" + m_AppId.ToString() +
                         @"/Screens/" + screenId.ToString();
            string runtimePropertyName = string.Empty;
            
            // Here the mapping uses the metaObjectType parameter rather than an object instance,
            // so callers must pass the screen's metaobject type for the name to resolve.
            GetRuntimePropName(metaObjectType, propName, out runtimePropertyName);

            retVal = SetProperty(url, runtimePropertyName, propValue);

            string screenName = string.Empty;
            int screenNum = 0;
            ((IPVcScreenManager)this).GetScreen(screenId, out screenName, out screenNum);

            // runtimePropertyName is analogue to ScreenMetaObject property name.
            if (retVal && runtimePropertyName == "ScreenNum")
            {
                // Both event checks compare against the mapped runtime name, so a property whose
                // runtime name is not exactly "ScreenNum" or "Name" fires neither event.
                m_PVcScreenManagerEventPublisher.FireScreenNumberChangedEvent(screenId, screenNum, screenName);
            }

            if (retVal && runtimePropertyName == "Name")
            {
                m_PVcScreenManagerEventPublisher.FireScreenNameChangedEvent(screenId, screenNum, screenName);
            }

            return retVal;
        }

        /// <summary>
        /// Set screen position.
        /// </summary>
        bool IPVcScreenManager.SetScreenPosition(int screenId, object AbsX, object AbsY, object AbsHeight, object AbsWidth, Type metaObjectType)
        {
            bool retVal = false;
            string url = @"/Applications/" + m_AppId.ToString() +
                         @"/Screens/" + screenId.ToString();
            // The payload is two parallel JSON arrays, names then values, e.g.
            // [["AbsWidth","AbsHeight","AbsX","AbsY"],[w,h,x,y]]. Position i in the names list must
            // match position i in the values list.
            StringBuilder propertyValue = new StringBuilder();
            propertyValue.Append(@"[[");
            string propName;
            List<string> propNameList = new List<string>();

            // Names are resolved in width, height, X, Y order. This must match the order in which
            // values are added to objectList below, because the service pairs names and values by
            // position.
            GetRuntimePropName(metaObjectType, "AbsWidth", out propName);
            propNameList.Add(propName);
            GetRuntimePropName(metaObjectType, "AbsHeight", out propName);
            propNameList.Add(propName);
            GetRuntimePropName(metaObjectType, "AbsX", out propName);
            propNameList.Add(propName);
            GetRuntimePropName(metaObjectType, "AbsY", out propName);
            propNameList.Add(propName);

            // ConvertCommaSeparatedString supplies the comma-separated contents of each inner
            // array, and the surrounding brackets are appended here.
            propertyValue.Append(ConvertCommaSeparatedString<string>(propNameList));
            propertyValue.Append(@"],[");

            List<Object> objectList = new List<object>();

            // The values are added in the same width, height, X, Y order as the names. They are
            // object parameters and are handed to the formatter as given.
            objectList.Add(AbsWidth);
            objectList.Add(AbsHeight);
            objectList.Add(AbsX);
            objectList.Add(AbsY);

            propertyValue.Append(ConvertCommaSeparatedString<Object>(objectList));

            propertyValue.Append(@"]]");


            string response;

            string jsonData = propertyValue.ToString();
            // The whole position is sent to the screen's own path as a single set-property
            // request, so all four values go in one call instead of four separate SetProperty
            // calls.
            response = m_LocalSvc.SendBridgeCommand(url, CMD_SETPROPERTY, jsonData, REQ_POST);

            retVal = true;
            return retVal;
        }

        bool IPVcScreenManager.CreateScreen(out int screenId)
        {
            bool retVal = false;
            // screenId stays 0 if the request fails or the response cannot be parsed.
            screenId = 0;
            try
            {
                string url = @"/Applications/" + m_AppId.ToString() + "/Screens";
                // Asks the Screens collection to add a device of type "Panels.MvScreen". The two
                // nulls fill the slots that other add requests in this file use for the
                // property-name array and the value array.
                string jsonData = @"[""Panels.MvScreen"",null,null]";
                string response = m_LocalSvc.SendBridgeCommand(url, CMD_ADD, jsonData, REQ_POST);

                if (!this.IsResponseError(response))
                {
                    JObject jResponse = JObject.Parse(response);
                    // The new id is read from the first entry of the response's devices array. For
                    // example, {"devices":[{"devId":5}]} gives 5. A missing token makes the cast
                    // throw, which is caught and leads to a false result.
                    screenId = (int)jResponse.SelectToken("devices[0].devId");

                    string screenName;
                    int screenNum;

                    // Success depends on reading back the new screen's name and number. If that
                    // read fails, the screen already exists, but no added event is fired, the
                    // application is not invalidated, and false is returned with screenId still
                    // set.
                    retVal = ((IPVcScreenManager)this).GetScreen(screenId, out screenName, out screenNum);
                    if (retVal)
                    {
                        m_PVcScreenManagerEventPublisher.FireScreenAddedEvent(screenId, screenNum, screenName);
                        SetApplicationInvalid();
                    }
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcScreenManager.SetCurrentScreenNumber(int screenNum)
        {
            bool retVal = false;
            string url = string.Empty;
            string jsonData = string.Empty;
            string response = string.Empty;

            // Unlike the other methods, which use m_LocalSvc, this one looks up the local services
            // from m_ServiceProvider on each call. If the lookup yields null, the send below
            // throws, the exception is caught, and the method returns false.
            IPVcLocalServices pVcLocalServices =
               m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as IPVcLocalServices;
            try
            {
                url = "/Applications/" + m_AppId.ToString(); ;
                // The names and values are parallel arrays. For example, screenNum 3 produces
                // [["CurrentScreenNumber"],[3]], posted to the application path rather than to a
                // screen.
                jsonData = @"[[""CurrentScreenNumber""],[" + screenNum.ToString() + @"]]";
                response = pVcLocalServices.SendBridgeCommand(url, CMD_SETPROPERTY, jsonData, REQ_POST);

                retVal = !this.IsResponseError(response);
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcScreenManager.GetCurrentScreenNumber(out int screenNum)
        {
            screenNum = 0;
            object csNum = 0;
            bool retVal = false;
            try
            {
                string url = "/Applications/" + m_AppId.ToString(); ;
                // The current screen number is a property of the application resource, not of any
                // screen.
                retVal = GetProperty(url, "CurrentScreenNumber", out csNum);
                if (retVal)
                {
                    // GetProperty returns a boxed object, and Convert.ToInt32 turns a boxed
                    // numeric value or a numeric string into the int result.
                    screenNum = Convert.ToInt32(csNum);
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcScreenManager.GetPanelDevices(int screenId, out List<Device> panelDevices)
        {
            bool retVal = false;
            // panelDevices stays null if building the path or enumerating the devices throws
            // before EnumDevices assigns it.
            panelDevices = null;
            
            try
            {
                string url = @"/Applications/" + m_AppId.ToString() + "/Screens/" + screenId.ToString() + "/PanelDevices";
                retVal = EnumDevices(url, out panelDevices);
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcScreenManager.DeleteScreen(int screenId, int screenNum, String screenName)
        {
            bool retVal = false;
            try
            {
                string url = @"/Applications/" + m_AppId.ToString() + "/Screens/" + screenId.ToString();
                string jsonData = @"[false]";
                // Sends a remove command to the screen's own path, with the single-element payload
                // [false].
                string response = m_LocalSvc.SendBridgeCommand(url, CMD_REMOVE, jsonData, REQ_POST);

                if (!this.IsResponseError(response))
                {
                    retVal = true;
                    // The deleted event carries the number and name supplied by the caller. They
                    // are not read back from the service before or after removal.
                    m_PVcScreenManagerEventPublisher.FireScreenDeletedEvent(screenId, screenNum, screenName);
                    SetApplicationInvalid();
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcScreenManager.SetStartupScreen(int screenNum)
        {
            bool retVal = false;
            try
            {
                string url = "/Applications/" + m_AppId.ToString(); ;
                // StartupScreenNumber is written on the application resource, not on a screen.
                retVal = SetProperty(url, "StartupScreenNumber", screenNum);
                if (retVal)
                {
                    int screenId = 0;
                    string screenName = string.Empty;
                    IPVcScreenManager _this = this;
                    if (_this!= null)
                    {
                        // Finds the id and name for the number by scanning all screens. The
                        // method's result becomes the lookup's result, so a successful write
                        // followed by a failed lookup still returns false.
                        retVal = _this.GetScreenByNumber(screenNum, out screenId, out screenName);
                        if (retVal)
                        {
                            // The event passes the id and name found for the new startup number,
                            // together with that number.
                            m_PVcScreenManagerEventPublisher.FireScreenNumberChangedEvent(screenId,
                                                                                        screenNum,
                                                                                        screenName);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        bool IPVcScreenManager.GetStartupScreen(out int screenNum)
        {
            screenNum = 0;
            object scrNum = 0;
            bool retVal = false;
            try
            {
                string url = "/Applications/" + m_AppId.ToString(); ;
                // Reads StartupScreenNumber from the application, the same way
                // GetCurrentScreenNumber reads CurrentScreenNumber.
                retVal = GetProperty(url, "StartupScreenNumber", out scrNum);
                if (retVal)
                {
                    screenNum = Convert.ToInt32(scrNum);
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }
        /// <summary>
        /// Lists all screens with GetScreens, then queries each screen's name and number with
        /// GetScreen, one request per screen, until one matches screenNum. A failed GetScreen stops
        /// the scan and returns false. If no screen matches, the result is still true, with
        /// screenId 0 and an empty name. For example, with screens numbered 1 and 2, asking for 5
        /// returns true, 0 and "". An empty screen list gives the same result.
        /// </summary>
        bool IPVcScreenManager.GetScreenByNumber(int screenNum, out int screenId, out string screenName)
        {
            bool retVal = false;
            screenId = 0;
            screenName = string.Empty;
            List<Device> screens;

            IPVcScreenManager _this = this;
            if (_this== null)
            {
                return false;
            }
            retVal = _this.GetScreens(out screens);
            if (!retVal)
            {
                return false;
            }
            foreach (Device scr in screens)
            {
                string name = string.Empty;
                int num = 0;
                retVal = _this.GetScreen(scr.Id, out name, out num);
                if (!retVal)
                {
                    break;
                }
                if (screenNum == num)
                {
                    screenId = scr.Id;
                    screenName = name;
                    break;
                }
            }

            return retVal;
        }

        bool IPVcScreenManager.GetUDOCollection(out List<Device> udoDevices)
        {
            bool retVal = false;
            udoDevices = null;
            
            try
            {
                // The UDO library lives at a root path, not under the current application, so it
                // is shared across applications.
                string url = @"/UDOCollection";
                retVal = EnumDevices(url, out udoDevices);
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcScreenManager.AddUDOToLibrary(int screenId, List<int> panelDeviceIds, string udoName, out int udoId)
        {
            bool retVal = false;
            udoId = 0;

            try
            {
                string url = "/UDOCollection";
                // The payload adds an "MvUDOCollection" entry with three named values: the source
                // screen's PanelDevices path, the library name, and the array of device ids. For
                // example, app 1, screen 2, name Pump and ids 4 and 7 give
                // ["MvUDOCollection",["ParentContainer","UDOName","PanelDevices"],["/Applications/1/Screens/2/PanelDevices","Pump.udo",[4,7]]].
                string jsonData = @"[""MvUDOCollection"",[""ParentContainer"",""UDOName"",""PanelDevices""],[";

                // JsonConvert.ToString quotes and escapes the name after ".udo" is appended. An
                // empty id list produces [].
                jsonData += "\"/Applications/" + m_AppId.ToString() + "/Screens/" + screenId.ToString() + "/PanelDevices\","
                          + JsonConvert.ToString(udoName + ".udo") + ",["
                          + String.Join(",",panelDeviceIds.Select(p => p.ToString()).ToArray()) 
                          + "]]]";

                string response = m_LocalSvc.SendBridgeCommand(url, CMD_ADD, jsonData, REQ_POST);

                if (!this.IsResponseError(response))
                {
                    JObject jResponse = JObject.Parse(response);
                    udoId = (int)jResponse.SelectToken("devices[0].devId");
                    // The added event receives udoName as the caller passed it, without the ".udo"
                    // suffix that was sent to the service. Unlike screen and device creation, this
                    // method does not call SetApplicationInvalid.
                    m_PVcScreenManagerEventPublisher.FireUDOAddedEvent(udoId, udoName);

                    retVal = true;
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcScreenManager.GetUDOName(int deviceId, out string udoName)
        {
            udoName = string.Empty;
            object value = null;
            bool retVal = false;

            try
            {
                string url = @"/UDOCollection/" + deviceId.ToString();
                // Reads the UDOName property of the library entry and returns it through its
                // string form.
                retVal = GetProperty(url, "UDOName", out value);
                if (retVal)
                {
                    udoName = value.ToString();
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcScreenManager.CreateUDO(int screenId, int deviceId, int AbsX, int AbsY, out List<Device> udoDevices)
        {
            bool retVal = false;
            // udoDevices starts as an empty list, not null. If a later response entry fails to
            // parse, it may already hold some devices when false is returned.
            udoDevices = new List<Device>();

            try
            {
                string url = @"/Applications/" + m_AppId.ToString() + "/Screens/" + screenId.ToString() + "/PanelDevices";
                // The device type is "MvUDO." followed by the library id, with the position given
                // as named values. For example, deviceId 12 at 40,60 gives
                // ["MvUDO.12",["AbsX","AbsY"],[40,60]].
                string jsonData = @"[""MvUDO." + deviceId.ToString() + @""",[""AbsX"",""AbsY""],[" + AbsX.ToString() + "," + AbsY.ToString() + "]]";
                string response = m_LocalSvc.SendBridgeCommand(url, CMD_ADD, jsonData, REQ_POST);

                if (!this.IsResponseError(response))
                {
                    JObject jResponse = JObject.Parse(response);
                    // Unlike the other create calls, which read only devices[0], this one turns
                    // every entry of the devices array into a Device with its id and type. An
                    // instantiated UDO can answer with several devices.
                    JArray devices = (JArray)jResponse["devices"];

                    for (int index = 0; index < devices.Count; index++)
                    {
                        Device device = new Device();
                        JToken token = devices[index].SelectToken("devId");
                        device.Id = token.Value<int>();
                        token = devices[index].SelectToken("devType");
                        device.DeviceType = token.Value<string>();
                        udoDevices.Add(device);
                    }

                    SetApplicationInvalid();
                    retVal = true;
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcScreenManager.RemoveUDOFromLibrary(int udoId, string udoName)
        {
            bool retVal = false;

            try
            {
                string url = @"/UDOCollection/" + udoId.ToString();
                string jsonData = @"[false]";
                // Removal uses the same [false] payload and remove command as DeleteScreen, sent
                // to the library entry's path.
                string response = m_LocalSvc.SendBridgeCommand(url, CMD_REMOVE, jsonData, REQ_POST);

                if (!this.IsResponseError(response))
                {
                    retVal = true;
                    // The deleted event carries the name supplied by the caller rather than one
                    // read from the service.
                    m_PVcScreenManagerEventPublisher.FireUDODeletedEvent(udoId, udoName);
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }


        #endregion IPVcScreenManager Implementation


        #region IPVcPanelDevices Implementation

        /// <summary>
        /// Builds an add request of the form [deviceName,[names],[values]] for the screen's
        /// PanelDevices collection and returns the new device's id. Width and height are sent only
        /// when both are nonzero; otherwise only the position and device type are sent.
        /// </summary>
        bool IPVcPanelDevices.CreatePanelDevice(EnumPanelDeviceType devType, int nPosX, int nPosY,
                                                int nWidth, int nHeight, int screenId, out int deviceId)
        {
            bool retVal = false;
            deviceId = 0;

            string url = string.Empty;
            string jsonData = string.Empty;
            string response = string.Empty;
            try
            {
                url = "/Applications/" + m_AppId.ToString() + "/Screens/" + screenId.ToString() + @"/PanelDevices";
                StringBuilder build = new StringBuilder();
                build.Append(@"[");
                // PanelDeviceInfo maps the enum value to the device name and device type strings.
                // For example, width 100, height 50 and position 10,20 produce
                // [name,["AbsWidth","AbsHeight","AbsX","AbsY","DeviceType"],[100,50,10,20,"type"]].
                build.Append(@"""" + PanelDeviceInfo[devType].DeviceName + @""",");
                build.Append(@"[");
                // Both width checks use the same condition, so the names array and the values
                // array stay the same length and in the same order.
                if (nWidth != 0 && nHeight != 0)
                {
                    build.Append(@"""AbsWidth"",");
                    build.Append(@"""AbsHeight"",");
                }
                build.Append(@"""AbsX"",");
                build.Append(@"""AbsY"",");
                build.Append(@"""DeviceType""");
                build.Append(@"],[");
                if (nWidth != 0 && nHeight != 0)
                {
                    build.Append(nWidth.ToString());
                    build.Append(@",");
                    build.Append(nHeight.ToString());
                    build.Append(@",");
                }
                build.Append(nPosX.ToString());
                build.Append(@",");
                build.Append(nPosY.ToString());
                build.Append(@",");
                build.Append(@"""");
                build.Append(PanelDeviceInfo[devType].DeviceType);
                build.Append(@"""");
                build.Append(@"]]");

                jsonData = build.ToString();
                response = m_LocalSvc.SendBridgeCommand(url, CMD_ADD, jsonData, REQ_POST);

                if (!this.IsResponseError(response))
                {
                    JObject jResponse = JObject.Parse(response);
                    // The id is taken from the first returned device, and the application is
                    // marked invalid only after a successful add.
                    deviceId = (int)jResponse.SelectToken("devices[0].devId");
                    SetApplicationInvalid();

                    retVal = true;
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Works like the overload without points, but also sends a ShapeVE.Points value. That
        /// value is a single quoted string placed between AbsY and DeviceType in both the names
        /// array and the values array.
        /// </summary>
        bool IPVcPanelDevices.CreatePanelDevice(EnumPanelDeviceType devType, int nPosX, int nPosY,
                                                int nWidth, int nHeight, List<Point> listPoints, int screenId, out int deviceId)
        {
            bool retVal = false;
            deviceId = 0;

            string url = string.Empty;
            string jsonData = string.Empty;
            string response = string.Empty;
            try
            {
                url = "/Applications/" + m_AppId.ToString() + "/Screens/" + screenId.ToString() + @"/PanelDevices";
                StringBuilder build = new StringBuilder();
                build.Append(@"[");
                build.Append(@"""" + PanelDeviceInfo[devType].DeviceName + @""",");
                build.Append(@"[");

                if (nWidth != 0 && nHeight != 0)
                {
                    build.Append(@"""AbsWidth"",");
                    build.Append(@"""AbsHeight"",");
                }

                build.Append(@"""AbsX"",");
                build.Append(@"""AbsY"",");
                // The names order here must match the values order below: optional width and
                // height, then X, Y, the points string and the device type.
                build.Append(@"""ShapeVE.Points"",");
                build.Append(@"""DeviceType""");
                build.Append(@"],[");

                if (nWidth != 0 && nHeight != 0)
                {
                    build.Append(nWidth.ToString());
                    build.Append(@",");
                    build.Append(nHeight.ToString());
                    build.Append(@",");
                }

                build.Append(nPosX.ToString());
                build.Append(@",");
                build.Append(nPosY.ToString());
                build.Append(@",");
                build.Append(@"""");

                // Each point is written as "x,y;" and the final semicolon is removed afterwards.
                // For example, points (0,0) and (10,5) become "0,0;10,5". A null list throws,
                // which is caught and gives false.
                foreach (Point point in listPoints)
                {
                    build.Append(point.X.ToString() + "," + point.Y.ToString() + ";");
                }

                build.Remove(build.Length - 1, 1);
                build.Append(@"""");
                build.Append(@",");
                build.Append(@"""");
                build.Append(PanelDeviceInfo[devType].DeviceType);
                build.Append(@"""");
                build.Append(@"]]");

                jsonData = build.ToString();
                response = m_LocalSvc.SendBridgeCommand(url, CMD_ADD, jsonData, REQ_POST);

                if (!this.IsResponseError(response))
                {
                    JObject jResponse = JObject.Parse(response);
                    deviceId = (int)jResponse.SelectToken("devices[0].devId");
                    SetApplicationInvalid();

                    retVal = true;
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        bool IPVcPanelDevices.RecreatePanelDevicesForUndoRedo(int screenId, List<DeviceRecreationBlob> deviceBlobs, out List<Device> newDevices)
        {
            bool retVal = false;
            newDevices = new List<Device>();

            try
            {
                string url = @"/Applications/" + m_AppId.ToString() + "/Screens/" + screenId.ToString() + "/PanelDevices";
                // Blobs are ordered by m_ZIndex from highest to lowest, so z-indexes 3, 1 and 2
                // are added to the dictionary in the order 3, 2, 1.
                var priorityOrder = deviceBlobs.OrderByDescending(element => element.m_ZIndex); // Descending sort.
                Dictionary<int, string> deviceDataDictionary = new Dictionary<int, string>();
                foreach (DeviceRecreationBlob element in priorityOrder)
                {
                    // Each entry is keyed by the deleted device's old id and holds its serialized
                    // data. Two blobs with the same old id make Add throw, which is caught, so the
                    // method returns false.
                    deviceDataDictionary.Add(element.m_DeletedDevice.Id, element.m_DeviceData);
                }

                

                Dictionary<int, Device> createdDevices;
                // The devices are recreated from the serialized data under the screen's
                // PanelDevices path. The created devices come back keyed by the ids used as keys
                // in deviceDataDictionary.
                retVal = CreateDevicesFromXML(url, 1, deviceDataDictionary, out createdDevices);
                if (retVal)
                {
                    foreach (Device createdDevice in createdDevices.Values)
                    {
                        // Null entries are skipped, so newDevices holds only the devices that were
                        // actually created.
                        if (createdDevice != null)
                            newDevices.Add(createdDevice);
                    }
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        bool IPVcPanelDevices.GetPanelDevicePosition(int screenId, int deviceId, ref MetaObject metaObject)
        {
            bool retVal = false;

            string url = string.Empty;
            string response = string.Empty;
            string jsonData = string.Empty;

            try
            {

                // Unlike GetScreenProperty, this addresses a single device under the screen's
                // PanelDevices collection.
                url = "/Applications/" + m_AppId.ToString() + "/Screens/" + screenId.ToString() + @"/PanelDevices/" + deviceId.ToString();

                StringBuilder propertyName = new StringBuilder();

                string runTimeName;
                List<string> propNameList = new List<string>();

                // The four size and position names are mapped using the metaobject's concrete
                // type, then requested together in one GetPropertiesByRef call.
                GetRuntimePropName(metaObject.GetType(), "AbsWidth", out runTimeName);
                propNameList.Add(runTimeName);
                GetRuntimePropName(metaObject.GetType(), "AbsHeight", out runTimeName);
                propNameList.Add(runTimeName);
                GetRuntimePropName(metaObject.GetType(), "AbsX", out runTimeName);
                propNameList.Add(runTimeName);
                GetRuntimePropName(metaObject.GetType(), "AbsY", out runTimeName);
                propNameList.Add(runTimeName);

                // As in GetScreenProperty, UpdateRuntime is turned off while the fetched values
                // are written into the object, then its previous value is put back.
                bool savedUpdateRuntime = metaObject.UpdateRuntime;
                metaObject.UpdateRuntime = false;
                retVal = GetPropertiesByRef<MetaObject>(url, ref metaObject, propNameList);
                metaObject.UpdateRuntime = savedUpdateRuntime;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        #endregion IPVcPanelDevices Implementation
    }
}
