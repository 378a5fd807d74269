/*
 * Keeps process-wide selection state for the diagnostics views: selected slot, port type,
 * DeviceNet source and slot, axis name, module name and Ethernet protocol. It also answers which
 * communication diagnostics the device supports and whether the offline project matches the
 * controller. When the selection is left at its invalid values, GetSelectedSlot and
 * GetCommPortType work out a default from the offline device model on every call. Offline objects
 * come from DeviceInfo.Instance.FindObject, while online ones are created here and filled by
 * DeviceInfo.AdHocUploadCIPObject, so each comparison reads the controller again. Reset restores
 * the initial values, and the static constructor runs it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class CommonDiagnoseFunction
    {
        /// <summary>
        /// GetModuleMajorRev divides a module Revision by this value, which keeps the bits above
        /// the low byte; for example 773 (0x0305) / 256 gives major revision 3.
        /// </summary>
        private const ushort RevisionUnit = 256;

        /// <summary>
        /// Runs Reset so every selection property holds its invalid or default value before first
        /// use.
        /// </summary>
        static CommonDiagnoseFunction()
        {
            Reset(null);
        }

        /// <summary>
        /// COMMSChannelID_INVALID means nothing is chosen yet; callers that need the effective slot
        /// should read GetSelectedSlot, which substitutes a default.
        /// </summary>
        public static ushort DiagnoseSelectedSlot
        {
            get; set;
        }

        /// <summary>
        /// DiagnosePortType.Invalid means nothing is chosen; GetCommPortType replaces it with a
        /// computed default.
        /// </summary>
        public static DiagnosePortType DiagnoseSelectedPortType
        {
            get; set;
        }

        /// <summary>
        /// When set to Online, GetDeviceNetDiagnoseSlot first tries DeviceNetDiagnoseSelectedSlot
        /// before falling back to its own search.
        /// </summary>
        public static DNETDiagnoseSourceType DeviceNetDiagnoseSourceType
        {
            get; set;
        }

        /// <summary>
        /// This is a zero-based plug-in index, matching the keys of GetDeviceNetObjects, not a
        /// communication channel ID like DiagnoseSelectedSlot.
        /// </summary>
        public static ushort DeviceNetDiagnoseSelectedSlot
        {
            get;set;
        }

        /// <summary>
        /// Stored here so that Reset clears it to an empty string along with the rest of the
        /// selection.
        /// </summary>
        public static string AxisMonitorSelectedAxisName
        {
            get;set;
        }

        public static string ControllerDiagnosticSelectedModuleName 
        {
            get;set;
        }

        /// <summary>
        /// Reset sets this to GeneralEthernet; IsSocketProtocolType and
        /// IsGeneralEthernetProtocolType read it directly.
        /// </summary>
        public static EthernetProtocolType EthernetSelectedProtocolType 
        {
            get;set;
        }
      
        public static bool IsModbusDriver
        {
            get
            {
                // Looks up the offline serial port object for the effective slot; when none exists
                // the driver check is false.
                SerialPortObject serialPortObj = GetSerialObject();
                return serialPortObj == null ? false : serialPortObj.ComDriver == SerialPortObject.eComDriver.Modbus;
            }
        }

        public static bool IsCIPSerialDriver
        {
            get
            {
                // Uses the same lookup as IsModbusDriver, so with no serial object for the slot
                // this is false too.
                SerialPortObject serialPortObj = GetSerialObject();
                return serialPortObj == null ? false : serialPortObj.ComDriver == SerialPortObject.eComDriver.CipSerial;
            }
        }

        public static bool IsEthernetDriver
        {
            get
            {
                // Goes through GetCommPortType, so with no explicit choice the answer follows the
                // default order: serial, then Ethernet, then DeviceNet.
                DiagnosePortType type = GetCommPortType();
                return type == DiagnosePortType.Ethernet;
            }
        }

        public static bool IsSerialPortDriver
        {
            get
            {
                DiagnosePortType type = GetCommPortType();
                return type == DiagnosePortType.SerialPort;
            }
        }

        public static bool IsDeviceNetDriver
        {
            get
            {
                DiagnosePortType type = GetCommPortType();
                return type == DiagnosePortType.DeviceNet;
            }
        }

        public static bool IsSocketProtocolType
        {
            get
            {
                return EthernetSelectedProtocolType == EthernetProtocolType.Socket;
            }
        }

        public static bool IsGeneralEthernetProtocolType
        {
            get
            {
                return EthernetSelectedProtocolType == EthernetProtocolType.GeneralEthernet;
            }
        }

        public static bool IsRemoteLCDConfig
        {
            get
            {
                bool isRemoteLcd = false;
                // The remote LCD configuration is looked up at instance 65535. Its UserConfigured
                // flag only counts when the effective slot is the embedded serial port; on any
                // other slot the result is false.
                RemoteLCDConfig lcdConfigObj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_RemoteLCDConfig, 65535) as RemoteLCDConfig;
                if (lcdConfigObj != null && IsEmbeddedSerialPort)
                {
                    isRemoteLcd = lcdConfigObj.UserConfigured;
                }
                return isRemoteLcd;
            }
        }

        public static bool IsEmbeddedSerialPort
        {
            get
            {
                // Compares the effective slot, so a default that resolves to the embedded port
                // also counts as embedded.
                return GetSelectedSlot() == PPICDConstants.COMMSChannelID_EMBD_SERIAL_1;
            }
        }

        public static SerialPortObject GetSerialObject()
        {
            // The channel ID doubles as the instance ID of the serial port object. The embedded
            // port uses COMMSChannelID_EMBD_SERIAL_1, and a plug-in uses
            // COMMSChannelID_UNIV_SLOT_MIN plus its index. The result may be null, for example
            // when the slot resolves to COMMSChannelID_INVALID.
            ushort slot = GetSelectedSlot();
            return DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_SerialPort, slot) as SerialPortObject;
        }

        public static bool IsSameConfiguration()
        {
            bool isSame = true;
            DiagnosePortType commPortType = GetCommPortType();
            // Only serial and DeviceNet are compared against the controller, and both paths upload
            // data. Ethernet and any other type report a match without reading anything.
            switch (commPortType)
            {
                case DiagnosePortType.SerialPort:
                    isSame = IsSameSerialPortConfig();
                    break;
                case DiagnosePortType.DeviceNet:
                    isSame = IsSameDeviceNetConfig();
                    break;
                case DiagnosePortType.Ethernet:
                default:
                    break;
            }
            return isSame;
        }

        public static ushort GetSelectedSlot()
        {
            // The default is not stored back into DiagnoseSelectedSlot. It is recomputed on each
            // call, so configuration changes show up, and it can still be COMMSChannelID_INVALID
            // when no serial port supports diagnosis.
            ushort slot = DiagnoseSelectedSlot;
            if (slot == PPICDConstants.COMMSChannelID_INVALID)
            {
                slot = GetDefaultSelectedObjectIndex();
            }
            return slot;
        }

        public static DiagnosePortType GetCommPortType()
        {
            // As with the slot, the default is recomputed each time; it can remain Invalid when no
            // port type supports diagnosis.
            DiagnosePortType type = DiagnoseSelectedPortType;
            if (type == DiagnosePortType.Invalid)
            {
                type = GetDefaultSelectedCommPortIndex();
            }
            return type;
        }

        public static bool IsSerialPortConfigured()
        {
            return GetCommPortType() == DiagnosePortType.SerialPort;
        }

        #region Diagnose Support

        public static bool IsEmbeddedDiagnoseSupported()
        {
            // Only the embedded channel is checked. It is diagnosable when its offline driver is
            // CipSerial or Modbus, and a missing object means unsupported.
            SerialPortObject serialPortObj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_SerialPort, PPICDConstants.COMMSChannelID_EMBD_SERIAL_1) as SerialPortObject;
            if (serialPortObj == null)
            {
                return false;
            }
            return serialPortObj.ComDriver == SerialPortObject.eComDriver.CipSerial || serialPortObj.ComDriver == SerialPortObject.eComDriver.Modbus;
        }

        public static bool IsPluginSerialDiagnoseSupported()
        {
            // Scans plug-in indexes 0 to NumUPM-1 and stops at the first diagnosable one; with
            // NumUPM of 0 the result is false.
            for (int slot = 0; slot < SuperTDB.Instance.NumUPM; slot++)
            {
                if (IsPluginSerialDiagnoseSupported(slot))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// check if selected module can support diagnose
        /// </summary>
        /// <param name="slot"></param>
        /// <returns>true or false</returns>
        public static bool IsPluginSerialDiagnoseSupported(int slot)
        {
            // The slot is a zero-based index into Modules. A missing entry or ModuleID 65535
            // counts as an empty slot. The serial port object is looked up at channel
            // COMMSChannelID_UNIV_SLOT_MIN + slot, so slot 1 maps to UNIV_SLOT_MIN + 1.
            UniversalPortConfig upPortConfig = DeviceInfo.Instance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            if (upPortConfig == null)
            {
                return false;
            }

            if (upPortConfig.Modules == null || upPortConfig.Modules[slot] == null)
            {
                return false;
            }

            if (upPortConfig.Modules[slot].ModuleID == 65535)
            {
                return false;
            }
            ushort upSlot = (ushort)(PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN + slot);

            SerialPortObject serialPortObj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_SerialPort, upSlot) as SerialPortObject;
            if (serialPortObj == null)
            {
                return false;
            }
            return serialPortObj.ComDriver == SerialPortObject.eComDriver.CipSerial || serialPortObj.ComDriver == SerialPortObject.eComDriver.Modbus;
        }

        public static bool IsCommunicationDiagnoseAvailable()
        {
			//Just now, the 810 doesn't support network diagnostic, just return false.
			if (!SuperTDB.Instance.IsMicro810)
            {
                // Evaluated left to right with short-circuiting. The Ethernet support flag alone
                // is enough to make diagnostics available, even with no serial or DeviceNet
                // support.
                return  IsEmbeddedDiagnoseSupported() || IsPluginSerialDiagnoseSupported() || IsDeviceNetDiagnoseSupported() || SuperTDB.Instance.IsEthernetSupported ;
            }

            return false;
        }

        public static bool IsDeviceNetDiagnoseSupported()
        {
            // Controllers whose major revision is below R8_MAJORVERSION never offer DeviceNet
            // diagnosis; when ProductID is null this check is skipped.
            if (SuperTDB.Instance.ProductID != null && SuperTDB.Instance.ProductID.Revision.MajorRev < PPICDConstants.R8_MAJORVERSION)
            {
                return false;
            }

            // Needs at least one offline DeviceNet module at or above the required revision that
            // also passes the physical module check.
            Dictionary<int, UPModuleConfig> supportDnetModuleObjects = GetDeviceNetObjects();
            if (supportDnetModuleObjects.Count == 0)
            {
                return false;
            }

            foreach (KeyValuePair<int, UPModuleConfig> pair in supportDnetModuleObjects)
            {
                if (IsPhysicalDeviceNetDiagnoseSupported(pair.Key))
                {
                    return true;
                }
            }

            return false;
        }

        public static int? GetDeviceNetDiagnoseSlot()
        {
            // Chooses a slot in priority order. First comes the only candidate when there is one,
            // then the user's slot in Online mode. After that it takes the first slot passing both
            // the physical and online checks, then the first passing the physical check, and
            // otherwise the first candidate.
            if (!IsDeviceNetDiagnoseSupported())
            {
                return null;
            }

            var supportDnetModules = GetDeviceNetObjects();
            if (supportDnetModules.Count == 1)
            {
                var pair = supportDnetModules.Single();
                return pair.Key;
            }

            DNETDiagnoseSourceType diagnoseSourceType = DeviceNetDiagnoseSourceType;
            // The user's slot is honoured only in Online mode and only when that index holds a
            // diagnosable DeviceNet module offline; otherwise the search continues.
            if (diagnoseSourceType.Equals(DNETDiagnoseSourceType.Online))
            {
                ushort selectedSlot = DeviceNetDiagnoseSelectedSlot;
                if (supportDnetModules.ContainsKey(selectedSlot))
                {
                    return selectedSlot;
                }
            }

            // Example: candidates at slots 0 and 2 with an online upload listing only slot 2. Slot
            // 0 fails the online check because the list is non-empty and lacks it, so slot 2 is
            // returned if its physical check passes.
            foreach (KeyValuePair<int, UPModuleConfig> pair in supportDnetModules)
            {
                int slot = pair.Key;
                if (IsPhysicalDeviceNetDiagnoseSupported(slot) && IsOnlineDeviceNetDiagnoseSupported(slot))
                {
                    return slot;
                }
            }

            foreach (KeyValuePair<int, UPModuleConfig> pair in supportDnetModules)
            { //If online object and physical object either doesn't contain DeviceNet slot, just select the first one.
                int slot = pair.Key;
                if (IsPhysicalDeviceNetDiagnoseSupported(slot))
                {
                    return slot;
                }
            }

            // IsDeviceNetDiagnoseSupported already found at least one candidate from the same
            // offline data, so First has an entry to return.
            var first = supportDnetModules.First();
            return first.Key;
        }

        public static UPModuleConfig GetDeviceNetObject()
        {
            // A null slot means DeviceNet diagnosis is unsupported, and the caller gets null
            // instead of a module.
            int? slot = GetDeviceNetDiagnoseSlot();
            if (slot == null)
            {
                return null;
            }

            UniversalPortConfig upPortConfig = DeviceInfo.Instance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            // The slot came from GetDeviceNetObjects, which read this same offline configuration,
            // so the index lies within 0 to NumUPM-1.
            UPModuleConfig supportDnetModuleObj = upPortConfig.Modules[(int)slot];

            return supportDnetModuleObj;
        }

        #endregion

        /// <summary>
        /// The sender argument is not read; every selection property goes back to its invalid or
        /// default value.
        /// </summary>
        public static void Reset(object sender)
        {
            DiagnoseSelectedSlot = PPICDConstants.COMMSChannelID_INVALID;
            DiagnoseSelectedPortType = DiagnosePortType.Invalid;
            DeviceNetDiagnoseSourceType = DNETDiagnoseSourceType.Offline;
            DeviceNetDiagnoseSelectedSlot = 0;
            AxisMonitorSelectedAxisName = String.Empty;
            ControllerDiagnosticSelectedModuleName = String.Empty;
            EthernetSelectedProtocolType = EthernetProtocolType.GeneralEthernet;
        }

        private static SerialPortObject GetOnlineSerialObject()
        {
            // Builds a fresh object for the effective slot and fills it from the controller; a
            // failed upload returns null.
            SerialPortObject serialPortObj = new SerialPortObject(GetSelectedSlot());
            if (!DeviceInfo.AdHocUploadCIPObject(serialPortObj))
            {
                return null;
            }
            return serialPortObj;
        }

        private static ModbusSerialLinkObject GetModbusObject()
        {
            ushort slot =GetSelectedSlot();
            return DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_Modbus, slot) as ModbusSerialLinkObject;
        }

        private static ModbusSerialLinkObject GetOnlineModbusObject()
        {
            ModbusSerialLinkObject modbusObj = new ModbusSerialLinkObject(GetSelectedSlot());
            if (!DeviceInfo.AdHocUploadCIPObject(modbusObj))
            {
                return null;
            }
            return modbusObj;
        }

        private static bool CompareModbusObject()
        {
            // If both objects are missing, the configurations count as equal. If only one is
            // missing, they differ; otherwise CompareTo must return 0.
            ModbusSerialLinkObject modbusObj = GetModbusObject();
            ModbusSerialLinkObject onlineModbusObj = GetOnlineModbusObject();
            if (modbusObj == null && onlineModbusObj == null)
            {
                return true;
            }
            if (modbusObj == null || onlineModbusObj == null)
            {
                return false;
            }
            return modbusObj.CompareTo(onlineModbusObj) == 0;
        }

        private static bool CompareDF1Object()
        {
            // Applies the same null rules as the Modbus comparison but relies on Equals; this is
            // the comparison used for the CipSerial driver.
            DF1ComDriverObject df1Obj = GetDF1Object();
            DF1ComDriverObject onlineDf1Obj = GetOnlineDF1Object();
            if (df1Obj == null && onlineDf1Obj == null)
            {
                return true;
            }
            if (df1Obj == null || onlineDf1Obj == null)
            {
                return false;
            }
            return df1Obj.Equals(onlineDf1Obj);
        }

        private static DF1ComDriverObject GetDF1Object()
        {
            ushort slot = GetSelectedSlot();
            return DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_DF1, slot) as DF1ComDriverObject;
        }

        private static DF1ComDriverObject GetOnlineDF1Object()
        {
            DF1ComDriverObject df1Obj = new DF1ComDriverObject(GetSelectedSlot());
            if (!DeviceInfo.AdHocUploadCIPObject(df1Obj))
            {
                return null;
            }
            return df1Obj;
        }
         /// <summary>
        ///  if selected slot is physical module
        /// </summary>
        /// <returns>true or false</returns>
        private static bool IsPhysicalSerialModuleExist()
        {
            // The embedded port always counts as physically present. For a plug-in, the channel ID
            // is turned back into a zero-based index, and the controller's auto-detected module
            // list is uploaded to check it.
            ushort slot = GetSelectedSlot();
            if (slot == PPICDConstants.COMMSChannelID_EMBD_SERIAL_1)
            {
                return true;
            }
            // Example: a channel of COMMSChannelID_UNIV_SLOT_MIN + 1 becomes index 1 here.
            slot -= PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN;

            UPAutoConfig autoConfig = new UPAutoConfig((ushort)SuperTDB.Instance.NumUPM);
            // A failed upload is treated as no physical module, which makes the serial comparison
            // report a mismatch.
            if (!DeviceInfo.AdHocUploadCIPObject(autoConfig))
            {
                return false;
            }

            if (autoConfig.Modules == null || autoConfig.Modules[slot] == null)
            {
                return false;
            }

            // ModuleID 65535 marks an empty slot in the detected list, the same convention used by
            // IsPluginSerialDiagnoseSupported.
            return autoConfig.Modules[slot].ModuleID != 65535;
        }

        private static bool IsSameSerialPortObject(SerialPortObject offlineSerialObj, SerialPortObject onlineSerialObj)
        {
            // Both missing counts as the same; exactly one missing counts as different.
            if (offlineSerialObj == null && onlineSerialObj == null)
            {
                return true;
            }
            if (offlineSerialObj == null || onlineSerialObj == null)
            {
                return false;
            }
            return offlineSerialObj.Equals(onlineSerialObj);
        }

        private static bool IsSameSerialPortConfig()
        {
            // Without a physical module the configuration is reported as different, before any
            // offline or online serial object is read.
            if (!IsPhysicalSerialModuleExist())
            {
                return false;
            }

            SerialPortObject serialPortObj = GetSerialObject();
            SerialPortObject onlineSerialPortObj = GetOnlineSerialObject();
            
            if (!IsSameSerialPortObject(serialPortObj, onlineSerialPortObj))
            {
                return false;
            }
            bool isSame = true;
            // Reaching here with a null offline object means the online one was null too, so there
            // is no driver-specific object to compare.
            if (serialPortObj == null)
            {
                return isSame;
            }

            // The Modbus driver compares the Modbus link object and CipSerial compares the DF1
            // object. Other drivers rely only on the serial port object comparison above.
            switch (serialPortObj.ComDriver)
            {
                case SerialPortObject.eComDriver.Modbus:
                    isSame = CompareModbusObject();
                    break;
                case SerialPortObject.eComDriver.CipSerial:
                    isSame = CompareDF1Object();
                    break;
                default:
                    break;
            }

            return isSame;
        }

        private static bool IsSameDeviceNetConfig()
        {
            // The comparison follows the same slot that diagnosis would use; with no slot the
            // configurations count as different.
            int? slot = GetDeviceNetDiagnoseSlot();
            if (slot == null)
            {
                return false;
            }

            Dictionary<int, UPModuleConfig> defaultDnetModuleObjs = GetDeviceNetObjects();
            Dictionary<int, UPModuleConfig> onlineDnetModuleObjs = GetOnlineDeviceNetObjects();
            Dictionary<int, UPModuleConfig> physicalDnetModuleObjs = GetPhysicalDeviceNetObjects();

            UPModuleConfig dnetModuleObj;
            UPModuleConfig onlineDnetModuleObj;
            UPModuleConfig physicalDnetModuleObj;
            // The slot must hold a diagnosable DeviceNet module in all three sources: the offline
            // project, the uploaded configuration and the detected hardware. Missing from any one
            // means a mismatch.
            if(!defaultDnetModuleObjs.TryGetValue((int)slot,out dnetModuleObj) || !onlineDnetModuleObjs.TryGetValue((int)slot, out onlineDnetModuleObj)||!physicalDnetModuleObjs.TryGetValue((int)slot, out physicalDnetModuleObj))
            {
                return false;
            }
            // Both comparisons start from the offline module, so it must equal the uploaded
            // configuration and the detected module.
            return dnetModuleObj.Equals(onlineDnetModuleObj) && dnetModuleObj.Equals(physicalDnetModuleObj);
        }

        private static Dictionary<int, UPModuleConfig> GetDeviceNetObjects(bool supportDiagnose = true)
        {
            // Keys are zero-based plug-in indexes. The result is empty rather than null when no
            // configuration exists, and supportDiagnose filters out modules below the required
            // major revision.
            Dictionary<int, UPModuleConfig> modulesDict = new Dictionary<int, UPModuleConfig>();
            UniversalPortConfig upPortConfig = DeviceInfo.Instance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            if (upPortConfig == null || upPortConfig.Modules == null)
            {
                return modulesDict;
            }

            for (int slot = 0; slot < SuperTDB.Instance.NumUPM; slot++)
            {
                UPModuleConfig module = upPortConfig.Modules[slot];
                if (IsDeviceNetModule(module, supportDiagnose))
                {
                    modulesDict.Add(slot, module);
                }
            }

            return modulesDict;
        }

        private static Dictionary<int, UPModuleConfig> GetOnlineDeviceNetObjects(bool supportDiagnose = true)
        {
            Dictionary<int, UPModuleConfig> modulesDict = new Dictionary<int, UPModuleConfig>();
            // The configuration is created here and filled from the controller; a failed upload
            // yields an empty dictionary, the same as having no DeviceNet modules.
            UniversalPortConfig onlineUpPortConfig = new UniversalPortConfig();
            if (!DeviceInfo.AdHocUploadCIPObject(onlineUpPortConfig) || onlineUpPortConfig == null || onlineUpPortConfig.Modules == null)
            {
                return modulesDict;
            }

            for (int slot = 0; slot < SuperTDB.Instance.NumUPM; slot++)
            {
                UPModuleConfig module = onlineUpPortConfig.Modules[slot];
                if (IsDeviceNetModule(module, supportDiagnose))
                {
                    modulesDict.Add(slot, module);
                }
            }

            return modulesDict;
        }

        private static Dictionary<int, UPModuleConfig> GetPhysicalDeviceNetObjects(bool supportDiagnose = true)
        {
            Dictionary<int, UPModuleConfig> modulesDict = new Dictionary<int, UPModuleConfig>();
            // Reads the controller's auto-detected hardware list rather than its stored
            // configuration, and returns empty on upload failure.
            UPAutoConfig autoConfig = new UPAutoConfig();
            if (!DeviceInfo.AdHocUploadCIPObject(autoConfig) || autoConfig == null || autoConfig.Modules == null)
            {
                return modulesDict;
            }
            for (int slot = 0; slot < SuperTDB.Instance.NumUPM; slot++)
            {
                UPModuleConfig module = autoConfig.Modules[slot];
                if (IsDeviceNetModule(module, supportDiagnose))
                {
                    modulesDict.Add(slot, module);
                }
            }
            return modulesDict;
        }

        public static bool IsDeviceNetModule(UPModuleConfig module, bool supportDiagnose = true)
        {
            if (module == null)
            {
                return false;
            }
            // Both the vendor ID and the DeviceNet module ID must match; a module of another type
            // is never a DeviceNet module.
            if (module.VendorID != PPICDConstants.VendorID_RA || module.ModuleID != PPICDConstants.UPM_2080_DNET20_PysicalID)
            {
                return false;
            }
            // With supportDiagnose false the revision is not checked, so callers can see older
            // DeviceNet modules and judge them separately.
            if (supportDiagnose && GetModuleMajorRev(module) < PPICDConstants.UPM_2080_DNET20_MajorRevision)
            {
                return false;
            }
            return true;
        }

        private static ushort GetDefaultSelectedObjectIndex()
        {
            // The embedded port wins when diagnosable. Otherwise the lowest diagnosable plug-in
            // index is converted to its channel ID, and failing that COMMSChannelID_INVALID is
            // returned.
            if (IsEmbeddedDiagnoseSupported())
            {
                return PPICDConstants.COMMSChannelID_EMBD_SERIAL_1;
            }
            else
            {
                for (int slot = 0; slot < SuperTDB.Instance.NumUPM; slot++)
                {
                    if (IsPluginSerialDiagnoseSupported(slot))
                    {
                        return (ushort)(PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN + slot);
                    }
                }
                return PPICDConstants.COMMSChannelID_INVALID;
            }
        }

        private static DiagnosePortType GetDefaultSelectedCommPortIndex()
        {
            // Fixed preference order: any diagnosable serial port, then Ethernet, then DeviceNet,
            // otherwise Invalid.
            if (IsEmbeddedDiagnoseSupported() || IsPluginSerialDiagnoseSupported())
            {
                return DiagnosePortType.SerialPort;
            }
            else if (SuperTDB.Instance.IsEthernetSupported)
            {
                return DiagnosePortType.Ethernet;
            }
            else if (IsDeviceNetDiagnoseSupported())
            {
                return DiagnosePortType.DeviceNet;
            }
            else
            {
                return DiagnosePortType.Invalid;
            }    
        }

        private static ushort GetModuleMajorRev(UPModuleConfig upModuleConfig)
        {
            // Integer division discards the low byte; see RevisionUnit for a worked value.
            return (ushort)(upModuleConfig.Revision / RevisionUnit);
        }

        /// <summary>
        /// only physical module will enter into this function
        /// </summary>
        /// <param name="slot">slot number</param>
        /// <returns>true:dnet is saved in plc physical module or universal port physical module; false:module is not dnet module or major revision below the required one</returns>
        private static bool IsPhysicalDeviceNetDiagnoseSupported(int slot)
        {
            // if special slot is not in physical module list, it must be in defaut list, so must return true 
            Dictionary<int, UPModuleConfig> physicalDnetModuleObjs = GetPhysicalDeviceNetObjects(false);
            // Loads modules without the revision filter, so detected modules with an older
            // revision are still listed and can be rejected below.
            if (physicalDnetModuleObjs.Count == 0 || !physicalDnetModuleObjs.ContainsKey(slot))
            {
                return true;
            }

            //dnet physical module must support diagnose
            UPModuleConfig upModuleConfig;
            physicalDnetModuleObjs.TryGetValue(slot, out upModuleConfig);
            // A detected module passes when its major revision meets the minimum or its Revision
            // equals ModuleProductRevision_INVALID.
            if (GetModuleMajorRev(upModuleConfig) >= PPICDConstants.UPM_2080_DNET20_MajorRevision || upModuleConfig.Revision == PPICDConstants.ModuleProductRevision_INVALID)
            {
                return true;
            }
            return false;
        }

        private static bool IsOnlineDeviceNetDiagnoseSupported(int slot)
        {
            // if special slot is not in online module list, it must be in defaut list, so must return true 
            Dictionary<int, UPModuleConfig> onlineDnetModuleObjs = GetOnlineDeviceNetObjects();
            if (onlineDnetModuleObjs.Count == 0 || onlineDnetModuleObjs.ContainsKey(slot))
            {
                return true;
            }
            return false;
        }
    }
}
