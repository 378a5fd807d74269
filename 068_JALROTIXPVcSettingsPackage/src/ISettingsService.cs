/*
 * Declares a settings service identified by a GUID, covering opening and closing settings and
 * screen settings, authentication by application id, setting up, checking and saving communication
 * settings, and queries about controllers, protocols, addressing rules and report data. Nearly
 * every query returns its answers through out parameters rather than return values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JALROTIX.PVcReportViewerLibrary;

namespace JALROTIX.PVcSettingsPackage
{
    [Guid("D90101AB-F1CF-467d-8738-6120AAFB9B0A")]
    public interface ISettingsService
    {
        void OpenSettings();

        void OpenScreenSettings();

        void CloseScreenSettings();

        void CloseSettings();

        bool Authenticate(int appId);

        void InitializeDefaultComms(string driverKey);

        bool IsCommsModified();

        bool SaveCommsToRuntime();

        void GetCurrentControllerList(out List<string> currentControllers);

        void GetCurrentProtocol(out string currentProtocol);

        void GetControllerTypeFromName(string controllerName, out string controllerType);

        void GetDefaultControllerName(out string controllerName);

        /// <summary>
        /// Both flags come back through out parameters for the named controller; the Ethernet
        /// variant below adds the controller address as well.
        /// </summary>
        void GetModbusSerialAddressingRules(string controllerName, out bool bAddressZeroBased, out bool bBitZeroBased);

        void GetModbusUnsolicitedAddressingRules(string controllerName, out int maxAddress, out bool bAddressZeroBased);

        void GetModbusEthernetAddressingRules(string controllerName, out bool bAddressZeroBased, out bool bBitZeroBased, out string controllerAddress);

        void GetControllerAddress(string controllerName, out string controllerAddress);

        void GetSLCSlotConfigData(string controllerName, out List<PVcValidationLibrary.SLCSlotConfigData> listSlotConfigData);

        /// <summary>
        /// The two ReportSettings are passed by ref, so the implementation reads the caller's
        /// settings and may replace or change them.
        /// </summary>
        void GetCommsReportData(out CommsReportData commsReportData, ref ReportSettings pvcReportSettings, ref ReportSettings contReportSettings);
        
        void GetLanguageReportData(out string appLang, out string startupLang, out List<LanguageReportData> langReportdata);
        
        void GetSettingsReportData(out List<SettingsReportData> settingData);
        
        void GetSecurityReportData(out List<SecurityReportData> securityData, out System.Data.DataTable rightsTable, ref ReportSettings reportSettings);
    }
}
