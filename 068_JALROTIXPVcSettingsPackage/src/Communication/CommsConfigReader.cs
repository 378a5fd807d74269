/*
 * Reads the communication settings that the runtime bridge holds as JSON text, and picks values
 * out of them by semicolon-separated property paths such as "Project;ChannelList;Channel;Serial".
 * Two methods refresh the static _curConfig from the IPVcCommunicationManager service. The device
 * and serial lookups instead parse CommsConfigWriter.CurCommsconfig, so that text must be valid
 * JSON when they run. A path lookup works on text step by step: each segment parses the current
 * string as a JSON object and replaces it with that property's value, so a value in the middle
 * that is not an object makes the next parse throw. The Fill methods resolve each sub-property's
 * PropPath and store the value with its surrounding quotes removed.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using JALROTIX.CommonLibrary.Communication;
using JALROTIX.CommonLibrary.Common;
using JALROTIX.CommonLibrary.Data.DataServer;
using JALROTIX.CommonLibrary.Runtime.Language;
using JALROTIX.CommonLibrary.UI;
using JALROTIX.CommonLibrary.Data.CommLibData;
using JALROTIX.CommonLibrary.Variants;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using Microsoft.VisualStudio.Shell;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces;
#endregion

namespace JALROTIX.PVcSettingsPackage.Communication
{
    public class CommsConfigReader
    {
        /// <summary>
        /// Last configuration text returned by the runtime service. It starts empty and is written
        /// only through the out arguments in GetCommsConfigFromRuntime and
        /// LoadLastSavedCommsConfig.
        /// </summary>
        private static string _curConfig = string.Empty;

        public static string CurCommsConfig
        {
            get
            {
                return _curConfig;
            }
        }

        /*Recall cur comm settings from Runtime*/
        public static bool GetCommsConfigFromRuntime()
        {
            bool res = false;
            // If the global service object does not implement IPVcCommunicationManager, the method
            // returns false and _curConfig keeps its old text.
            IPVcCommunicationManager pvcCommMgr = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcCommunicationManager;
            if (pvcCommMgr != null)
            {
                // The out argument writes straight into _curConfig, so the field takes whatever
                // the call outputs, even when the call returns false.
                res = pvcCommMgr.GetCommunicationSetting(out _curConfig);
            }
            return res;
        }

        /*recall last saved comm settings from Runtime*/
        public static bool LoadLastSavedCommsConfig()
        {
            bool res = false;
            IPVcCommunicationManager pvcCommMgr = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcCommunicationManager;
            if (pvcCommMgr != null)
            {
                // The saved settings are loaded into the runtime first. Only when that succeeds is
                // the current setting read back into _curConfig, so a failed load leaves the field
                // unchanged.
                res = pvcCommMgr.LoadLastSavedCommunicationSetting();
                if (res)
                    res = pvcCommMgr.GetCommunicationSetting(out _curConfig);
            }
            return res;
        }

        /*Get Device Array object from comm settings in Json object*/
        public static JArray GetJArrayOfDevices(JObject curCommsConfig)
        {
            // If any segment is missing the token is null, and casting null yields null, which
            // GetDevicesNum counts as zero devices. A DeviceList that is not an array makes the
            // cast throw.
            string pathStr = @"Project;ChannelList;Channel;DeviceList";
            JToken obj_DeviceList = GetJTokenByPathNoJArray(curCommsConfig, pathStr);
            JArray arr = (JArray)obj_DeviceList;
            return arr;
        }

        public static JToken GetJTokenByPathNoJArray(JToken curCommsConfig, string path)
        {
            // Segments are trimmed and blank ones are skipped, so "Project;;ChannelList " reaches
            // the same token as "Project;ChannelList".
            string[] splittedPropName = path.Split(';');
            JToken obj = curCommsConfig;
            for (int i = 0; i < splittedPropName.Length; i++)
            {
                // Once a segment is missing, the indexer gives null and the remaining segments are
                // skipped, so null is returned. Indexing a JArray by a property name throws in
                // Json.NET, so the path must stay within objects.
                if (!string.IsNullOrEmpty(splittedPropName[i].Trim()) && obj !=null)
                    obj = obj[splittedPropName[i].Trim()];
            }
            return obj;
        }

        /*Get the number of device in comm settings json */
        public static int GetDevicesNum()
        {
            // This parses the writer's copy of the configuration, not _curConfig. If there is no
            // DeviceList, the count is zero.
            JArray arr = GetJArrayOfDevices(JObject.Parse(CommsConfigWriter.CurCommsconfig));
            int devicesNum = arr != null ? arr.Count : 0;
            return devicesNum;
        }

        /* get Dev json string by index*/
        public static string GetJsonStrOfDeviceByIndex(int index)
        {
            string curDevStr = string.Empty;
            JArray arr = GetJArrayOfDevices(JObject.Parse(CommsConfigWriter.CurCommsconfig));
            // A missing DeviceList or an out-of-range index gives an empty string; with two
            // devices, index 2 returns empty.
            if (arr != null && index >= 0 && index < arr.Count)
            {
                // Each array element wraps its device under a "Device" property, and only that
                // inner object is returned, as JSON text.
                JObject jobj = (JObject)arr[index]["Device"];
                if (jobj != null)
                    curDevStr = jobj.ToString();
            }
            return curDevStr;
        }

        /*Get propVal By Property Name from Json str */
        public static string GetValueByPropertyName(string propName, string curCommStr)
        {
            string value = string.Empty;
            // curCommStr must be a JSON object, or Parse throws. A missing property gives an empty
            // string, and a nested object comes back as JSON text that the next path step can
            // parse again.
            JObject jsonObj = JObject.Parse(curCommStr);
            JProperty jp = jsonObj.Property(propName);
            if (jp != null)
                value = jp.Value.ToString();

            return value;
        }

        /*GetValueByPropertyPath*/
        public static string GetValueByPropertyPath(string propPath, string jsonStr)
        {
            string[] propNameList = propPath.Split(';');
            string res = jsonStr;
            for (int i = 0; i < propNameList.Length; i++)
            {
                // Once a step yields an empty string, or text made of just two double-quote
                // characters, the remaining segments are skipped and that value is returned. For
                // "Project;ChannelList;Channel;Serial" the config, Project, ChannelList and
                // Channel texts are each parsed in turn before Serial is read.
                if (!string.IsNullOrEmpty(propNameList[i].Trim()) && !string.IsNullOrEmpty(res) && !res.Equals("\"\""))
                {
                    res = GetValueByPropertyName(propNameList[i].Trim(), res);
                }
            }
            return res;
        }

        /*GetDeviceProertyValueByPath*/
        public static string GetDevPropValueByPath(string propPath, string devJsonStr)
        {
            string[] propNameList = propPath.Split(';');
            string res = devJsonStr;
            // devJsonStr is already the Device object, so segments up to and including "Device"
            // are skipped. For "Project;ChannelList;Channel;DeviceList;Device;Name" only "Name" is
            // looked up. The match is exact and untrimmed, and a path without "Device" returns
            // devJsonStr unchanged.
            bool statrtFromDevice = false;
            for (int i = 0; i < propNameList.Length; i++)
            {
                if (statrtFromDevice && !string.IsNullOrEmpty(propNameList[i].Trim()) && !string.IsNullOrEmpty(res) && !res.Equals("\"\""))
                {
                    res = GetValueByPropertyName(propNameList[i].Trim(), res);
                }
                if (propNameList[i].Equals("Device"))
                    statrtFromDevice = true;
            }
            return res;
        }

        /*GetSlotModulePropValueByPath*/
        public static string GetSlotModulePropValueByPath(string propPath, string slotModuleJsonStr)
        {
            string[] propNameList = propPath.Split(';');
            string res = slotModuleJsonStr;
            // Same walk as GetDevPropValueByPath, but lookups start after the "SLCModule" segment,
            // because slotModuleJsonStr is already that module's object.
            bool statrtFromDevice = false;
            for (int i = 0; i < propNameList.Length; i++)
            {
                if (statrtFromDevice && !string.IsNullOrEmpty(propNameList[i].Trim()) && !string.IsNullOrEmpty(res) && !res.Equals("\"\""))
                {
                    res = GetValueByPropertyName(propNameList[i].Trim(), res);
                }
                if (propNameList[i].Equals("SLCModule"))
                    statrtFromDevice = true;
            }
            return res;
        }

        /*RemoveDoubleQuotationFromJsonValue*/
        public static void RemoveDoubleQuotationFromJsonValue(ref string propValue)
        {
            // Any double quote anywhere in the value removes the first and last characters, so
            // "\"COM1\"" becomes COM1. A value with no quote is left as it is.
            if (propValue.Contains(@""""))
            {
                propValue = propValue.Remove(0, 1);
                propValue = propValue.Remove(propValue.Length - 1, 1);
            }
        }

        /*FillRTValuesInCustPropDesc*/
        public static void FillRTValuesInCustPropDesc(ref CommXmlParser.CustPropDesc custProp, string jsonStr)
        {
            string propVal;
            // Values are written into the existing sub-property objects. Each PropPath is resolved
            // from the root of jsonStr, not relative to the parent descriptor.
            foreach (CommXmlParser.CustPropDesc custPropDetail in custProp.SubProperties)
            {
                propVal = GetValueByPropertyPath(custPropDetail.PropPath, jsonStr);
                RemoveDoubleQuotationFromJsonValue(ref propVal);
                custPropDetail.Value = propVal;
            }
        }

        /*FillDevRTValuesInCustPropDesc*/
        public static CommXmlParser.CustPropDesc FillDevRTValuesInCustPropDesc(CommXmlParser.CustPropDesc custProp, string devStr)
        {
            CommXmlParser.CustPropDesc newCustPropDescCopy;
            // The template is copied first, so filling one device's values leaves custProp
            // untouched and each device gets its own descriptor. Only the top-level sub-properties
            // of the copy are filled.
            InitializeCustPropDesc(custProp, out newCustPropDescCopy);
            string propVal;
            foreach (CommXmlParser.CustPropDesc custPropDetail in newCustPropDescCopy.SubProperties)
            {
                propVal = GetDevPropValueByPath(custPropDetail.PropPath, devStr);
                RemoveDoubleQuotationFromJsonValue(ref propVal);
                custPropDetail.Value = propVal;
            }
            return newCustPropDescCopy;
        }

        /*InitializeCustPropDesc*/
        public static void InitializeCustPropDesc(CommXmlParser.CustPropDesc source, out CommXmlParser.CustPropDesc destination)
        {
            // Only SubProperties is rebuilt, recursively, into new descriptor objects; the other
            // members are assigned directly from source.
            destination = new CommXmlParser.CustPropDesc(source.Name, source.ValueType);
            destination.DefaultValue = source.DefaultValue;
            destination.DispName = source.DispName;
            destination.DispStyle = source.DispStyle;
            destination.EnumList = source.EnumList;
            destination.MaxValue = source.MaxValue;
            destination.MinValue = source.MinValue;
            destination.Name = source.Name;
            destination.PropPath = source.PropPath;
            List<CommXmlParser.CustPropDesc> sourceSubProps = new List<CommXmlParser.CustPropDesc>();
            CommXmlParser.CustPropDesc destinationSubProps;
            foreach (CommXmlParser.CustPropDesc subProps in source.SubProperties)
            {
                InitializeCustPropDesc(subProps, out destinationSubProps);
                sourceSubProps.Add(destinationSubProps);
            }
            destination.SubProperties = sourceSubProps;
            destination.Tag = source.Tag;
            destination.Value = source.Value;
        }

        /*SerialIsContainedInJson*/
        public static bool SerialIsContainedInJson()
        {
            bool result = true;
            string serialPath = @"Project;ChannelList;Channel;Serial";
            string serialContained = string.Empty;
            // Reads the writer's configuration. A missing Channel or Serial property yields an
            // empty string, which makes the result false.
            serialContained = GetValueByPropertyPath(serialPath, CommsConfigWriter.CurCommsconfig);
            RemoveDoubleQuotationFromJsonValue(ref serialContained);
            if (string.IsNullOrEmpty(serialContained) || serialContained == "")
            {
                result = false;
            }

            return result;
        }

        /*GetSerialJsonStr*/
        public static string GetSerialJsonStr()
        {
            string serialPath = @"Project;ChannelList;Channel;Serial";
            string serialVariantStr = string.Empty;
            // Returns the Serial value as the path walk gives it, without quote removal, or empty
            // when it is missing.
            serialVariantStr = GetValueByPropertyPath(serialPath, CommsConfigWriter.CurCommsconfig);
            return serialVariantStr;
        }
    }
}
