using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.Design;
using System.Windows.Forms;


using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Design.Serialization;


using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.CommonLibrary.Runtime.SystemInfo;
using JALROTIX.CommonLibrary.Designtime.Events;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
using PVcLocalServices = JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;

using JALROTIX.PVcBridgePackage.Interfaces;

using System.Globalization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;


using JALROTIX.CommonLibrary.Runtime;

using System.Diagnostics;
using System.Threading;

namespace JALROTIX.PVcBridgePackage.Services
{
    public partial class PVcBridgeServices : IPVcAlarmManager, IPVcCommunicationManager, IPVcLocaleManager, IPVcRecipeManager, IPVcScreenManager,
        IPVcPanelDevices, IPVcApplicationManager, IPVcEventPublisher, SPVcBridgeServices, IPVcSecurityManager, IPVcSystemInfo, IPVcTagManager, IPVcSettingsManager
    {
        #region IPVcApplicationManager

        /// <summary>Gets the RTE application id from the application name.</summary>
        /// <param name="applicationId">[OUT] An integer specifying the RTE application ID.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.GetApplicationIdFromName(string applicationName, out int applicationId)
        {
            bool bResult = false;
            applicationId = 0;

            // Every entry point except ValidateRTE, GetImageThumbnail and SetApplicationModified
            // looks up the local bridge service on each call; those three use m_LocalSvc directly.
            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
            if (null == pvcProxySvc)
            {
                return false;
            }

            // Resolves a name to an id in two round trips: enumerate every application under
            // /Applications, then fetch ApplicationName and Id for all of them in one property
            // block.
            string resource = "/Applications";
            string req = @"[null,null]";
            string result = pvcProxySvc.SendBridgeCommand(resource, CMD_ENUM, req, REQ_POST);
            JObject o = JObject.Parse(result);
            JArray devices = (JArray)o["devices"];
            // With no applications loaded there is nothing to match, so the lookup fails before
            // any property request is sent.
            if (devices.Count <= 0)
            {
                return false;
            }

            List<Device> devList = new List<Device>();
            for (int i = 0; i < devices.Count; i++)
            {
                int devId = (int)devices[i].SelectToken("devId");
                string devType = (string)devices[i].SelectToken("devType");
                devList.Add(new Device(devId, devType));
            }

            List<string> propList = new List<string>();
            propList.Add("ApplicationName");
            propList.Add("Id");

            string getPropResult;
            // The devices are passed in enumeration order; each row of valBlock is read as
            // [ApplicationName, Id] in the order of propList.
            bResult = GetPropertyBlock(resource, devList, propList, out getPropResult);
            if (!bResult)
            {
                return false;
            }

            //verify response is valid
            if (IsResponseError(getPropResult))
            {
                return false;
            }

            o = JObject.Parse(getPropResult);
            JArray valBlock = (JArray)o["valBlock"];
            // Dictionary.Add throws ArgumentException when two applications report the same name,
            // so duplicate names make this method throw rather than return false.
            Dictionary<string, int> appNameIdList = new Dictionary<string, int>();
            for (int i = 0; i < valBlock.Count; i++)
            {
                JArray item = (JArray)valBlock[i];
                appNameIdList.Add((string)item[0], (int)item[1]);
            }

            //try and lookup the applicationName in our dictionary
            int appId;
            // The name match is an ordinal, case-sensitive comparison; applicationId stays 0 when
            // no application has that name.
            if (appNameIdList.TryGetValue(applicationName, out appId))
            {
                applicationId = appId;
            }
            else
            {
                return false;
            }

            return bResult;
        }

        /// <summary>Sets the RTE platform for the new or current application.</summary>
        /// <param name="platformName">[IN] A string specifying the RTE platform.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.SetPlatformType(string platformName)
        {
            bool isSuccessful = false;

            try
            {
                string strResource = string.Empty;
                string strRequest = string.Empty;
                string strResult = string.Empty;
                PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;

                // JsonConvert.ToString quotes and escapes the platform name, so quotes or
                // backslashes in it cannot break the request array.
                strRequest = "[[\"PlatformType\"],[" + JsonConvert.ToString(platformName) + "]]";
                // The empty resource addresses the engine itself rather than an application, so
                // this does not depend on m_AppId.
                strResult = pvcProxySvc.SendBridgeCommand(string.Empty, CMD_SETPROPERTY, strRequest, REQ_POST);

                // A null service or an unparsable reply throws inside the try and is reported as
                // false, not raised to the caller.
                isSuccessful = !IsResponseError(strResult);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }

            return isSuccessful;
        }

        /// <summary>Creates a new application. This function allocates resources in the designer and calls
        /// the IEngApp::AppNew member function in the RTE.</summary>
        /// <param name="appId">[OUT] An integer specifying the new RTE application ID.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.CreateNewApplication(out int appId)
        {
            bool result = false;
            appId = 0;


            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;

            // With no bridge service the method returns false and appId stays 0.
            if (pvcProxySvc != null)
            {
                string strResource = string.Empty;
                string strRequest = string.Empty;
                string strResult = string.Empty;
                strResource = "/Applications";
                //NOTE: we just use an empty app name here and let the control take care or renaming it
                //this will avoid calling delete if an error encountered creating the app
                strRequest = "[\"\",null,null]";
                // The add request is a JSON array whose first element is an empty name.
                strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_ADD, strRequest, REQ_POST);

                if (IsResponseError(strResult))
                {
                    return false;
                }

                JObject o = JObject.Parse(strResult);
                // The new id is taken from the first device in the reply; an ADD reply with no
                // devices makes this line throw.
                appId = (int)o.SelectToken("devices[0].devId");
                // m_AppId must be set before SetApplicationMode, which builds its resource path
                // from m_AppId.
                m_AppId = appId;
                // When the mode change fails the engine keeps the new application and m_AppId
                // already points at it, even though the method returns false.
                result = SetApplicationMode(ApplicationModeEnum.DESIGN);

                if (!result)
                {
                    return false;
                }
            }

            return result;
        }

        /// <summary>Opens a new application. This function allocates resources in the designer and calls
        /// the IEngApp::AppOpen member function in the RTE.
        /// </summary>
        /// <param name="fileName">[IN] An string specifying the path and name of the application file to open.</param>
        /// <param name="appId">[OUT] An integer specifying the opened RTE application ID.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.OpenExistingApplication(string fileName, out int appId)
        {
            bool result = false;
            appId = 0;

            //hack: need to set DTLanguage property to en, so it doesn't impact manipulating the app data
            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;

            if (pvcProxySvc != null)
            {
                string strResource = string.Empty;
                string strRequest = string.Empty;
                string strResult = string.Empty;
                // The DTLanguage reply is not checked; a failure here does not stop the open.
                strRequest = "[[\"DTLanguage\"],[\"en\"]]";
                strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_SETPROPERTY, strRequest, REQ_POST);


                strResource = "/Applications";
                strRequest = "[null,null]";
                // Opening matches by name among all applications the engine already holds, so the
                // file must already be loaded in the engine under this name.
                strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_ENUM, strRequest, REQ_POST);

                JObject o = JObject.Parse(strResult);
                JArray devices = (JArray)o["devices"];
                if (devices.Count <= 0)
                {
                    return false;
                }

                //all RTE applications will be enumerated, get the properties for each
                //and find the one with the applicationName that matches what we're loading
                List<Device> devList = new List<Device>();
                for (int i = 0; i < devices.Count; i++)
                {
                    int devId = (int)devices[i].SelectToken("devId");
                    string devType = (string)devices[i].SelectToken("devType");
                    devList.Add(new Device(devId, devType));
                }

                List<string> propList = new List<string>();
                propList.Add("ApplicationName");
                // PlatformType is requested alongside the name, but only column 0 (the name) is
                // read below.
                propList.Add("PlatformType");

                string getPropResult;
                result = GetPropertyBlock(strResource, devList, propList, out getPropResult);
                if (!result)
                {
                    return false;
                }

                //verify response is valid
                if (IsResponseError(getPropResult))
                {
                    return false;
                }

                o = JObject.Parse(getPropResult);
                JArray valBlock = (JArray)o["valBlock"];
                bool bFound = false;
                for (int i = 0; i < valBlock.Count; i++)
                {
                    JArray item = (JArray)valBlock[i];
                    string appName = (string)item[0];
                    // If several applications share the name, the last one in enumeration order
                    // wins because the loop does not stop at the first match.
                    if (fileName.Equals(appName))
                    {
                        // valBlock rows are indexed in the same order as devList, which is why
                        // devList[i] gives the matching id.
                        appId = devList[i].Id;
                        m_AppId = appId;
                        bFound = true;
                    }
                }

                // If no name matched, the open fails and m_AppId keeps its previous value.
                if (!bFound)
                {
                    return false;
                }

                result = SetRTEApplicationStatus(m_AppId, ApplicationStatusEnum.READY);
                if (!result)
                {
                    return result;
                }

                // Order matters: the application is set READY before it is put into DESIGN mode,
                // the same mode CreateNewApplication ends in.
                result = SetApplicationMode(ApplicationModeEnum.DESIGN);
                if (!result)
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>Saves the new application. This function allocates resources in the designer and calls
        /// the IEngApp::AppLoad member function in the RTE.</summary>
        /// <param name="fileName">[IN] An string specifying the path and name of the PVc file to load and the application path. If this is an empty string, then it specifies that the PVc is saved to the previously saved location.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.SaveApplication(string fileName)
        {
            bool result = false;

            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
            if (pvcProxySvc != null)
            {
                string strResource = string.Empty;
                string strRequest = string.Empty;
                string strResult = string.Empty;

                //NOTE: we need to set the AppSaveToLocation to FLASH (1), engine will assume app will be loaded from filesystem
                //when the AppSaveToLocation is not set, this will fix the issue where a download forced the engine to instead
                //call for each property to be read and this was horribly inefficient
                strResource = "/Applications/" + m_AppId.ToString();
                // The location must be set before the Save property, since the engine picks its
                // load behaviour from AppSaveToLocation.
                strRequest = "[[\"AppSaveToLocation\"],[\"" + ((int)AppSaveLocationEnum.FLASH).ToString() + "\"]]";
                // If the engine rejects the location, the Save below is not sent.
                strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_SETPROPERTY, strRequest, REQ_POST);
                if (IsResponseError(strResult))
                {
                    return false;
                }

                // Null and empty both send an empty Save value, which per the summary saves to the
                // previously saved location.
                if (null == fileName || fileName == "")
                {
                    strRequest = "[[\"Save\"],[\"\"]]";
                }
                else
                {
                    // JsonConvert.ToString escapes backslashes in Windows paths, e.g. C:\a becomes
                    // "C:\\a" in the request.
                    strRequest = "[[\"Save\"],[" + JsonConvert.ToString(fileName) + "]]";
                }

                strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_SETPROPERTY, strRequest, REQ_POST);

                // The save succeeds only when the engine accepts the Save property.
                result = !IsResponseError(strResult);
            }
            return result;
        }

        /// <summary>Checks the application for any errors. This function loads the application into the RTE.
        /// If no errors are found, the function calls IEngApp::AppValidate member function in the RTE.</summary>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.ValidateRTE()
        {
            bool result = false;

            string strResource = string.Empty;
            string strRequest = string.Empty;
            string strResult = string.Empty;

            // Started is always raised before any request, and Complete is raised later by the
            // worker thread, so listeners see both even when the engine rejects the request.
            m_PVcApplicationManagerEventPublisher.FireValidationStartedEvent();

            strResource = "/Applications/" + m_AppId.ToString() + "/Validator";

            int iValidationTypeFilter = (int)MessageTypeFilterEnum.NONE;
            // The request pairs each property name with the value at the same position:
            // ValidationTypeFilter gets the integer filter and Target gets "Application".
            strRequest = "[[\"ValidationTypeFilter\",\"Target\"],[" + iValidationTypeFilter + ",\"Application\"]]";

            //code to set a property
            m_LocalSvc.SendBridgeCommand(strResource, CMD_SETPROPERTY, strRequest, REQ_POST);

            // This needs to be asynchronous since we need to monitor progress
            new Thread(ValidateProgress) { CurrentUICulture = CultureInfo.CurrentUICulture }.Start();

            // result is never set, so this always returns false; completion is signalled only
            // through the event.
            return result;
        }
        /// <summary>
        /// Polls the validator every half second until it reports 100 percent, then raises the
        /// completion event.
        /// </summary>
        void ValidateProgress() // Private Helper
        {

            string strResource = string.Empty;
            string strRequest = string.Empty;
            string strResult = string.Empty;
            int percentComplete = 0;

            strResource = "/Applications/" + m_AppId.ToString() + "/Validator";
            strRequest = "[[\"ValidationProgress\",\"ValidationStage\"]]";

            int nGetPropErrors = 0;

            // The loop has no time limit; it ends only at 100 percent or after three failed
            // replies in a row.
            do
            {
                strResult = m_LocalSvc.SendBridgeCommand(strResource, CMD_GETPROPERTY, strRequest, REQ_POST);
                if (IsResponseError(strResult))
                {
                    nGetPropErrors++;
                    if (nGetPropErrors >= 3)
                        break; // bail if we get continuous errors...
                    // continue jumps to the while test without sleeping, so the three error
                    // retries happen back to back.
                    continue;
                }
                else
                {
                    // Any good reply resets the count, so only consecutive errors end the loop.
                    nGetPropErrors = 0;
                }

                JObject o = JObject.Parse(strResult);
                JArray propvals = (JArray)o["propvals"];
                // Only the first value, ValidationProgress, is used; ValidationStage is requested
                // but ignored.
                percentComplete = (int)propvals[0];
                Thread.Sleep(500);
            }
            while (percentComplete != 100);

            // Reached both on completion and after three errors, so the event does not mean
            // validation succeeded.
            m_PVcApplicationManagerEventPublisher.FireValidationCompleteEvent();
        }
        /// <summary>Gets the list of validation messages. This function calls the VgProj::ValidMsg
        /// member function in the RTE.</summary>
        /// <param name="validationMsgList">[OUT] An array of the validation messages.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.GetValidationMessages(out List<ValidationMsg> validationMsgList)
        {
            bool result = false;

            // The list is created before any request, so callers get an empty list, never null,
            // even on failure.
            validationMsgList = new List<ValidationMsg>();

            //NOTE: need to query the validation messages using a block enumerate
            string strResource = string.Empty;
            string strRequest = string.Empty;
            string strResult = string.Empty;

            strResource = "/Applications/" + m_AppId.ToString() + "/Validator/ValidationMsgs";
            strRequest = "[null,null]";
            strResult = m_LocalSvc.SendBridgeCommand(strResource, CMD_ENUM, strRequest, REQ_POST);

            if (IsResponseError(strResult))
            {
                return false;
            }

            JObject o = JObject.Parse(strResult);
            JArray devices = (JArray)o["devices"];

            List<Device> devList = new List<Device>();
            for (int i = 0; i < devices.Count; i++)
            {
                int devId = (int)devices[i].SelectToken("devId");
                string devType = (string)devices[i].SelectToken("devType");
                devList.Add(new Device(devId, devType));
            }

            List<string> propList = new List<string>();
            propList.Add("MsgID");
            propList.Add("MsgType");
            propList.Add("MsgLevel");
            propList.Add("LocationID");
            propList.Add("Args");

            string getPropResult;
            // Each valBlock row comes back in propList order: MsgID, MsgType, MsgLevel,
            // LocationID, Args.
            result = GetPropertyBlock(strResource, devList, propList, out getPropResult);
            if (!result)
            {
                return false;
            }

            //verify response is valid
            if (IsResponseError(getPropResult))
            {
                return false;
            }

            o = JObject.Parse(getPropResult);
            JArray valBlock = (JArray)o["valBlock"];
            for (int i = 0; i < valBlock.Count; i++)
            {
                JArray item = (JArray)valBlock[i];
                int msgId = (int)item[0];
                int msgType = (int)item[1];
                int lvl = (int)item[2];
                // Casting a JSON null to string yields null, so LocationID and Args may be null in
                // the messages.
                string locationId = (string)item[3];
                string args = (string)item[4];

                validationMsgList.Add(new ValidationMsg(msgId, msgType, lvl, locationId, args));
            }

            result = true;

            return result;
        }

        /// <summary>Gets the application's properties, such as name, platform, version, monitor more...etc.</summary>
        /// <param name="appId">[IN] An integer specifying the RTE application ID.</param>
        /// <param name="application">[OUT] A structure of PVcApplication type.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.GetApplication(int appId, PVcApplication application)
        {
            bool result = false;

            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
            if (pvcProxySvc != null)
            {
                string strResource = string.Empty;
                string strRequest = string.Empty;
                string strResult = string.Empty;

                strResource = "/Applications/" + appId.ToString();

                StringBuilder sb = new StringBuilder();
                List<string> propList = new List<string>();
                propList.Add("ApplicationName");
                propList.Add("PlatformType");
                propList.Add("EngineMajorVersion");
                propList.Add("EngineMinorVersion");
                propList.Add("SecuredDesign");
                // Builds a request such as
                // [["ApplicationName","PlatformType","EngineMajorVersion","EngineMinorVersion","SecuredDesign"]];
                // propvals come back in that order.
                sb.Append("[[");
                sb.Append(("\"" + propList[0] + "\""));
                for (int i = 1; i < propList.Count; i++)
                {
                    sb.Append(",");
                    sb.Append(("\"" + propList[i] + "\""));
                }
                sb.Append("]]");

                strRequest = sb.ToString();
                strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_GETPROPERTY, strRequest, REQ_POST);

                if (IsResponseError(strResult))
                {
                    return false;
                }

                JObject o = JObject.Parse(strResult);
                JArray propvals = (JArray)o["propvals"];

                // Fields are filled as they are read, so an unknown platform returns false with Id
                // and Name already written.
                application.Id = appId;
                application.Name = (string)propvals[0];
                application.NewApplicationName = (string)propvals[0];

                // Check to make sure platform is valid
                string portPlatformToRestore = (string)propvals[1];
                // The platform is looked up by the stored platform string, which may be the
                // portrait form of the name.
                Platform platform = PlatformList.FindPlatform(portPlatformToRestore);
                if (null == platform)
                {
                    return false;
                }
                application.Platform = platform;

                // Platforms without orientation support are always treated as landscape.
                if (!platform.PlatformCapabilities.SupportsOrientation)
                {
                    application.Orientation = PlatformOrientation.POR_LANDSCAPE;
                }
                else
                {
                    // A platform is portrait only when the stored string equals its portrait name
                    // exactly; anything else is landscape.
                    if (portPlatformToRestore == platform.PlatformName.PlatformNamePortrait)
                    {
                        application.Orientation = PlatformOrientation.POR_PORTRAIT;
                    }
                    else
                    {
                        application.Orientation = PlatformOrientation.POR_LANDSCAPE;
                    }
                }

                // Format the version according to the platform series
                if (0 == platform.Series)
                {
                    // Series 0 prints the minor version as is, e.g. 2 and 5 give "2.5"; other
                    // series pad it to three digits, giving "2.005".
                    application.Version = String.Format("{0}.{1}", (int)propvals[2], (int)propvals[3]);
                }
                else
                {
                    application.Version = String.Format("{0}.{1:000}", (int)propvals[2], (int)propvals[3]);
                }

                application.SecuredDesign = (bool)propvals[4];

                result = true;
            }

            return result;
        }

        /// <summary>Gets the application name.</summary>
        /// <param name="applicationName">[OUT] An string specifying the application name.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.GetApplicationName(out string applicationName)
        {
            bool result = false;
            applicationName = string.Empty;

            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
            if (null != pvcProxySvc)
            {
                string strResource = string.Empty;
                string strRequest = string.Empty;
                string strResult = string.Empty;

                strResource = "/Applications/" + m_AppId.ToString();

                StringBuilder sb = new StringBuilder();
                List<string> propList = new List<string>();
                propList.Add("ApplicationName");

                sb.Append("[[");
                sb.Append(("\"" + propList[0] + "\""));
                for (int i = 1; i < propList.Count; i++)
                {
                    sb.Append(",");
                    sb.Append(("\"" + propList[i] + "\""));
                }
                sb.Append("]]");

                strRequest = sb.ToString();
                strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_GETPROPERTY, strRequest, REQ_POST);

                if (IsResponseError(strResult))
                {
                    return false;
                }

                JObject o = JObject.Parse(strResult);
                JArray propvals = (JArray)o["propvals"];

                applicationName = (string)propvals[0];

                result = true;
            }

            return result;
        }

        /// <summary>Gets the monitor size resolution of the application.</summary>
        /// <param name="application">[OUT] A structure containing the resolution of the application.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.GetMonitorSize(ref PVcApplication application)
        {
            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
            if (null != pvcProxySvc)
            {
                StringBuilder sb = new StringBuilder();
                List<string> propList = new List<string>();
                propList.Add("MonitorWidth");
                propList.Add("MonitorHeight");
                sb.Append("[[");
                sb.Append(("\"" + propList[0] + "\""));
                for (int i = 1; i < propList.Count; i++)
                {
                    sb.Append(",");
                    sb.Append(("\"" + propList[i] + "\""));
                }
                sb.Append("]]");

                string strRequest = sb.ToString();
                // The monitor size is read from the engine resource, not from
                // /Applications/m_AppId.
                string strResult = pvcProxySvc.SendBridgeCommand(string.Empty, CMD_GETPROPERTY, strRequest, REQ_POST);

                if (IsResponseError(strResult))
                {
                    return false;
                }

                JObject o = JObject.Parse(strResult);
                JArray propvals = (JArray)o["propvals"];

                // Only the two monitor fields of the caller's structure are written.
                application.MonitorWidth = (int)propvals[0];
                application.MonitorHeight = (int)propvals[1];
                return true;
            }

            return false;
        }

        /// <summary>Checks if the open application has been modified.</summary>
        /// <param name="isModified">[OUT] A boolean value indicating status of the open application.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.IsApplicationModified(out bool isModified)
        {
            bool result = false;
            isModified = false;

            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
            if (pvcProxySvc != null)
            {
                string strResource = string.Empty;
                string strRequest = string.Empty;
                string strResult = string.Empty;

                strResource = "/Applications/" + m_AppId.ToString();
                strRequest = "[[\"Modified\"]]";
                strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_GETPROPERTY, strRequest, REQ_POST);

                if (!IsResponseError(strResult))
                {
                    JObject o = JObject.Parse(strResult);
                    JArray propvals = (JArray)o["propvals"];

                    isModified = (bool)propvals[0];
                    result = true;
                }
            }

            return result;
        }

        /// <summary>Checks if the open application has been previously saved.</summary>
        /// <param name="isPreviouslySaved">[OUT] A boolean value indicating saved status.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.IsApplicationPreviouslySaved(out bool isPreviouslySaved)
        {
            bool result = false;
            isPreviouslySaved = false;

            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
            if (pvcProxySvc != null)
            {
                string strResource = string.Empty;
                string strRequest = string.Empty;
                string strResult = string.Empty;

                strResource = "/Applications/" + m_AppId.ToString();
                strRequest = "[[\"PreviouslySaved\"]]";
                strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_GETPROPERTY, strRequest, REQ_POST);

                if (!IsResponseError(strResult))
                {
                    JObject o = JObject.Parse(strResult);
                    JArray propvals = (JArray)o["propvals"];

                    isPreviouslySaved = (bool)propvals[0];
                    result = true;
                }
            }

            return result;
        }

        /// <summary>Sets the application status.</summary>
        /// <param name="status">[IN] An integer specifying application status.</param>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.SetApplicationStatus(int appId, ApplicationStatusEnum status)
        {
            return SetRTEApplicationStatus(appId, status);
        }

        /// <summary>Unloads the opened or created application from the RTE and releases all designer resources.</summary>
        /// <returns>Returns 'true' on success, 'false' otherwise.</returns>
        bool IPVcApplicationManager.UnloadApplication()
        {
            bool result = false;

            try
            {
                bool bIsPreviouslySaved;
                IPVcApplicationManager appManager = this;
                // The saved state is read here but not used; a failure in this call is swallowed
                // by the catch below.
                appManager.IsApplicationPreviouslySaved(out bIsPreviouslySaved);

                PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
                if (null != pvcProxySvc)
                {
                    // Unloading sets the application Status to UNLOAD; m_AppId is not reset
                    // afterwards.
                    result = SetRTEApplicationStatus(m_AppId, ApplicationStatusEnum.UNLOAD);

                }
            }
            // This is only called during close... we don't want to throw -- it can cause Windows issues...
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }

            return result;
        }

        bool IPVcApplicationManager.GetImageThumbnail(string imageName, out string imagePath)
        {
            bool result = false;
            string strResource = string.Empty;
            string strRequest = string.Empty;
            string strResult = string.Empty;
            imagePath = string.Empty;
            try
            {
                // The image name is appended to the path as is, with no escaping.
                strResource = "/Applications/" + m_AppId.ToString() + "/Images/" + imageName;

                strResult = m_LocalSvc.SendBridgeCommand(strResource, CMD_GETTHUMBNAIL, "", REQ_GET);
                // The raw reply is returned as the path without an error check, so success only
                // means no exception was thrown.
                imagePath = strResult;

                result = true;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }

            return result;
        }

        bool IPVcApplicationManager.SetApplicationModified(bool isModified)
        {
            bool result = false;
            try
            {
                string strResource = "/Applications/" + m_AppId.ToString();
                // The JSON literals true and false are sent, not strings.
                string strRequest = isModified ? "[[\"Modified\"],[true]]" : "[[\"Modified\"],[false]]";

                string strResult = m_LocalSvc.SendBridgeCommand(strResource, CMD_SETPROPERTY, strRequest, REQ_POST);
                if (!IsResponseError(strResult))
                {
                    // After any accepted change to the Modified flag, SetApplicationInvalid is
                    // called.
                    SetApplicationInvalid();
                    result = true;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
            return result;
        }

        bool IPVcApplicationManager.IsApplicationValid(out bool isValid)
        {
        
            bool result = false;
            isValid = false;

            try
            {
                PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
                if (pvcProxySvc != null)
                {
                    string strResource = string.Empty;
                    string strRequest = string.Empty;
                    string strResult = string.Empty;

                    strResource = "/Applications/" + m_AppId.ToString();

                    StringBuilder sb = new StringBuilder();
                    List<string> propList = new List<string>();
                    propList.Add("Valid");

                    sb.Append("[[");
                    sb.Append(("\"" + propList[0] + "\""));

                    sb.Append("]]");

                    strRequest = sb.ToString();
                    strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_GETPROPERTY, strRequest, REQ_POST);

                    if (IsResponseError(strResult))
                    {
                        return false;
                    }

                    JObject o = JObject.Parse(strResult);
                    JArray propvals = (JArray)o["propvals"];

                    isValid = (bool)propvals[0];
                    // The engine's answer is also kept in m_bIsValid.
                    m_bIsValid = isValid;
                    result = true;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }

            return result;
        }

        private bool SetRTEApplicationStatus(int appId, ApplicationStatusEnum applicationStatus)
        {
            bool result = false;


            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
            if (pvcProxySvc != null)
            {
                // The enum's integer value is what the engine receives as Status.
                int nAvatusRunTimeAppStatus = (int)applicationStatus;

                string strResource = "/Applications/" + appId.ToString();
                string strRequest = "[[\"Status\"],[" + nAvatusRunTimeAppStatus.ToString() + "]]";
                string strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_SETPROPERTY, strRequest, REQ_POST);

                if (!IsResponseError(strResult))
                {
                    result = true;
                }


            }

            return result;
        }

        private bool SetApplicationMode(ApplicationModeEnum applicationMode)
        {
            bool result = false;

            PVcLocalServices.IPVcLocalServices pvcProxySvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as PVcLocalServices.IPVcLocalServices;
            if (pvcProxySvc != null)
            {
                // The enum's integer value is sent as AppEngineMode, always for the current
                // m_AppId.
                int nAppEngineMode = (int)applicationMode;

                string strResource = "/Applications/" + m_AppId.ToString();
                string strRequest = "[[\"AppEngineMode\"],[" + nAppEngineMode.ToString() + "]]";
                string strResult = pvcProxySvc.SendBridgeCommand(strResource, CMD_SETPROPERTY, strRequest, REQ_POST);

                if (!IsResponseError(strResult))
                {
                    result = true;
                }
            }

            return result;
        }

        #endregion
    }
}
