/*
 * Shows an application report in a fixed-size dialog built around a ReportViewer control running a
 * local report. The caller fills the public m_ fields before the form loads. On Load, the data
 * lists are attached to binding sources that InitializeComponent already registered as named
 * report data sources. The main report and the screen subreport are read from embedded resources,
 * and four more subreport definitions are generated in memory from DataTable column names. While
 * the report runs, LocalReport_SubreportProcessing supplies each subreport's rows by matching its
 * report path against the same names used when those definitions were loaded.
 */
#region Using Directives
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Linq;
using System.Reflection;
#endregion
namespace JALROTIX.PVcReportViewerLibrary
{
    public class PVcReportViewer : Form
    {
        private IContainer components = null;
        private ReportViewer reportViewer1;
        private BindingSource ExternalTagReportDataBindingSource;
        private BindingSource MemoryTagReportDataBindingSource;
        private BindingSource GlobalConnReportDataBindingSource;
        private BindingSource ScreenReportDataBindingSource;
        private BindingSource CommsReportDataBindingSource;
        private BindingSource LanguageReportDataBindingSource;
        private BindingSource LanguageReportHeaderBindingSource;
        private BindingSource AlarmReportDataBindingSource;
        private BindingSource AlarmGlobalDataBindingSource;
        private BindingSource SettingsReportDataBindingSource;
        private BindingSource RecipeReportDataBindingSource;
        private BindingSource SecurityReportDataBindingSource;
        /// <summary>
        /// Inputs that must be set before the form is shown. Load dereferences m_ApplicationInfo,
        /// m_CommReportData and both DataTables, so a null in any of them ends in the error message
        /// box with no report.
        /// </summary>
        public List<ScreenReportData> m_ScreenReportData;
        public List<ExternalTagReportData> m_ExternalTags;
        public List<MemoryTagReportData> m_MemoryTags;
        public List<GlobalConnReportData> m_GlobalTags;
        public ApplicationReportData m_ApplicationInfo;
        public CommsReportData m_CommReportData;
        public LanguageReportHeader m_LanguageHeaderData;
        public List<LanguageReportData> m_LanguageReportData;
        public List<AlarmReportData> m_AlarmReportData;
        public List<AlarmGlobalData> m_AlarmGlobalData;
        public List<SettingsReportData> m_SettingsData;
        public List<RecipeReportData> m_RecipeGlobalData;
        public System.Data.DataTable m_RecipeDataSets;
        public List<SecurityReportData> m_SecurityGlobalData;
        public System.Data.DataTable m_SecurityRights;
        /// <summary>
        /// Each settings object describes one generated subreport. Load overwrites its Fields and
        /// DataSetName, and LocalReport_SubreportProcessing names the data source with the same
        /// DataSetName, so the two always agree.
        /// </summary>
        public ReportSettings m_RecipeSubReportSettings = new ReportSettings();
        public ReportSettings m_SecuritySubReportSettings = new ReportSettings();
        public ReportSettings m_PVcCommSubReportSettings = new ReportSettings();
        public ReportSettings m_ControllerCommSubReportSettings = new ReportSettings();
        /// <summary>
        /// Holds the stream of the latest generated subreport definition; each new GenerateRdl
        /// result replaces it after the previous one is disposed.
        /// </summary>
        private MemoryStream m_rdl;

        public PVcReportViewer()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Called by the report engine for each subreport instance. The five report paths are
        /// distinct, so at most one branch adds a data source; a path matching none of them gets no
        /// data.
        /// </summary>
        private void LocalReport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {
            if (e.ReportPath == null)
                return;
            if (e.ReportPath.Equals("PVcScreenSubReport"))
            {
                // The screen subreport passes the screen id as the first value of its first
                // parameter. For example, "3" selects the entry whose ScreenId is 3, and that
                // screen's PanelDeviceList becomes the subreport's rows.
                int screenId = int.Parse(e.Parameters[0].Values[0]);
                int screenIndex = m_ScreenReportData.FindIndex(delegate(ScreenReportData x) { return x.ScreenId == screenId; });
                List<JALROTIX.PVcReportViewerLibrary.PanelDeviceReportData> panelDeviceList = m_ScreenReportData[screenIndex].PanelDeviceList;
                e.DataSources.Add(new ReportDataSource("RA_PVCDS_PVcReportViewerLibrary_PanelDeviceReportData", panelDeviceList));
            }
            if (e.ReportPath.Equals("CommDataSubReport"))
            {
                // Both comm subreports read tables from the same CommsReportData object.
                // PVcSettingsDS goes to the PVc layout, and ControllerSettingsDS goes to the
                // controller layout.
                e.DataSources.Add(new ReportDataSource(m_PVcCommSubReportSettings.DataSetName, m_CommReportData.PVcSettingsDS));
            }
            if (e.ReportPath.Equals("ControllerDataSubReport"))
            {
                e.DataSources.Add(new ReportDataSource(m_ControllerCommSubReportSettings.DataSetName, m_CommReportData.ControllerSettingsDS));
            }
            if (e.ReportPath.Equals("RecipeDataSubReport"))
            {
                e.DataSources.Add(new ReportDataSource(m_RecipeSubReportSettings.DataSetName, m_RecipeDataSets));
            }
            if (e.ReportPath.Equals("SecurityDataSubReport"))
            {
                e.DataSources.Add(new ReportDataSource(m_SecuritySubReportSettings.DataSetName, m_SecurityRights));
            }
        }
        /// <summary>
        /// Builds the whole report. Any exception is caught and its message is shown, and the
        /// dialog stays open with no report.
        /// </summary>
        private void PVcReportViewer_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = PVcReportViewerLibraryStrRes.ApplicationReport + " - " + m_ApplicationInfo.Name;
                // The handler is attached before RefreshReport starts processing, so subreports
                // can get their data during the first render.
                reportViewer1.LocalReport.SubreportProcessing += new
                SubreportProcessingEventHandler(LocalReport_SubreportProcessing);

                // Replaces each binding source's design-time type with the real data. The report
                // data sources added in InitializeComponent hold these binding sources, so they
                // see the new data without being added again.
                ExternalTagReportDataBindingSource.DataSource = m_ExternalTags;
                MemoryTagReportDataBindingSource.DataSource = m_MemoryTags;
                GlobalConnReportDataBindingSource.DataSource = m_GlobalTags;
                ScreenReportDataBindingSource.DataSource = m_ScreenReportData;
                CommsReportDataBindingSource.DataSource = m_CommReportData;
                LanguageReportDataBindingSource.DataSource = m_LanguageReportData;
                LanguageReportHeaderBindingSource.DataSource = m_LanguageHeaderData;
                AlarmReportDataBindingSource.DataSource = m_AlarmReportData;
                AlarmGlobalDataBindingSource.DataSource = m_AlarmGlobalData;
                SettingsReportDataBindingSource.DataSource = m_SettingsData;
                RecipeReportDataBindingSource.DataSource = m_RecipeGlobalData;
                SecurityReportDataBindingSource.DataSource = m_SecurityGlobalData;
                Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                // The stream returned by RdlGenerator.TranslateReport, not the raw resource, is
                // what gets loaded.
                System.IO.Stream rdlStream = thisAssembly.GetManifestResourceStream("JALROTIX.PVcReportViewerLibrary.PVcApplicationReport.rdlc");
                rdlStream = RdlGenerator.TranslateReport(rdlStream);
                reportViewer1.LocalReport.LoadReportDefinition(rdlStream);

                ReportParameter reportParam1 = new ReportParameter("Report_Parameter_AppName", m_ApplicationInfo.Name);
                ReportParameter reportParam2 = new ReportParameter("Report_Parameter_Platform", m_ApplicationInfo.Platform);
                ReportParameter reportParam3 = new ReportParameter("Report_Parameter_Version", m_ApplicationInfo.Version);
                // Parameters are set after LoadReportDefinition, because they are checked against
                // the parameters declared in the loaded definition.
                this.reportViewer1.LocalReport.SetParameters(new ReportParameter[] { reportParam1, reportParam2, reportParam3 });
                rdlStream = thisAssembly.GetManifestResourceStream("JALROTIX.PVcReportViewerLibrary.PVcScreenSubReport.rdlc");
                rdlStream = RdlGenerator.TranslateReport(rdlStream);
                // This name must equal the ReportPath tested in LocalReport_SubreportProcessing.
                reportViewer1.LocalReport.LoadSubreportDefinition("PVcScreenSubReport", rdlStream);

                // The generated comm layout gets one field per column of PVcSettingsDS, so it
                // follows whatever columns the table has.
                List<string> fields = GetDataFields(m_CommReportData.PVcSettingsDS);
                if (m_rdl != null)
                    m_rdl.Dispose();

                // Only Fields and DataSetName are changed here; any other values the caller put on
                // this settings object are kept.
                m_PVcCommSubReportSettings.Fields = fields;
                m_PVcCommSubReportSettings.DataSetName = "PVcSettingsCommData";
                m_rdl = GenerateRdl(m_PVcCommSubReportSettings);
                reportViewer1.LocalReport.LoadSubreportDefinition("CommDataSubReport", m_rdl);

                fields = GetDataFields(m_CommReportData.ControllerSettingsDS);
                if (m_rdl != null)
                    m_rdl.Dispose();

                m_ControllerCommSubReportSettings.Fields = fields;
                m_ControllerCommSubReportSettings.DataSetName = "ControllerSettingsCommData";
                m_rdl = GenerateRdl(m_ControllerCommSubReportSettings);
                reportViewer1.LocalReport.LoadSubreportDefinition("ControllerDataSubReport", m_rdl);

                fields = GetDataFields(m_RecipeDataSets);
                if (m_rdl != null)
                    m_rdl.Dispose();

                m_RecipeSubReportSettings.Fields = fields;
                m_RecipeSubReportSettings.DataSetName = "RecipeData";
                // Only the recipe and security subreports get a no-rows message here; the two comm
                // subreports keep whatever the caller set.
                m_RecipeSubReportSettings.NoRowsMessage = "No Datasets";
                m_rdl = GenerateRdl(m_RecipeSubReportSettings);
                reportViewer1.LocalReport.LoadSubreportDefinition("RecipeDataSubReport", m_rdl);

                fields = GetDataFields(m_SecurityRights);
                if (m_rdl != null)
                    m_rdl.Dispose();

                m_SecuritySubReportSettings.Fields = fields;
                m_SecuritySubReportSettings.DataSetName = "SecurityData";
                m_SecuritySubReportSettings.NoRowsMessage = "No Rights";
                m_rdl = GenerateRdl(m_SecuritySubReportSettings);
                reportViewer1.LocalReport.LoadSubreportDefinition("SecurityDataSubReport", m_rdl);

                ReportCustomMessageClass repCustomMessagClass = new ReportCustomMessageClass();
                reportViewer1.Messages = repCustomMessagClass;
                // Starts processing, and this is when the engine calls
                // LocalReport_SubreportProcessing for each subreport.
                reportViewer1.RefreshReport();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void InitData()
        {
        }
        /// <summary>
        /// Returns the column names in column order. For example, columns Name and Value give
        /// [Name, Value], and a table with no columns gives an empty list.
        /// </summary>
        private List<string> GetDataFields(System.Data.DataTable dt)
        {
            List<string> fields = new List<string>();

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                fields.Add(dt.Columns[i].ColumnName);
            }
            return fields;
        }
        /// <summary>
        /// Writes the definition into a new stream and rewinds it to 0 so the loader reads from the
        /// start. The caller owns the stream and disposes it.
        /// </summary>
        private MemoryStream GenerateRdl(ReportSettings reportSettings)
        {
            MemoryStream rdl = new MemoryStream();
            RdlGenerator gen = new RdlGenerator() { ReportSettings = reportSettings };

            gen.WriteXml(rdl);
            rdl.Position = 0;

            return rdl;
        }
        /// <summary>
        /// MemoryStream.WriteTo copies the whole buffer whatever its Position, and FileMode.Create
        /// replaces any existing file.
        /// </summary>
        private void DumpRdl(MemoryStream rdl)
        {
            using (FileStream fs = new FileStream(@"c:\temp\ReportTest\test.rdlc", FileMode.Create))
            {
                rdl.WriteTo(fs);
            }
        }
        /// <summary>
        /// Deletes the .bmp files in a fixed folder, then writes one bitmap per screen, named after
        /// ScreenName. The extension test is case-sensitive, so ".BMP" files are not deleted.
        /// </summary>
        private void DumpBitmaps()
        {
            DirectoryInfo dirInfo = new DirectoryInfo(@"c:\temp\ReportTest\");
            // Remove all .bmp
            FileInfo[] files = dirInfo.GetFiles().Where(x=>x.Extension==".bmp").ToArray();

            foreach (FileInfo file in files)
            {
                file.Delete();
            }

            foreach (ScreenReportData scrRepData in m_ScreenReportData)
            {
                MemoryStream ms = new MemoryStream(scrRepData.ScreenImage);
                // The bitmap is disposed before its stream, because an image read with FromStream
                // needs its source stream while it is in use.
                Bitmap bitMap = (Bitmap)Bitmap.FromStream(ms);
                bitMap.Save(@"c:\temp\ReportTest\" + scrRepData.ScreenName + ".bmp");

                bitMap.Dispose();
                ms.Dispose();
            }
        }
        /// <summary>
        /// components owns the binding sources; base.Dispose releases the child controls, including
        /// reportViewer1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Each ReportDataSource Name must match a dataset name in the loaded report definition, or
        /// that dataset gets no rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource2 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource3 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource4 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource5 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource6 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource7 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource8 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource9 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource10 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource11 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource12 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource13 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource14 = new Microsoft.Reporting.WinForms.ReportDataSource();
            this.ExternalTagReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.MemoryTagReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.GlobalConnReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.ScreenReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.CommsReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.LanguageReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.LanguageReportHeaderBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.AlarmReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.AlarmGlobalDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.SettingsReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.RecipeReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SecurityReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ExternalTagReportDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MemoryTagReportDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GlobalConnReportDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ScreenReportDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CommsReportDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LanguageReportDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LanguageReportHeaderBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AlarmReportDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AlarmGlobalDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SettingsReportDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RecipeReportDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SecurityReportDataBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // ExternalTagReportDataBindingSource
            // 
            this.ExternalTagReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.ExternalTagReportData);
            // 
            // MemoryTagReportDataBindingSource
            // 
            this.MemoryTagReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.MemoryTagReportData);
            // 
            // GlobalConnReportDataBindingSource
            // 
            this.GlobalConnReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.GlobalConnReportData);
            // 
            // ScreenReportDataBindingSource
            // 
            this.ScreenReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.ScreenReportData);
            // 
            // CommsReportDataBindingSource
            // 
            this.CommsReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.CommsReportData);
            // 
            // LanguageReportDataBindingSource
            // 
            this.LanguageReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.LanguageReportData);
            // 
            // LanguageReportHeaderBindingSource
            // 
            this.LanguageReportHeaderBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.LanguageReportHeader);
            // 
            // AlarmReportDataBindingSource
            // 
            this.AlarmReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.AlarmReportData);
            // 
            // AlarmGlobalDataBindingSource
            // 
            this.AlarmGlobalDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.AlarmGlobalData);
            // 
            // SettingsReportDataBindingSource
            // 
            this.SettingsReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.SettingsReportData);
            // 
            // RecipeReportDataBindingSource
            // 
            this.RecipeReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.RecipeReportData);
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            reportDataSource1.Name = "RA_PVCDS_PVcReportViewerLibrary_ExternalTagReportData";
            reportDataSource1.Value = this.ExternalTagReportDataBindingSource;
            reportDataSource2.Name = "RA_PVCDS_PVcReportViewerLibrary_MemoryTagReportData";
            reportDataSource2.Value = this.MemoryTagReportDataBindingSource;
            reportDataSource3.Name = "RA_PVCDS_PVcReportViewerLibrary_GlobalConnReportData";
            reportDataSource3.Value = this.GlobalConnReportDataBindingSource;
            reportDataSource4.Name = "RA_PVCDS_PVcReportViewerLibrary_ScreenReportData";
            reportDataSource4.Value = this.ScreenReportDataBindingSource;
            reportDataSource5.Name = "RA_PVCDS_PVcReportViewerLibrary_CommsReportData";
            reportDataSource5.Value = this.CommsReportDataBindingSource;
            reportDataSource6.Name = "RA_PVCDS_PVcReportViewerLibrary_ScreenReportData";
            reportDataSource6.Value = this.ScreenReportDataBindingSource;
            reportDataSource7.Name = "RA_PVCDS_PVcReportViewerLibrary_LanguageReportData";
            reportDataSource7.Value = this.LanguageReportDataBindingSource;
            reportDataSource8.Name = "RA_PVCDS_PVcReportViewerLibrary_LanguageReportHeader";
            reportDataSource8.Value = this.LanguageReportHeaderBindingSource;
            reportDataSource9.Name = "RA_PVCDS_PVcReportViewerLibrary_AlarmReportData";
            reportDataSource9.Value = this.AlarmReportDataBindingSource;
            reportDataSource10.Name = "RA_PVCDS_PVcReportViewerLibrary_AlarmGlobalData";
            reportDataSource10.Value = this.AlarmGlobalDataBindingSource;
            reportDataSource11.Name = "RA_PVCDS_PVcReportViewerLibrary_SettingsReportData";
            reportDataSource11.Value = this.SettingsReportDataBindingSource;
            reportDataSource12.Name = "RA_PVCDS_PVcReportViewerLibrary_RecipeReportData";
            reportDataSource12.Value = this.RecipeReportDataBindingSource;
            reportDataSource14.Name = "RA_PVCDS_PVcReportViewerLibrary_SecurityReportData";
            reportDataSource14.Value = this.SecurityReportDataBindingSource;
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource1);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource2);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource3);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource4);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource13);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource5);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource6);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource7);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource8);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource9);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource10);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource11);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource12);
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource14);
            this.reportViewer1.LocalReport.ReportEmbeddedResource = "";
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(1124, 659);
            this.reportViewer1.TabIndex = 0;
            // 
            // SecurityReportDataBindingSource
            // 
            this.SecurityReportDataBindingSource.DataSource = typeof(JALROTIX.PVcReportViewerLibrary.SecurityReportData);
            // 
            // PVcReportViewer
            // 
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1124, 659);
            this.Controls.Add(this.reportViewer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PVcReportViewer";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PVcReportViewer";
            this.Load += new System.EventHandler(this.PVcReportViewer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ExternalTagReportDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MemoryTagReportDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GlobalConnReportDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ScreenReportDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CommsReportDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LanguageReportDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LanguageReportHeaderBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AlarmReportDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AlarmGlobalDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SettingsReportDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RecipeReportDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SecurityReportDataBindingSource)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
