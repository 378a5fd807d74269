/*
 * Opens the application report as a modal dialog. ShowReport copies its arguments onto a new
 * PVcReportViewer and waits in ShowDialog until the user closes it. The class derives from
 * MarshalByRefObject, so it can be called from another application domain through a proxy.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
#endregion
namespace JALROTIX.PVcReportViewerLibrary
{
    public class PVcReportViewerLib : MarshalByRefObject
    {
        public void ShowReport(List<ScreenReportData> scrData,
                               List<ExternalTagReportData> extTagData,
                               List<MemoryTagReportData> memTagData,
                               List<GlobalConnReportData> glbConnData,
                               ApplicationReportData appInfo,
                               CommsReportData commData,
                               LanguageReportHeader langHeaderData,
                               List<LanguageReportData> langData,
                               List<AlarmGlobalData> alGlobData,
                               List<AlarmReportData> alData,
                               List<SettingsReportData> settData,
                               List<RecipeReportData> recData,
                               DataTable recDSData,
                               List<SecurityReportData> secData,
                               DataTable secRightsData,
                               ReportSettings pvcRepSettings,
                               ReportSettings contRepSettings,
                               ReportSettings secRepSettings,
                               ReportSettings recRepSettings)
        {
            // Every field is assigned before ShowDialog, because the viewer builds the report in
            // its Load handler, which runs during ShowDialog.
            PVcReportViewer viewer = new PVcReportViewer();
            viewer.m_ScreenReportData = scrData;
            viewer.m_ExternalTags = extTagData;
            viewer.m_MemoryTags = memTagData;
            viewer.m_GlobalTags = glbConnData;
            viewer.m_ApplicationInfo = appInfo;
            viewer.m_CommReportData = commData;
            viewer.m_LanguageHeaderData = langHeaderData;
            viewer.m_LanguageReportData = langData;
            viewer.m_AlarmGlobalData = alGlobData;
            viewer.m_AlarmReportData = alData;
            viewer.m_SettingsData = settData;
            viewer.m_RecipeGlobalData = recData;
            viewer.m_RecipeDataSets = recDSData;
            viewer.m_SecurityGlobalData = secData;
            viewer.m_SecurityRights = secRightsData;
            // These replace the default settings objects the viewer creates. pvcRepSettings goes
            // to the PVc comm subreport, contRepSettings to the controller one, secRepSettings to
            // security and recRepSettings to recipe.
            viewer.m_PVcCommSubReportSettings = pvcRepSettings;
            viewer.m_ControllerCommSubReportSettings = contRepSettings;
            viewer.m_SecuritySubReportSettings = secRepSettings;
            viewer.m_RecipeSubReportSettings = recRepSettings;

            // Blocks until the dialog closes; a failure while loading is shown inside the dialog
            // and is not thrown back to the caller.
            viewer.ShowDialog();
        }
        /// <summary>
        /// Returning null gives this remoted object an unlimited lease, so its proxy does not
        /// expire while a report dialog stays open.
        /// </summary>
        [System.Security.SecurityCritical]
        public override object InitializeLifetimeService()
        {
            return null;
        }

    }
}
