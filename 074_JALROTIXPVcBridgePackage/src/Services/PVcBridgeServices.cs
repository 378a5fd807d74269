/*
 * Implements the alarm, communication and locale manager interfaces by building block paths,
 * mostly under "/Applications/<m_AppId>/...", and sending command strings with hand-built JSON
 * payloads through IPVcLocalServices.SendBridgeCommand. JSON responses are read back with
 * Newtonsoft JObject and checked with IsResponseError. Most methods use m_LocalSvc, while the
 * communication methods and SetLanguageFilter look up the local service from m_ServiceProvider on
 * each call. After a successful change the code calls SetApplicationInvalid, and the locale
 * methods also raise events through m_PVcLocaleManagerEventPublisher. Many methods wrap their work
 * in a catch-all and report failure as false, or leave per-item results false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;


using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Runtime;
using JALROTIX.CommonLibrary.Runtime.AlarmManager;
using JALROTIX.CommonLibrary.Runtime.LocaleManager;
using JALROTIX.CommonLibrary.Designtime.Events;
using Newtonsoft.Json.Linq;



using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;

using System.Globalization;
using System.Runtime.CompilerServices;

namespace JALROTIX.PVcBridgePackage.Services
{
    public partial class PVcBridgeServices : IPVcAlarmManager,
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
        //
        // HTTP data request type definition
        //
        private const string REQ_GET = "GET";
        /// <summary>
        /// Every SendBridgeCommand call below passes POST, including the calls that only read data,
        /// such as the saved-communications query.
        /// </summary>
        private const string REQ_POST = "POST";

        //
        // Global constants
        //
        private const string CMD_GETPROPERTY = "Cmd=GetProperty";
        /// <summary>
        /// The command constants are query-string fragments passed as the command argument. Some
        /// carry fixed extra parameters joined with '&amp;', such as the Block subtype or the
        /// GetImage width and height.
        /// </summary>
        private const string CMD_SETPROPERTY = "Cmd=SetProperty";
        private const string CMD_ADD = "Cmd=Add";
        private const string CMD_INSERT = "Cmd=Insert";
        private const string CMD_ENUM = "Cmd=Enum";
        private const string CMD_GETIMAGE = "Cmd=GetImage&width=0&height=0";
        private const string CMD_BLOCK_REMOVE = "Cmd=Block&Type=Remove";
        private const string CMD_BLOCK_ADD = "Cmd=Block&Type=Add";
        private const string CMD_BLOCK_SETPROPERTY = "Cmd=Block&Type=SetProperty";
        private const string CMD_GETPROPERTYBLOCK = "Cmd=GetPropertyBlock";
        private const string CMD_REMOVE = "Cmd=Remove";
        private const string CMD_GETCOMMS_SAVED = "Cmd=GetComms&type=saved";
        private const string CMD_SETCOMMS = "Cmd=SetComms";
        private const string CMD_AUTHENTICATE = "Cmd=Authenticate";
        private const string CMD_GETOBJECT = "Cmd=Block&Type=GetObject";
        private const string CMD_SETOBJECT = "Cmd=Block&Type=SetObject";
        private const string CMD_BLOCK_GETPROPERTY = "Cmd=Block&Type=GetProperty";
        private const string CMD_MOVESUBELEMENT = "Cmd=MoveSubElement";
        private const string CMD_GETTHUMBNAIL = "Cmd=GetImage&width=100&height=100";
        
        private bool m_bIsValid = false;
        /// <summary>
        /// Forms the application segment of the block paths, formatted with the invariant culture.
        /// With an id of 3, the alarm paths start "/Applications/3/IncidentManager/...".
        /// </summary>
        private int m_AppId = 0;

        /// <summary>
        /// The publishers start as null. The locale publisher must be assigned before
        /// AddLocalePreferences, RemoveLocalePreferences or SetTextString reach their Fire calls.
        /// </summary>
        private PVcApplicationManagerEventPublisher m_PVcApplicationManagerEventPublisher = null;
        private PVcLocaleManagerEventPublisher m_PVcLocaleManagerEventPublisher = null;
        private PVcSecurityManagerEventPublisher m_PVcSecurityManagerEventPublisher = null;
        private PVcTagManagerEventPublisher m_PVcTagManagerEventPublisher = null;
        private PVcScreenManagerEventPublisher m_PVcScreenManagerEventPublisher = null;

        /// <summary>
        /// The communication methods and SetLanguageFilter resolve SPVcBridgeServicesLocal through
        /// this provider on each call. The other methods send through m_LocalSvc directly.
        /// </summary>
        private IServiceProvider m_ServiceProvider = null;
        private IPVcLocalServices m_LocalSvc = null;

        //
        // Interface methods
        //
        #region IPVcAlarmManager
        bool IPVcAlarmManager.GetGlobalAlarmSetting(ref GlobalAlarmSetting globalAlarmSetting)
        {
            bool result = false;

            string blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/IncidentManager/GlobalAlarmSetting";
            // The caller's object is passed by ref so GetPropertiesByRef can fill it in place. Its
            // result is returned as is, and there is no exception handling in this method.
            result = GetPropertiesByRef(blockPath, ref globalAlarmSetting);

            return result;
        }

        bool IPVcAlarmManager.SetGlobalAlarmSettingProperty(string propName, object propValue)
        {
            bool result = false;
            string blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/IncidentManager/GlobalAlarmSetting";

            
            string runtimePropName = string.Empty;
            // The public property name is translated into its runtime name by looking it up
            // against the GlobalAlarmSetting type. SetProperty receives the translated name, not
            // the caller's.
            GetRuntimePropName(typeof(GlobalAlarmSetting), propName, out runtimePropName);

            result = SetProperty(blockPath, runtimePropName, propValue);

            return result;
        }

        /// <summary>
        /// Creates a spec with no initial properties. On any failure, including a parse error, id
        /// stays 0 and the result is false.
        /// </summary>
        bool IPVcAlarmManager.AddAlarmConfigSpec(out int id)
        {
            bool bResult = false;
            id = 0;
            try
            {
                string blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/IncidentManager/AlarmConfigSpec";
                string cmdData = string.Empty;
                string sResult = string.Empty;

                // Add payloads use the layout [name, parameter-name array, value array]. Here the
                // name is empty and both arrays are null.
                cmdData = "[\"\",null,null]";
                sResult = m_LocalSvc.SendBridgeCommand(blockPath, CMD_ADD, cmdData, REQ_POST); 
                if (!IsResponseError(sResult))
                {
                    JObject jsObj = JObject.Parse(sResult);
                    // The new id is read from a response shaped like {"devices":[{"devId":N}]}. If
                    // the token is missing, the cast throws, the catch turns that into a false
                    // result, and id stays 0.
                    id = (int)jsObj.SelectToken("devices[0].devId");
                    // Only a successful add reaches SetApplicationInvalid. A failed add leaves the
                    // application state untouched.
                    SetApplicationInvalid();
                    bResult = true;
                }
            }
            catch (Exception)
            {
            }
            return bResult;
        }    

        /// <summary>
        /// Builds the same three-element Add payload as the parameterless overload, but fills the
        /// name and value arrays from the given spec.
        /// </summary>
        bool IPVcAlarmManager.AddAlarmConfigSpec(AlarmConfigSpec alarm, out int id)
        {
            bool bResult = false;
            id = 0;

            try
            {
                string blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/IncidentManager/AlarmConfigSpec";
                string cmdData = string.Empty;
                string sResult = string.Empty;

                Type type = alarm.GetType();
                StringBuilder strParam = new StringBuilder();
                StringBuilder strArgs = new StringBuilder();


                string tpn;
                string tpv;
                //Add case
                List<string> propNames = new List<string>();
                // Only these three properties go into the Add request, so any other property on
                // the spec is not sent here.
                propNames.Add("TriggerValue");
                propNames.Add("DeadBandLevel");
                propNames.Add("AlarmMessage");



                List<string> runTimePList;
                // The runtime names come back in the same order as propNames. Both the parameter
                // array and the value array rely on that order.
                GetRuntimePropNameList(type, propNames, out runTimePList);
                tpn = ConvertCommaSeparatedString(runTimePList);
                strParam.Append("[");
                strParam.Append(tpn);
                strParam.Append("]");

                //Change values to string for quotation characters
                List<object> propValues;
                // Values are read in runTimePList order so that each value pairs by position with
                // its name in strParam.
                GetRuntimePropValueList(alarm, type, runTimePList, out propValues);
                tpv = ConvertCommaSeparatedString(propValues);

                strArgs.Append("[");
                strArgs.Append(tpv);
                strArgs.Append("]");


                // The resulting payload has the shape ["",[names],[values]]. The leading empty
                // string matches the unnamed add in the other overload.
                cmdData = "[\"\"," + strParam.ToString() + "," + strArgs.ToString() + "]";
                sResult = m_LocalSvc.SendBridgeCommand(blockPath, CMD_ADD, cmdData, REQ_POST); 

                if (!IsResponseError(sResult))
                {
                    JObject jsObj = JObject.Parse(sResult);
                    id = (int)jsObj.SelectToken("devices[0].devId");
                    SetApplicationInvalid();
                    bResult = true;
                }
            }
            catch (Exception)
            {
            }

            return bResult;
        }

        /// <summary>
        /// One result per id, in the same order as ids. Every entry starts as false, so any failure
        /// before a response entry is read leaves that item false.
        /// </summary>
        void IPVcAlarmManager.RemoveAlarmConfigSpecs(List<int> ids, out List<bool> results)
        {
            results = new List<bool>();
            
            for (int i = 0; i < ids.Count; i++)
            {
                results.Add(false);
            }

            // With an empty ids list the request is still sent, with an empty blockRequests array,
            // and results stays empty.
            try
            {
                string blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/IncidentManager/AlarmConfigSpec";

                StringBuilder sbtemp = new StringBuilder();
                // For ids {4,7} the payload becomes
                // [{"params":[],"blockRequests":[{"subElem":4,"cmdData":[false]},{"subElem":7,"cmdData":[false]}]}].
                sbtemp.Append("[{\"params\":[],\"blockRequests\":[");
                bool first = true;
                foreach (int id in ids)
                {
                    // The first flag puts commas only between entries, so no trailing or leading
                    // comma is produced.
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sbtemp.Append(",");
                    }

                    sbtemp.Append("{\"subElem\":" + id.ToString(CultureInfo.InvariantCulture) + ",\"cmdData\":[false]}");
                }
                sbtemp.Append("]}]");

                string cmdData = sbtemp.ToString();
                string sResult = m_LocalSvc.SendBridgeCommand(blockPath, CMD_BLOCK_REMOVE, cmdData, REQ_POST); 

                if (!IsResponseError(sResult))
                {
                    JObject jsObj_result = JObject.Parse(sResult);
                    JArray jBlockResponses = (JArray)jsObj_result["blockResponses"];

                    // Responses are matched to ids by position. Each entry's cmdData is checked on
                    // its own, so one failed removal does not mark the others failed.
                    for (int i = 0; i < jBlockResponses.Count; i++)
                    {
                        JToken jtCmdData = jBlockResponses[i].SelectToken("cmdData");

                        string sCmdData = jtCmdData.ToString();

                        results[i] = !IsResponseError(sCmdData);
                    }

                    // Invalidation happens once per batch, whenever the overall response is not an
                    // error, even if some items failed.
                    SetApplicationInvalid();
                }
            }
            catch (Exception)
            {
            }
        }

        bool IPVcAlarmManager.SetAlarmConfigSpecProperty(int id, string propName, object propValue)
        {
            bool result = false;
            try
            {
                // The spec id becomes the last path segment. For app 0 and id 5 the path is
                // "/Applications/0/IncidentManager/AlarmConfigSpec/5".
                string bound = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/IncidentManager/AlarmConfigSpec/" + id.ToString(CultureInfo.InvariantCulture);
                
                string runtimePropName = string.Empty;
                GetRuntimePropName(typeof(AlarmConfigSpec), propName, out runtimePropName);
                
                result = SetProperty(bound, runtimePropName, propValue);
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// GetProperties fills a new spec from the spec's path. Id is then set from the argument,
        /// and AlarmMessage is replaced by a separate GetAlarmConfigSepcMessage read. If that read
        /// fails, the message becomes empty, but the method still returns true. Exceptions are not
        /// caught here.
        /// </summary>
        bool IPVcAlarmManager.GetAlarmConfigSpec(int id, out AlarmConfigSpec alarm)
        {
            bool bResult = false;

            string bound = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/IncidentManager/AlarmConfigSpec/" + id.ToString(CultureInfo.InvariantCulture);

            List<string> propNames = new List<string>();
            propNames.Add("AlarmMessage");

            bResult = GetProperties(bound, propNames, out alarm);

            if (bResult)
            {
                alarm.Id = id;

                string alarmMessage;
                // The cast is needed because explicit interface members are only callable through
                // an interface reference.
                if (((IPVcAlarmManager)this).GetAlarmConfigSepcMessage(id, out alarmMessage))
                {
                    alarm.AlarmMessage = alarmMessage;
                }
                else
                {
                    alarm.AlarmMessage = string.Empty;
                }
            }

            return bResult;
        }

        /// <summary>
        /// All or nothing: each enumerated device is fetched in turn, the first failure stops the
        /// loop, and the list is then cleared.
        /// </summary>
        bool IPVcAlarmManager.GetAlarmConfigSpecs(out List<AlarmConfigSpec> alarms)
        {
            bool result = false;

            // Holding this as IPVcAlarmManager lets the loop call the explicitly implemented
            // GetAlarmConfigSpec. An exception from that call is caught by the handler below.
            IPVcAlarmManager alarmManager = this;

            alarms = new List<AlarmConfigSpec>();

            try
            {
                bool bTemp = true;


                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/IncidentManager/AlarmConfigSpec";

                List<Device> devList;
                if (EnumDevices(path, out devList))
                {
                    AlarmConfigSpec alarm;
                    foreach (Device devInfo in devList)
                    {
                        if (!alarmManager.GetAlarmConfigSpec(devInfo.Id, out alarm))
                        {
                            bTemp = false;
                            break;
                        }
                        else
                        {
                            alarms.Add(alarm);
                        }
                    }
                    if (bTemp)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Clearing the list on failure means callers never see a partial list alongside a
            // false result.
            if (!result)
            {
                alarms.Clear();
            }
            return result;
        }

        bool IPVcAlarmManager.GetAlarmConfigSepcMessage(int id, out string message)
        {
            bool result = false;

            message = string.Empty;
            try
            {
                string bound = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/IncidentManager/AlarmConfigSpec/" + id.ToString(CultureInfo.InvariantCulture);
                string propName = "AlarmMessage";
                object value;

                // If the read succeeds but the value is null, the method returns true with an
                // empty message. A non-string value makes the cast throw, and the catch turns that
                // into false.
                result = GetProperty(bound, propName, out value);
                if (result)
                {
                    if (value != null)
                    {
                        message = (string)value;    
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        #endregion

        #region IPVcCommunicationManager
        bool IPVcCommunicationManager.LoadLastSavedCommunicationSetting()
        {
            bool result = false;
            try
            {
                //SPVcBridgeServicesLocal
                IPVcLocalServices gSvc = (m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal))) as IPVcLocalServices;
                if (gSvc != null)
                {
                    string blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture);
                    // Sets the LoadSavedComms property on the application node itself, with the
                    // name and value arrays each holding one entry.
                    string cmdData = "[[\"LoadSavedComms\"],[-1]]";
                    string sResult = gSvc.SendBridgeCommand(blockPath, CMD_SETPROPERTY, cmdData, REQ_POST);
                    if (!IsResponseError(sResult))
                    {
                        SetApplicationInvalid();
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Uses an empty block path and empty command data. Any non-empty response is returned
        /// verbatim as the setting, and an empty response yields false.
        /// </summary>
        bool IPVcCommunicationManager.GetCommunicationSetting(out string setting)
        {
            bool result = false;

            setting = string.Empty;

            try
            {
                IPVcLocalServices gSvc = (m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal))) as IPVcLocalServices;
                if (gSvc == null)
                {
                    return false;
                }

                string blockPath = string.Empty;
                string cmdData = string.Empty;

                string sResult = gSvc.SendBridgeCommand(blockPath, CMD_GETCOMMS_SAVED, cmdData, REQ_POST);
                // A null response makes Length throw, and the catch turns that into a false
                // result.
                if (sResult.Length > 0)
                {
                    setting = sResult;
                    result = true;
                }

            }
            catch (Exception)
            {
            }

            return result;
        }

        bool IPVcCommunicationManager.SetCommunicationSetting(string setting)
        {
            bool result = false;
            try
            {
                
                IPVcLocalServices gSvc = (m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal))) as IPVcLocalServices;
                // A null or empty setting is rejected before any request is made.
                if (gSvc != null && setting != null && setting.Length > 0)
                {
                    string blockPath = string.Empty;
                    // The setting is placed between quotes as is, so it must already be valid
                    // inside a JSON string.
                    string cmdData = "[\"" + setting + "\"]";
                    string sResult = gSvc.SendBridgeCommand(blockPath, CMD_SETCOMMS, cmdData, REQ_POST);
                    // Unlike the other calls, success here means an empty response, not a response
                    // that passes IsResponseError.
                    if (sResult.Length == 0)
                    {
                        SetApplicationInvalid();
                        result = true;
                    }

                }
            }
            catch (Exception)
            {

            }
            return result;
        }
        #endregion
        
        #region IPVcLocalManager
        /// <summary>
        /// Each device id under Preferences is taken as a language code: a device with Id n becomes
        /// (EnumLanguage)n. The cast does not check that n is a defined member.
        /// </summary>
        public bool GetLocalePreferences(out List<EnumLanguage> languages)
        {
            bool result = false;
            languages = new List<EnumLanguage>();

            try
            {
                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/LocaleService/Preferences";
                List<Device> deviceList;
                if (EnumDevices(path, out deviceList))
                {
                    EnumLanguage lcid;
                    foreach (Device device in deviceList)
                    {
                        lcid = (EnumLanguage)device.Id;
                        languages.Add(lcid);
                    }
                    result = true;
                }
            }
            catch (Exception)
            {
            }

            // On failure the list is cleared, so a false result always comes with an empty list.
            if (!result)
            {
                languages.Clear();
            }
            return result;
        }

        /// <summary>
        /// Null or empty input returns an empty results list without sending a request. Otherwise
        /// results holds one false per language, in input order.
        /// </summary>
        public void AddLocalePreferences(List<EnumLanguage> languages, out List<bool> results)
        {
            results = new List<bool>();

            if (languages == null || languages.Count == 0)
            {
                return;
            }
            for (int i = 0; i < languages.Count; i++)
            {
                results.Add(false);
            }

            try
            {
                string blockPath = string.Empty;

                blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/LocaleService/Preferences";
                StringBuilder sbtemp = new StringBuilder();

                sbtemp.Append("[{\"params\":[],\"blockRequests\":[");
                bool first = true;
                foreach (EnumLanguage lc in languages)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sbtemp.Append(",");
                    }
                    
                    int lcid = (int)lc;
                    // Each entry adds an unnamed device whose LCID property is the language value,
                    // using the same ["",[names],[values]] layout as the alarm Add.
                    sbtemp.Append("{\"subElem\":\"\",\"cmdData\":[\"\",[\"LCID\"],[" + lcid.ToString() + "]]}");
                }
                sbtemp.Append("]}]");
                             
                string cmdData = sbtemp.ToString();
                string sResult = m_LocalSvc.SendBridgeCommand(blockPath, CMD_BLOCK_ADD, cmdData, REQ_POST); 

                if (!IsResponseError(sResult))
                {
                    JObject jsObj_result = JObject.Parse(sResult);
                    JArray jBlockResponses = (JArray)jsObj_result["blockResponses"];
                    // Per-item results are filled only when the response count matches the request
                    // count. On a mismatch all items stay false, yet invalidation and the event
                    // still follow.
                    if (jBlockResponses.Count == results.Count)
                    {
                        for (int i = 0; i < jBlockResponses.Count; i++)
                        {
                            string resp = jBlockResponses[i].ToString();
                            if (!IsResponseError(resp))
                            {
                                JToken jcmdData = jBlockResponses[i].SelectToken("cmdData");

                                JArray jDevices = (JArray)jcmdData["devices"];

                                JToken jDevId = jDevices[0].SelectToken("devId");
                                
                                // An item counts as added only if the device id returned for it
                                // equals the requested language value.
                                if ((int)jDevId == (int)languages[i])
                                {
                                    results[i] = true;
                                }
                            }
                        }
                    }

                    SetApplicationInvalid();
                    // The list-changed event fires once per batch after a non-error response, even
                    // if some items failed. It fires inside the try, so a null publisher is caught
                    // here.
                    m_PVcLocaleManagerEventPublisher.FireLocalePreferenceListChangedEvent();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mirrors AddLocalePreferences, but each entry names the existing preference by its
        /// numeric LCID in subElem and sends [true] as its command data.
        /// </summary>
        public void RemoveLocalePreferences(List<EnumLanguage> languages, out List<bool> results)
        {
            results = new List<bool>();

            if (languages == null || languages.Count == 0)
            {
                return;
            }
            for (int i = 0; i < languages.Count; i++)
            {
                results.Add(false);
            }

            try
            {
                string blockPath = string.Empty;

                blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/LocaleService/Preferences";
                StringBuilder sbtemp = new StringBuilder();

                sbtemp.Append("[{\"params\":[],\"blockRequests\":[");
                bool first = true;
                foreach (EnumLanguage lc in languages)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sbtemp.Append(",");
                    }

                    int lcid = (int)lc;
                    sbtemp.Append("{\"subElem\": " + lcid.ToString() + ",\"cmdData\":[true]}");
                }
                sbtemp.Append("]}]");

                string cmdData = sbtemp.ToString();
                string sResult = m_LocalSvc.SendBridgeCommand(blockPath, CMD_BLOCK_REMOVE, cmdData, REQ_POST); 

                if (!IsResponseError(sResult))
                {
                    JObject jsObj_result = JObject.Parse(sResult);
                    JArray jBlockResponses = (JArray)jsObj_result["blockResponses"];
                    // The same count rule applies: a response count that differs from the request
                    // count leaves every item false.
                    if (jBlockResponses.Count == results.Count)
                    {
                        for (int i = 0; i < jBlockResponses.Count; i++)
                        {
                            string resp = jBlockResponses[i].ToString();
                            if (!IsResponseError(resp))
                            {
                                results[i] = true;
                            }
                        }
                    }

                    SetApplicationInvalid();
                    m_PVcLocaleManagerEventPublisher.FireLocalePreferenceListChangedEvent();
                }
            }
            catch (Exception)
            {
            }
        }

        public bool GetStartupLanguage(out EnumLanguage language)
        {
            bool result = false;
            // English is the fallback value. A null property value leaves English in place while
            // still returning true.
            language = EnumLanguage.English;
            try
            {
                string blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture);
                string propName = "StartupLCID";
                object value;
                result = GetProperty(blockPath, propName, out value);
                if (result && value != null)
                {
                    // Convert.ToInt32 accepts boxed numeric types and numeric strings. Anything
                    // else throws, and the catch returns false.
                    language = (EnumLanguage)Convert.ToInt32(value);
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public bool SetStartupLanguage(EnumLanguage language)
        {
            bool result = false;

            string blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture);
            string propName = "StartupLCID";

            // The enum value itself is passed to SetProperty, and any exception from that call
            // propagates to the caller.
            result = SetProperty(blockPath, propName, language);

            return result;
        }

        public bool GetLocalePreference(EnumLanguage language, ref LocalePreference pref)
        {
            bool result = false;

            int lcid = (int)language;
            // The preference is addressed by its numeric LCID as the last path segment.
            string bound = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/LocaleService/Preferences/" + lcid.ToString(CultureInfo.InstalledUICulture);

            result = GetPropertiesByRef(bound, ref pref);

            return result;
        }

        /// <summary>
        /// Sends only LCID and NumSample in a single SetProperty request. Other fields of the
        /// preference are not written here.
        /// </summary>
        public bool SetLocalePreference(EnumLanguage language, LocalePreference pref)
        {
            bool result = false;

            int lcid = (int)language;
            try
            {
                string bound = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/LocaleService/Preferences/" + lcid.ToString(CultureInfo.InstalledUICulture);

                string value = string.Empty;
                string answer = string.Empty;

                Type type = pref.GetType();
                StringBuilder strParam = new StringBuilder();
                StringBuilder strArgs = new StringBuilder();


                string tpn;
                string tpv;
                List<string> propNames = new List<string>();
                propNames.Add("LCID");
                propNames.Add("NumSample");

                List<string> runTimePList;
                GetRuntimePropNameList(type, propNames, out runTimePList);
                tpn = ConvertCommaSeparatedString(runTimePList);
                strParam.Append("[");
                strParam.Append(tpn);
                strParam.Append("]");

                //Change values to string for quotation characters
                List<object> propValues;
                GetRuntimePropValueList(pref, type, runTimePList, out propValues);
                tpv = ConvertCommaSeparatedString(propValues);

                strArgs.Append("[");
                strArgs.Append(tpv);
                strArgs.Append("]");

                // SetProperty payloads have no leading name element: they take the shape
                // [[names],[values]].
                value = "[" + strParam.ToString() + "," + strArgs.ToString() + "]";
                answer = m_LocalSvc.SendBridgeCommand(bound, CMD_SETPROPERTY, value, REQ_POST); 

                if (!IsResponseError(answer))
                {
                    SetApplicationInvalid();
                    result = true;
                }

            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public bool SetLanguageFilter(EnumLanguage language)
        {
            bool result = false;

            string value = string.Empty;
            string answer = string.Empty;

            IPVcLocalServices gSvc = (m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal))) as IPVcLocalServices;

            string blockPath = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/TextManager";

            int lcid = (int)language;
            // The LCID is sent as a quoted string inside the value array. For an LCID of n the
            // payload is [["LanguageFilter"],["n"]].
            value = "[[\"LanguageFilter\"],[\"" + lcid.ToString() + "\"]]";
            answer = gSvc.SendBridgeCommand(blockPath, CMD_SETPROPERTY, value, REQ_POST);
            
            result = !IsResponseError(answer);

            if (result)
            {
                // m_LanguageFilter changes only after the bridge accepts the new filter.
                // SetTextString compares against this field.
                m_LanguageFilter = language;
            }

            return result;
        }

        /// <summary>
        /// A null ids list means every record found by enumeration. Otherwise the given ids are
        /// wrapped as "IMvTextRecord" devices without checking that they exist. A non-null empty
        /// list sends an empty device list.
        /// </summary>
        public bool GetTextRecords(List<int> ids, out List<TextRecord> textRecords)
        {
            bool result = false;
            textRecords = new List<TextRecord>();

            try
            {
                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/TextManager/TextRecords";

                List<Device> devList;
                
                if (ids == null)
                {
                    if (!EnumDevices(path, out devList))
                    {
                        return false;
                    }
                }
                else
                {
                    devList = new List<Device>();

                    foreach (int id in ids)
                    {
                        devList.Add(new Device(id, "IMvTextRecord"));
                    }
                }

                // The property order matters: the response rows are read by index, with position 0
                // as TextLocType and position 1 as Text.
                List<string> devPropList = new List<string>();
                string runtimePropName;
                GetRuntimePropName(typeof(TextRecord), "TextLocType", out runtimePropName);
                devPropList.Add(runtimePropName);
                GetRuntimePropName(typeof(TextRecord), "Text", out runtimePropName);
                devPropList.Add(runtimePropName);

                string propValue;
                if (GetPropertyBlock(path, devList, devPropList, out propValue))
                {
                    if (!IsResponseError(propValue))
                    {
                        JObject jsObj = JObject.Parse(propValue);
                        JArray jValBlock = (JArray)jsObj["valBlock"];
                        // Row i of valBlock belongs to devList[i]. For id 12 with row [2,"Start"],
                        // the record gets Id 12, TextLocType (EnumTextLocationType)2 and Text
                        // "Start".
                        for (int i = 0; i < jValBlock.Count; i++)
                        {
                            TextRecord textString = new TextRecord();
                            JArray jValDevice = (JArray)jValBlock[i];                            
                            textString.Id = devList[i].Id;

                            int locType = (int)jValDevice[0];
                            textString.TextLocType = (EnumTextLocationType)locType;
                            textString.Text = (string)jValDevice[1];
                            textRecords.Add(textString);
                        }

                        result = true;
                    }
                }   
            }
            catch (Exception)
            {
            }


            // Any failure, including a parse error part way through the rows, returns an empty
            // list.
            if (!result)
            {
                textRecords.Clear();
            }
            return result;
        }

        public bool SetTextString(int id, string textString)
        {
            bool result = false;
            string bound = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/TextManager/TextRecords/" + id.ToString(CultureInfo.InvariantCulture);
            // The property name is passed directly, without the runtime-name lookup that
            // GetTextRecords uses.
            string propName = "TextString";

            result = SetProperty(bound, propName, textString);

            // The text-changed event fires only after a successful write, and only when
            // m_AppLanguage equals m_LanguageFilter. This call is outside any try block.
            if (result && m_AppLanguage == m_LanguageFilter)
            {
                m_PVcLocaleManagerEventPublisher.FireAppLanguageTextChangedEvent();
            }

            return result;
        }
        #endregion
    }
}
