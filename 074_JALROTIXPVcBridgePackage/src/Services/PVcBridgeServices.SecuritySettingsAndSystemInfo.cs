/*
 * Implements the security, settings and system-information parts of the bridge. Each call becomes
 * a JSON command string, sent through m_LocalSvc.SendBridgeCommand to a path that is mostly under
 * /Applications/{m_AppId}, and the reply is read back with Newtonsoft.Json.Linq. Interface
 * property names are mapped to runtime names through RuntimePropertyAttribute on the matching
 * type. SetProperty then serialises the value and posts it. Accepted SetProperty writes, and the
 * add, remove, locked-password and tag-delete commands, call SetApplicationInvalid, which drives
 * the modified and invalid events. Methods that wrap their work in a try block swallow every
 * exception and report failure as false or an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Globalization;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.CommonLibrary.Runtime;
using JALROTIX.CommonLibrary.Runtime.SecurityManager;
using JALROTIX.CommonLibrary.Runtime.SettingsManager;
using Newtonsoft.Json.Linq;

namespace JALROTIX.PVcBridgePackage.Services
{
    public partial class PVcBridgeServices:
        IPVcAlarmManager, IPVcApplicationManager, IPVcCommunicationManager,
        IPVcLocaleManager,
        IPVcPanelDevices,
         IPVcSettingsManager,
        IPVcSystemInfo, IPVcTagManager,
        IPVcSecurityManager
        , IPVcRecipeManager, IPVcScreenManager
        ,IPVcEventPublisher
        , SPVcBridgeServices
        {
            //
            // set property to platform v3
            // input path must not be nullstring
            // return true value if succeeded to get
            // This is for every case except Recirect Tags that has string data type
            //
            private bool SetProperty(string path, string rtPropName, object propValue)
            {
                // Returns true only when the bridge accepts the write; any exception while
                // building or sending leaves it false. The payload pairs one runtime name with one
                // value. For example, rtPropName "Timeout" with the int 30 gives
                // [["Timeout"],["30"]], with null gives [["Timeout"],[null]], and with true gives
                // [["Timeout"],[true]].
                bool ret = false;

                try
                {
                    StringBuilder dataSb = new StringBuilder();
                    dataSb.Append(@"[[""");
                    dataSb.Append(rtPropName);
                    dataSb.Append(@"""],[");

                    // Special process for Redirect Tag that has a string data type
                    if (propValue is String)
                    {
                        string propValueStr = (string)propValue;
                        // ConvertToJsonValue supplies the JSON form of the string. This branch is
                        // also taken for passwords written by AddUser and SetUserPassword, and for
                        // the comma-joined values of SetRightList and RenameRight.
                        propValueStr = ConvertToJsonValue(propValueStr);
                        dataSb.Append(propValueStr);
                    }
                    else
                    {
                        string propValueStr;

                        // We include this special code for Enum so that enum value is appended to the input string as "0" instead
                        // of as "sometext". Enum supports toString() too, but here we would like to have the number.
                        IFormattable formattableVal = propValue as IFormattable;
                        if (formattableVal != null)
                        {
                            if (propValue is Enum)
                            {
                                // Unboxing to int works only when the enum's underlying type is
                                // int; another underlying type throws, which the catch turns into
                                // false. An enum member with value 2 is sent as "2".
                                propValueStr = ((int)propValue).ToString(null, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                // Invariant culture keeps the text independent of the machine's
                                // locale, so 1.5 is sent as "1.5" and never as "1,5".
                                propValueStr = formattableVal.ToString(null, CultureInfo.InvariantCulture);
                            }

                            // Put double quotation mark around the string
                            propValueStr = "\"" + propValueStr + "\"";
                        }
                        else if (propValue == null)
                        {
                            propValueStr = "null";
                        }
                        else
                        {
                            // Values that are not IFormattable, such as bool, go in unquoted;
                            // a bool is sent as the JSON literal true or false.
                            propValueStr = (propValue is bool) ? ((bool)propValue ? "true" : "false") : propValue.ToString();
                        }
                        dataSb.Append(propValueStr);
                    }
                    dataSb.Append(@"]]");

                    string dataStr = dataSb.ToString();

                    // The command is posted to the object addressed by path, and IsResponseError
                    // decides success from the returned text.
                    string response = m_LocalSvc.SendBridgeCommand(path, CMD_SETPROPERTY, dataStr, REQ_POST);

                    if (!IsResponseError(response))
                    {
                        // Only an accepted write marks the application modified, so a refused
                        // write raises no events.
                        ret = true;

                        // Update m_bIsValid to false if applicable
                        SetApplicationInvalid();
                    }

                }
                catch (System.Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// Formats a value the way SetProperty does, but without the surrounding quotes and
            /// without the string branch. So 2.5 becomes 2.5, an enum member with value 3 becomes
            /// 3, and a string passes through its own ToString unchanged. Exceptions are not caught
            /// here.
            /// </summary>
            private string ConvertPropValueToString(object propValue)
            {
                string strRet = string.Empty;

                IFormattable formattableVal = propValue as IFormattable;
                if (formattableVal != null)
                {
                    if (propValue is Enum)
                    {
                        strRet = ((int)propValue).ToString(null, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        strRet = formattableVal.ToString(null, CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    // A null propValue throws here, unlike SetProperty, which sends null. A bool
                    // is sent as the JSON literal true or false.
                    strRet = (propValue is bool) ? ((bool)propValue ? "true" : "false") : propValue.ToString();
                }

                return strRet;
            }


            //
            // get block of property in a single command
            // just return true and response if command valid
            // return false if command failed
            private bool GetPropertyBlock(string path, List<Device> devices, List<string> rtPropNameList, out string response)
            {
                // response is filled before the error check, so on a refused command the caller
                // still receives the bridge's reply together with false.
                bool ret = false;
                response = string.Empty;

                try
                {
                    string data = string.Empty;
                    List<int> devIdList = new List<int>();

                    foreach (Device dev in devices)
                    {
                        devIdList.Add(dev.Id);
                    }

                    // Ids and names become two parallel lists in one payload, for devices 0 and 3
                    // shaped as [[0,3],[names]]. ConvertCommaSeparatedString produces the text of
                    // each list.
                    data = "[[" + ConvertCommaSeparatedString(devIdList) + "],[" + ConvertCommaSeparatedString(rtPropNameList) + "]]";  // "[[0],[\"devName\"]]";

                    response = m_LocalSvc.SendBridgeCommand(path, CMD_GETPROPERTYBLOCK, data, REQ_POST);

                    if (!IsResponseError(response))
                    {
                        ret = true;
                    }

                }
                catch (System.Exception)
                {
                }

                return ret;
            }

            //
            // get device list
            // device name is unique only to devices of the same type. So extra list of device type is needed.
            //
            private bool EnumDevices(string path, out List<Device> devices)
            {
                // devices is never null on return; on a refused command it is empty and the result
                // is false.
                bool ret = false;
                devices = new List<Device>();

                try
                {
                    string data = @"[null, null]"; // this is needed to enum devices

                    string response = m_LocalSvc.SendBridgeCommand(path, CMD_ENUM, data, REQ_POST);

                    if (!IsResponseError(response))
                    {
                        JObject jResponse = JObject.Parse(response);
                        // A response without a devices array makes jDevices null, so the loop
                        // throws and the catch reports false.
                        JArray jDevices = (JArray)jResponse["devices"];
                        for (int i = 0; i < jDevices.Count; i++)
                        {
                           
                            // Each entry must carry devId; if it is missing, the int cast throws.
                            int devId=(int)jDevices[i].SelectToken("devId");
                            string devType=(string)jDevices[i].SelectToken("devType");
                            devices.Add(new Device(devId, devType));
                        }
                        ret = true;
                    }

                }
                catch (System.Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// Looks up the public property propName on rtType and returns the Name of its first
            /// RuntimePropertyAttribute, inherited attributes included. The attribute instance
            /// exists only to obtain its Type. If the property has no such attribute, rtPropName
            /// stays empty. If propName is not a public property, GetProperty returns null and the
            /// next call throws, and the setters below do not catch it.
            /// </summary>
            private void GetRuntimePropName(System.Type rtType, string propName, out string rtPropName)
            {
                rtPropName = string.Empty;

                object attr = new RuntimePropertyAttribute();
                Type attrType = attr.GetType();

                // get runtime property names from the type

                PropertyInfo propInfo = rtType.GetProperty(propName);

                RuntimePropertyAttribute[] theAttrs = propInfo.GetCustomAttributes(attrType, true) as RuntimePropertyAttribute[];
                if (theAttrs != null && theAttrs.Length > 0)
                {
                    rtPropName = theAttrs[0].Name;
                }
            }

            // used for all methods that call get property
            //
            private void GetRuntimePropNameList(System.Type rtType, List<string> propNameIgnoredList, out List<string> rtPropNameList)
            {
                // Collects one runtime name for each public property of rtType that carries a
                // RuntimePropertyAttribute and is not in propNameIgnoredList; a null list ignores
                // nothing. The ignore check uses case-sensitive equality on the .NET property
                // names, not on the runtime names.
                rtPropNameList = new List<string>();

                object attr = new RuntimePropertyAttribute();
                Type attrType = attr.GetType();

                // get runtime property names from the type

                bool isIgnored;

                foreach (PropertyInfo propInfo in rtType.GetProperties())
                {
                    isIgnored = false;

                    if (propNameIgnoredList != null)
                    {
                        foreach (string propNameIgnored in propNameIgnoredList)
                        {
                            if (propInfo.Name == propNameIgnored)
                            {
                                isIgnored = true;
                                break;
                            }
                        }
                    }

                    if (!isIgnored)
                    {
                        // Properties without the attribute are left out, so the list can be
                        // shorter than the type's property count.
                        RuntimePropertyAttribute[] theAttrs = propInfo.GetCustomAttributes(attrType, true) as RuntimePropertyAttribute[];
                        if (theAttrs != null && theAttrs.Length > 0)
                        {
                            rtPropNameList.Add(theAttrs[0].Name);
                        }
                    }
                }

            }

            //
            // used for all methods that call get property
            //
            private void GetRuntimePropValueList(object rtObject, System.Type rtType, List<string> rtPropNameList, out List<object> rtPropValueList)
            {
                // Produces one value per runtime name, in the order of rtPropNameList, so the two
                // lists stay aligned by index. A name that matches no attributed property leaves
                // propInfo null, and GetValue then throws.
                rtPropValueList = new List<object>();

                PropertyInfo propInfo;

                foreach (string rtPropName in rtPropNameList)
                {
                    GetPropInfoByRuntimePropName(rtType, rtPropName, out propInfo);
                    rtPropValueList.Add(propInfo.GetValue(rtObject,null));
                }
            }

            /// <summary>
            /// Scans rtType's public properties in turn and returns the first one whose first
            /// RuntimePropertyAttribute Name equals rtPropName exactly (case-sensitive). It returns
            /// false with propInfo null when none matches.
            /// </summary>
            private bool GetPropInfoByRuntimePropName(System.Type rtType, string rtPropName, out PropertyInfo propInfo)
            {
                propInfo = null;

                // get runtime property names from the type

                object attr = new RuntimePropertyAttribute();
                Type attrType = attr.GetType();

                RuntimePropertyAttribute[] theAttrs;

                foreach (PropertyInfo pi in rtType.GetProperties())
                {
                    theAttrs = pi.GetCustomAttributes(attrType, true) as RuntimePropertyAttribute[];
                    if (theAttrs != null && theAttrs.Length > 0)
                    {
                        if (theAttrs[0].Name == rtPropName)
                        {
                            propInfo = pi;
                            return true;
                        }
                    }

                }
                return false;
            }

            /// <summary>
            /// Raises the application-modified event on every call, but the invalid event only when
            /// m_bIsValid goes from true to false. A run of writes therefore yields one modified
            /// event each but a single invalid event until the flag is set true again.
            /// </summary>
            private void SetApplicationInvalid()
            {
                m_PVcApplicationManagerEventPublisher.FireApplicationModifiedEvent();

                if (m_bIsValid)  //reset in ReCalculateLocal
                {
                    m_bIsValid = false;
                    m_PVcApplicationManagerEventPublisher.FireApplicationInvalidEvent();
                }
            }

            #region IPVcSecurityManager 

            /// <summary>
            /// Get Security Session.
            /// </summary>
            /// <param name="session"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.GetSecuritySession(ref SecuritySession session)
            {
                bool bRet = false;
                // The session is addressed as one object under the current application, with
                // m_AppId written in invariant-culture digits.
                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession";

                bRet = GetPropertiesByRef<SecuritySession>(path, ref session);

                return bRet;
            }

            /// <summary>
            /// Set Security Session Property.
            /// </summary>
            /// <param name="propName">Property Name</param>
            /// <param name="propValue">Property Value</param>
            /// <returns></returns>
            bool IPVcSecurityManager.SetSecuritySessionProperty(string propName, object propValue)
            {
                bool bRet = false;

                // 1st Step: set the action address of the ObjActionAddress instance
                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession"; ;

                // 2nd step: get runtime property name
                string rtPropName = string.Empty;
                // propName is the .NET property name on SecuritySession, but the bridge expects
                // the name from its RuntimePropertyAttribute. An unattributed property is
                // therefore sent with an empty name.
                GetRuntimePropName(typeof(SecuritySession), propName, out rtPropName);



                // 3rd Step: set the property
                bRet = SetProperty(path, rtPropName, propValue);

                return bRet;
            }

            /// <summary>
            /// Get User.
            /// </summary>
            /// <param name="id"></param>
            /// <param name="user"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.GetUser(int id, ref User user)
            {
                bool bRet = false;

                // 1st Step: set the action address of the ObjActionAddress instance
                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession/Users/" + id.ToString(CultureInfo.InvariantCulture);

                // Users live under SecuritySession/Users/{id}; id 4, for example, reads
                // /Applications/{m_AppId}/SecuritySession/Users/4.
                bRet = GetPropertiesByRef<User>(path, ref user);

                if (bRet)
                {
                    // Id is filled from the id used in the path, so the returned User carries the
                    // id it was read from.
                    user.Id = id;
                }

                return bRet;
            }

            /// <summary>
            /// Get User List.
            /// </summary>
            /// <param name="users"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.GetUsers(out List<User> users)
            {
                bool bRet = false;

                users = new List<User>();
                try
                {
                    // allUsersRead turns false at the first user that cannot be read, and the loop
                    // stops there.
                    bool allUsersRead = true;
                    // GetUser is an explicit interface implementation, so it can only be called
                    // through an IPVcSecurityManager reference.
                    IPVcSecurityManager bridgeSecurityManager = this;

                    // 1st Step: set the path to search device names
                    string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession/Users";

                    List<Device> devices;
                    // Each enumerated device under Users stands for one user; only its Id is used,
                    // and devType is ignored here.
                    if (EnumDevices(path, out devices))
                    {
                        User user;
                        foreach (Device dev in devices)
                        {
                            user = new User();

                            if (!bridgeSecurityManager.GetUser(dev.Id, ref user))
                            {
                                allUsersRead = false;
                                break;
                            }
                            users.Add(user);
                        }

                        // An enumeration that returns no devices still succeeds and gives an empty
                        // list.
                        if (allUsersRead)
                        {
                            bRet = true;
                        }

                    }


                }
                catch (System.Exception)
                {
                }

                if (!bRet)
                {
                    // A failed enumeration, a failed read or an exception leaves the caller with
                    // an empty list, never a partial one.
                    users.Clear();
                }

                return bRet;
            }

            /// <summary>
            /// Add user.
            /// </summary>
            /// <param name="userName"></param>
            /// <param name="password"></param>
            /// <param name="passwordModifiable"></param>
            /// <param name="id"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.AddUser(string userName, string password, bool passwordModifiable, out int id)
            {
                bool bRet = false;
                // id stays 0 unless the add command is accepted and its reply parsed.
                id = 0;

                try
                {
                    // 1st Step: set the path to search device names
                    string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession/Users";

                    // 2nd Step: send the command & parse the respond
                    string data = string.Empty;
                    string response = string.Empty;

                    // for Add command, string value of the user name has to be wrapped with "\"  
                    string value_userName = userName;
                    value_userName = ConvertToJsonValue(value_userName);
                    // Only the name goes into the add payload, with the other two slots null. The
                    // password data follows as separate writes once the new id is known.
                    data = "[" + value_userName + ",null,null]";

                    response = m_LocalSvc.SendBridgeCommand(path, CMD_ADD, data, REQ_POST);

                    if (!IsResponseError(response))
                    {
                        JObject jResponse = JObject.Parse(response); // "{"result":true,"devices":[{"devName":"DZ2","parName":"G6","devId":6,"error":"Error_None"}]}"
                        // The new user's id is read from the first device entry in the reply. A
                        // reply without it makes the cast throw, and the method returns false with
                        // id 0.
                        id = (int)jResponse.SelectToken("devices[0].devId");

                        // 3rd Step:
                        // 1. Password is always set.
                        // Pasword must be set first before PasswordModifiable so that valid Password property can be used
                        // 2. PasswordModifiable is set only if it is not true.
                        // Setting it to false in the same operation is error
                        string path_user = path + "/" + id.ToString(CultureInfo.InvariantCulture);
                        // These runtime names are given literally rather than looked up through
                        // User's attributes.
                        string rtPropName_pswd = "Password";
                        string rtPropName_pswdModifiable = "PasswordModifiable";

                        bRet = SetProperty(path_user, rtPropName_pswd, password);
                        // Both writes go to the new user's own path, Password first.
                        // PasswordModifiable is written whatever its value, and the bool is sent
                        // as a bare JSON true or false.
                        bRet = SetProperty(path_user, rtPropName_pswdModifiable, passwordModifiable);

                        // set application to invalid state
                        SetApplicationInvalid();

                        bRet = true;
                    }

                }
                catch (System.Exception)
                {
                }

                return bRet;
            }

            /// <summary>
            /// Remove User.
            /// </summary>
            /// <param name="id"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.RemoveUser(int id)
            {
                bool bRet = false;

                try
                {
                    // 1st Step: set the path to search device names
                    string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession/Users/" + id.ToString(CultureInfo.InvariantCulture);

                    // 2nd Step: send the command & parse the respond
                    string data = @"[false]";
                    // The single-element payload [false] is the remove command's data for the user
                    // addressed by path. Success invalidates the application because the user set
                    // changed.
                    string response = m_LocalSvc.SendBridgeCommand(path, CMD_REMOVE, data, REQ_POST);

                    if (!IsResponseError(response))
                    {
                        // set application to invalid state
                        SetApplicationInvalid();

                        bRet = true;
                    }

                }
                catch (System.Exception)
                {
                }

                return bRet;
            }

            /// <summary>
            /// Set User Property.
            /// </summary>
            /// <param name="id">User ID</param>
            /// <param name="propName">Property Name</param>
            /// <param name="propValue">Property Value</param>
            /// <returns></returns>
            bool IPVcSecurityManager.SetUserProperty(int id, string propName, object propValue)
            {
                bool bRet = false;

                // 1st Step: set the action address of the ObjActionAddress instance
                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession/Users/" + id.ToString(CultureInfo.InvariantCulture);

                // 2nd step: get runtime property name
                string rtPropName = string.Empty;
                // Same mapping as for the session, but against the User type's attributes.
                GetRuntimePropName(typeof(User), propName, out rtPropName);

                // 3rd Step: set the property
                bRet = SetProperty(path, rtPropName, propValue);

                return bRet;
            }

            /// <summary>
            /// Set User Password.
            /// </summary>
            /// <param name="id"></param>
            /// <param name="password"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.SetUserPassword(int id, string password)
            {
                bool bRet = false;

                // Rejects non-positive ids and a null password without contacting the bridge; an
                // empty password passes.
                if (id <= 0 || password == null)
                {
                    return bRet;
                }

                IPVcSecurityManager bridgeSecurityManager = this;
                User user = new User();

                // The current PasswordModifiable value decides how the password is written, so the
                // user is read first; a failed read returns false.
                bRet = bridgeSecurityManager.GetUser(id, ref user);

                if (bRet)
                {
                    string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession/Users/" + id.ToString(CultureInfo.InvariantCulture);
                    string rtPropName_pswd = "Password";
                    string rtPropName_pswdModifiable = "PasswordModifiable";

                    //if PasswordModifiable is true, set only Password
                    if (user.PasswordModifiable)
                    {
                        bRet = SetProperty(path, rtPropName_pswd, password);
                    }
                    else
                    {
                        // When the password is locked, one set-property command sets
                        // PasswordModifiable true, then Password, then PasswordModifiable false,
                        // restoring the lock in the same request. Backslashes are escaped before
                        // quotes so that the backslashes added for quotes are not doubled: a"b\c
                        // is sent as a\"b\\c.
                        string data = "[[\"" + rtPropName_pswdModifiable + "\",\"" + rtPropName_pswd + "\",\"" + rtPropName_pswdModifiable + "\"],[true,\"" + password.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",false]]";
                        string response = m_LocalSvc.SendBridgeCommand(path, CMD_SETPROPERTY, data, REQ_POST);

                        if (!IsResponseError(response))
                        {
                            // This path bypasses SetProperty, so it marks the application invalid
                            // itself.
                            SetApplicationInvalid();
                            bRet = true;
                        }

                    }

                }

                return bRet;
            }

            /// <summary>
            /// Get Right List.
            /// </summary>
            /// <param name="rightList"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.GetRightList(ref List<string> rightList)
            {
                bool bRet = false;

                // 1st Step: set the action address of the ObjActionAddress instance
                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession";
                // RightList is used directly as the runtime name, without the attribute lookup.
                string rtPropName = "RightList";

                object response;

                // The rights come back as one comma-separated string.
                bRet = GetProperty(path, rtPropName, out response);

                string res = response as string;
                // rightList must be non-null when a string is read. It is refilled in place, so
                // the caller's own list object gets the new contents.
                if (bRet && res != null)
                {
                    rightList.Clear();
                    // An empty string gives an empty list instead of the single empty entry Split
                    // would produce, while "ADMIN,OPERATOR" gives two entries.
                    if (res.Length > 0)
                    {
                        rightList.AddRange(res.Split(new char[] { ',' }));
                    }
                }

                return bRet;
            }

            /// <summary>
            /// Set Right List.
            /// </summary>
            /// <param name="rightList"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.SetRightList(List<string> rightList)
            {
                bool bRet = false;

                if (rightList == null)
                {
                    return bRet;
                }

                // Commas would act as separators when the list is read back, so any entry
                // containing one rejects the whole list before anything is sent. A null entry
                // throws here.
                foreach (string str in rightList)
                {
                    if (str.Contains(','))
                    {
                        return bRet;
                    }
                }

                // 1st Step: set the action address of the ObjActionAddress instance
                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession";
                string rtPropName = "RightList";

                string propValue = string.Empty;
                // An empty list is sent as an empty string, which GetRightList reads back as an
                // empty list. ToUpper uses the current culture.
                if (rightList.Count > 0)
                {
                    propValue = rightList[0].ToUpper();
                    for (int i = 1; i < rightList.Count; i++)
                    {
                        // Every entry is upper-cased. For example, "a","b","c" becomes "A,B,C".
                        propValue += "," + rightList[i].ToUpper();
                    }
                }

                bRet = SetProperty(path, rtPropName, propValue);

                if (bRet)
                {
                    // The change event fires only after the bridge accepted the new list.
                    m_PVcSecurityManagerEventPublisher.FireRightListChangedEvent();
                }

                return bRet;
            }

            /// <summary>
            /// Rename Right.
            /// </summary>
            /// <param name="fromName"></param>
            /// <param name="toName"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.RenameRight(string fromName, string toName)
            {
                bool bRet = false;

                if (fromName == null || toName == null)
                {
                    return bRet;
                }

                // Names are trimmed before checking, so " Op " is treated as "Op".
                fromName = fromName.Trim();
                toName = toName.Trim();
                // A rename is refused when either name contains a comma, is empty after trimming,
                // or equals the other ignoring case, as "Admin" to "ADMIN" does.
                if (fromName.Contains(",") || toName.Contains(",") || fromName.Length == 0 || toName.Length == 0 || string.Compare(fromName, toName, true) == 0)
                {
                    return bRet;
                }

                // 1st Step: set the action address of the ObjActionAddress instance
                string path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/SecuritySession";
                string rtPropName = "RenameRight";

                // Both names travel as one comma-joined string, which is why neither may contain a
                // comma; "Op" to "Operator" sends "Op,Operator".
                string propValue = fromName + "," + toName;

                bRet = SetProperty(path, rtPropName, propValue);

                return true;
            }

            /// <summary>
            /// Authenticate.
            /// </summary>
            /// <param name="appId"></param>
            /// <param name="userName"></param>
            /// <param name="password"></param>
            /// <returns></returns>
            bool IPVcSecurityManager.Authenticate(int appId, string userName, string password)
            {
                bool bRet = false;

                // Unlike the other security methods, the target application comes from appId
                // rather than m_AppId.
                string path = "/Applications/" + appId.ToString(CultureInfo.InvariantCulture);

                try
                {
                    StringBuilder dataSb = new StringBuilder();
                    dataSb.Append(@"[");

                    // The payload is a two-element array of JSON values, the name followed by the
                    // password.
                    string userName_value = ConvertToJsonValue(userName);
                    dataSb.Append(userName_value);

                    dataSb.Append(@",");
                    
                    string password_value = ConvertToJsonValue(password);
                    dataSb.Append(password_value);
                    
                    dataSb.Append(@"]");

                    string dataStr = dataSb.ToString();

                    string response = m_LocalSvc.SendBridgeCommand(path, CMD_AUTHENTICATE, dataStr, REQ_POST);

                    // Authentication changes nothing in the application, so success does not call
                    // SetApplicationInvalid.
                    if (!IsResponseError(response))
                    {
                        bRet = true;
                    }

                }
                catch (System.Exception)
                {
                }

                return bRet;
            }

            #endregion

            /// <summary>
            /// Get Designtime settings
            /// </summary>
            /// <param name="designtimeSettings"></param>
            /// <returns></returns>
            bool IPVcSettingsManager.GetDesigntimeProperties(ref DesigntimeSettings designtimeSettings)
            {
                bool bRet = false;
                string path = string.Empty;

                try
                {
                    // Design-time settings are read as one object, and any exception during the
                    // read is reported as false.
                    path = "/Applications/" + m_AppId.ToString() + "/DesigntimeSettings";

                    bRet = GetPropertiesByRef<DesigntimeSettings>(path, ref designtimeSettings);
                }
                catch (System.Exception)
                {
                }

                return bRet;
            }

            /// <summary>
            /// Get runtime settings.
            /// </summary>
            /// <param name="appConfigService"></param>
            /// <returns></returns>
            bool IPVcSettingsManager.GetRuntimeProperties(ref ApplicationConfigService appConfigService)
            {
                bool bRet = false;
                string path = string.Empty;

                try
                {
                    // Runtime settings are read from the application's ApplicationConfigService
                    // object.
                    path = "/Applications/" + m_AppId.ToString() + "/ApplicationConfigService";

                    bRet = GetPropertiesByRef<ApplicationConfigService>(path, ref appConfigService);
                }
                catch (System.Exception)
                {
                }

                return bRet;
            }

            /// <summary>
            /// Set designtime property.
            /// </summary>
            /// <param name="propName"></param>
            /// <param name="propValue"></param>
            /// <returns></returns>
            bool IPVcSettingsManager.SetDesigntimeProperty(string propName, object propValue)
            {
                string path = "/Applications/" + m_AppId.ToString() + "/DesigntimeSettings";
                string rtPropName = string.Empty;

                // propName is mapped through the attributes of DesigntimeSettings. There is no try
                // block here, so a propName that is not a public property throws to the caller.
                GetRuntimePropName(typeof(DesigntimeSettings), propName, out rtPropName);

                return SetProperty(path, rtPropName, propValue);
            }

            /// <summary>
            /// Set Runtime property.
            /// </summary>
            /// <param name="propName"></param>
            /// <param name="propValue"></param>
            /// <returns></returns>
            bool IPVcSettingsManager.SetRuntimeProperty(string propName, object propValue)
            {
                string path = "/Applications/" + m_AppId.ToString() + "/ApplicationConfigService";
                string rtPropName = string.Empty;

                // Same as the design-time setter, but mapped against ApplicationConfigService and
                // written to its path.
                GetRuntimePropName(typeof(ApplicationConfigService), propName, out rtPropName);

                return SetProperty(path, rtPropName, propValue);
            }

            #region IPVcSystemInfo  Implementation

            /// <summary>
            /// Resolves the local services from m_ServiceProvider on every call. It returns an
            /// empty string when none is registered or the service does not implement
            /// IPVcLocalServices.
            /// </summary>
            string IPVcSystemInfo.GetSoftwareVersion()
            {
                IPVcLocalServices l_Svc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as IPVcLocalServices;
                if (l_Svc == null)
                {
                    return "";
                }

                return l_Svc.GetSoftwareVersion();
            }



            /// <summary>
            /// Keeps only the first two dot-separated numbers of the platform version. For "3.5.1",
            /// format 0 gives "3.5" and any other format gives "3.005", with the minor part padded
            /// to three digits. "3.05" also becomes "3.5", since parsing drops leading zeros. A
            /// version without a dot, or with non-numeric parts, throws, as nothing here catches
            /// it.
            /// </summary>
            string IPVcSystemInfo.GetPlatformVersion(int format)
            {

                IPVcLocalServices l_Svc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as IPVcLocalServices;
                if (l_Svc == null)
                {
                    return "";
                }

                uint Part1 = 0;
                uint Part2 = 0;

                string str = l_Svc.GetPlatformVersion();
                string[] parts = str.Split('.');

                Part1 = Convert.ToUInt32(parts[0]);
                Part2 = Convert.ToUInt32(parts[1]);

                if (format == 0)
                {
                    return string.Format("{0}.{1}", Part1, Part2);
                }
                else
                {
                    return string.Format("{0}.{1:000}", Part1, Part2);
                }

            }

            /// <summary>
            /// Queries FontList on the bridge's root path, the empty path, not under the
            /// application.
            /// </summary>
            bool IPVcSystemInfo.GetFontList(out List<string> fontList)
            {
                bool bRet = false;

                fontList = new List<string>();

                try
                {
                    StringBuilder dataSb = new StringBuilder();
                    dataSb.Append(@"[[""");
                    dataSb.Append("FontList");
                    dataSb.Append(@"""]]");

                    string dataStr = dataSb.ToString();

                    string response = m_LocalSvc.SendBridgeCommand(string.Empty, CMD_GETPROPERTY, dataStr, REQ_POST);

                    if (!IsResponseError(response))
                    {
                        JObject jResponse = JObject.Parse(response);
                        JArray jPropVals = (JArray)jResponse["propvals"];
                        // propvals holds one entry per requested property, so the fonts are the
                        // array at index 0.
                        JArray jFonts = (JArray)jPropVals[0];
                        for (int i = 0; i < jFonts.Count; i++)
                        {
                            // Null entries are skipped, and any double quotes inside a name are
                            // removed before it is added.
                            if (jFonts[i].Type != JTokenType.Null)
                            {
                                JValue jFont = (JValue)jFonts[i];
                                string s = jFont.Value.ToString().Replace("\"", "");
                                fontList.Add(s);
                            }
                        }
                        bRet = true;
                    }

                }
                catch (System.Exception)
                {
                }
                return bRet;
            }
            /// <summary>
            /// Reads the application's SystemImages property. Each child of propvals[0] becomes one
            /// string through Newtonsoft's explicit JToken-to-string conversion in the foreach.
            /// </summary>
            bool IPVcSystemInfo.GetSystemImageList(out List<string> imageList)
            {
                imageList = new List<string>();
                bool bRet = false;
                
                try
                {
                    string path = "/Applications/" + m_AppId.ToString();
                    
                    string data = "[[\"SystemImages\"]]";

                    string response = m_LocalSvc.SendBridgeCommand(path, CMD_GETPROPERTY, data, REQ_POST);

                    if (!IsResponseError(response))
                    {
                        JObject jResponse = JObject.Parse(response);
                        JArray jPropVals = (JArray)jResponse["propvals"];
                        foreach (string s in jPropVals[0].Children())
                        {
                            imageList.Add(s);
                        }

                        bRet = true;
                    }

                }
                catch (System.Exception)
                {
                }

                return bRet;
            }
            /// <summary>
            /// Same as GetSystemImageList but for the AppImages property, with the same reply
            /// layout.
            /// </summary>
            bool IPVcSystemInfo.GetAppImageList(out List<string> imageList)
            {
                imageList = new List<string>();
                bool bRet = false;
                
                try
                {
                    string path = "/Applications/" + m_AppId.ToString();
                    string data = "[[\"AppImages\"]]";

                    string response = m_LocalSvc.SendBridgeCommand(path, CMD_GETPROPERTY, data, REQ_POST);

                    if (!IsResponseError(response))
                    {
                        JObject jResponse = JObject.Parse(response);
                        JArray jPropVals = (JArray)jResponse["propvals"];
                        foreach (string s in jPropVals[0].Children())
                        {
                            imageList.Add(s);
                        }
                        bRet = true;
                    }

                }
                catch (System.Exception)
                {
                }

                return bRet;
            }
            /// <summary>
            /// Reads RTEProcessCount from the root path. Unlike the other readers, it checks for an
            /// error key in the parsed JSON instead of calling IsResponseError, and returns 0 when
            /// that key is present. It has no try block, so a reply that cannot be parsed throws to
            /// the caller.
            /// </summary>
            int IPVcSystemInfo.GetMvRTEProcessNumber()
            {
                int rteProcessCount = 0;
                StringBuilder dataSb = new StringBuilder();
                dataSb.Append(@"[[""");
                dataSb.Append("RTEProcessCount");
                dataSb.Append(@"""]]");

                string dataStr = dataSb.ToString();

                string response = m_LocalSvc.SendBridgeCommand(string.Empty, CMD_GETPROPERTY, dataStr, REQ_POST);

                JObject jResponse= JObject.Parse(response);
                JToken returnErrorlabel;
                bool isError = jResponse.TryGetValue("error", out returnErrorlabel);

                if(isError==false)
                {
                    JArray jPropVals = (JArray)jResponse["propvals"];
                    JValue jValue = (JValue)jPropVals[0];
                    // Here propvals[0] is the count itself, a single value rather than an array.
                    rteProcessCount=jValue.Value<int>();
                }

                return rteProcessCount;
            }

            #endregion

            /// <summary>
            /// results gets one false per id before anything is sent, so an early return or an
            /// exception leaves every entry false. ids must not be null, since its Count is read
            /// outside the try.
            /// </summary>
            private void DeleteTags(TagEnum tagType, List<int> ids, out List<bool> results)
            {
                results = new List<bool>();
                for (int i = 0; i < ids.Count; i++) results.Add(false);

                try
                {
                    // 1st Step: set the action address of the ObjActionAddress instance

                    string path = string.Empty;

                    // Only external and memory tags are handled; any other TagEnum returns with
                    // all results false.
                    if (tagType == TagEnum.ExternalTag)
                    {
                        path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/TagManager/ExternalTags";
                    }
                    else if (tagType == TagEnum.MemoryTag)
                    {
                        path = "/Applications/" + m_AppId.ToString(CultureInfo.InvariantCulture) + "/TagManager/MemoryTags";
                    }
                    else
                    {
                        return;
                    }


                    // 2nd Step: send the command & parse the respond
                    StringBuilder dataSb = new StringBuilder();
                    // All removals go in one block command; for ids 5 and 7 the payload is
                    // [{"params":[],"blockRequests":[{"subElem":5,"cmdData":[false]},{"subElem":7,"cmdData":[false]}]}].
                    dataSb.Append(@"[{""params"":[],""blockRequests"":[");

                    // firstTime puts a comma between entries but not before the first one.
                    bool firstTime = true;
                    foreach (int id in ids)
                    {
                        if (firstTime)
                        {
                            firstTime = false;
                        }
                        else
                        {
                            dataSb.Append(",");
                        }
                        dataSb.Append(@"{""subElem"":" + id.ToString(CultureInfo.InvariantCulture) + @",""cmdData"":[false]}");
                    }
                    dataSb.Append(@"]}]");
                    string data = dataSb.ToString();

                    string response = m_LocalSvc.SendBridgeCommand(path, CMD_BLOCK_REMOVE, data, REQ_POST);

                    if (!IsResponseError(response))
                    {
                        JObject jResponse = JObject.Parse(response);
                        JArray jBlockResponses = (JArray)jResponse["blockResponses"];
                        for (int i = 0; i < jBlockResponses.Count; i++)
                        {
                            JToken jCmdData = jBlockResponses[i].SelectToken("cmdData");
                            string s = jCmdData.ToString();
                            // Block responses are matched to ids by position, so results[i]
                            // reports the tag at ids[i], decided by that response's own cmdData.
                            results[i] = IsResponseError(s) ? false : true;
                        }

                        // Invalidation and the tag-list event happen once per block, even when
                        // only some removals succeeded.
                        SetApplicationInvalid();

                        m_PVcTagManagerEventPublisher.FireTagListChangedEvent();
                    }

                }
                catch (System.Exception)
                {
                }
            }
        }
    }
