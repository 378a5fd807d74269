/*
 * Declares the alarm command identifier and the alarm service contract, identified by a fixed
 * GUID, that opens and closes an alarm editor and returns global and per-alarm report data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using JALROTIX.CommonLibrary.Runtime.AlarmManager;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcReportViewerLibrary;

namespace JALROTIX.PVcAlarmPackage
{
    internal static class PkgCmdIDList
    {
        public const uint cmdidPVcAlarm = 0x101;                // alarm service command
    };

    [Guid("69EB49CC-7BE8-445f-BBDD-E9BA67D576DE")]
    public interface IAlarmService
    {
        void OpenAlarmEditor();
        void CloseAlarmEditor();

        /// <summary>
        /// Both lists come back through out parameters, so an implementation must assign each
        /// before returning.
        /// </summary>
        void GetAlarmReportData(out List<AlarmGlobalData> globalData, out List<AlarmReportData> alarms);
    }
}
