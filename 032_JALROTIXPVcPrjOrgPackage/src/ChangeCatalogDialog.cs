/*
 * A modal WinForms dialog that lets the user pick a target platform and orientation for the
 * current application, and shows a feature-by-feature comparison of the current platform against
 * the chosen one. The constructor loads application and platform data from the
 * project-organization service, fills the labels and combo boxes, and then builds the comparison
 * grid. SetGridData pairs a fixed list of feature names with each platform's feature array by
 * position and binds the result to the grid. CheckWarnings then flags rows where the target offers
 * less. m_CurrentAppInfo and m_PlatformInfoList are set only by InitData and are read by every
 * later step, so InitData has to run first. After OK, the public m_New* fields hold the user's
 * choices for the caller.
 */
namespace JALROTIX.PVcPrjOrgPackage
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using JALROTIX.PVcPrjOrgPackage.Interfaces;
    using EnvDTE;
    using PVcBridgePackg = JALROTIX.PVcBridgePackage;
    using JALROTIX.CommonLibrary.Runtime;
    using PVcBridgePackage.Interfaces;
    using PVcBridgePackage.Interfaces.PVcSystemInfo;
    using PanelDeviceLibrary = JALROTIX.PanelDeviceLibrary;

    public partial class ChangeCatalogDialog : Form
    {
        #region Constants and Fields
        /// <summary>
        /// Name given to the target application when the current platform's series is 0 and the
        /// current name starts with the default application-name prefix.
        /// </summary>
        const string PV800_DEFAULT_APP_NAME = "PV800_App1";
        #endregion

        /// <summary>
        /// Setting the combo selections inside InitData raises their SelectedIndexChanged handlers,
        /// which are already wired by InitializeComponent. When the platform handler fires there,
        /// the orientation combo has no items yet, so ShowTargetImage returns at its empty-items
        /// guard.
        /// </summary>
        public ChangeCatalogDialog()
        {
            InitializeComponent();
            InitData();
            InitGrid();
            // The form starts shrunk by the panel's height. linkLabel1_LinkClicked adds or removes
            // the same amount, so the two must stay in step.
            this.panel1.Visible = false;
            this.Height -= panel1.Height;
            this.linkLabel1.Text = PVcPrjOrgPkgStrRes.ShowDetailComparison;
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        List<PlatformInfo> m_PlatformInfoList;
        ApplicationInfo m_CurrentAppInfo;

        public string m_NewCatalog = string.Empty;
        public string m_NewAppName = string.Empty;

        /// <summary>
        /// Output fields set by button2_Click. A caller should read them only after the dialog
        /// returns OK.
        /// </summary>
        public JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformOrientation m_NewOrientation = JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformOrientation.Landscape;

        private void InitData()
        {
            IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            // Without the service, the fields stay null and the combos stay empty. SetGridData
            // then throws inside its catch, and the grid is left empty.
            if (prjOrgService == null)
            {
                return;
            }
            prjOrgService.GetCurrentApplicationInfo(out m_CurrentAppInfo);
            prjOrgService.GetPlatformInfoList(out m_PlatformInfoList);
            List<string> platformList;
            prjOrgService.GetChangePVcCatalogList(out platformList);

            this.lblCurrentAppName.Text = m_CurrentAppInfo.Name;
            this.labelTargetAppName.Text = m_CurrentAppInfo.Name;
            // The enum name is compared as text: only "Landscape" maps to the Landscape label, and
            // any other value shows Portrait.
            this.lblCurrentOrientation.Text = (m_CurrentAppInfo.Orientation.ToString() == "Landscape" ? PVcPrjOrgPkgStrRes.Landscape : PVcPrjOrgPkgStrRes.Portrait);
            this.lblCurrentPlatform.Text = m_CurrentAppInfo.PlatformDisplayName;
            this.lblCurrentVersion.Text = m_CurrentAppInfo.Version;

            // Finds the large image of the first platform entry whose PlatformType matches the
            // current application's platform.
            this.picCurrentCatalog.Image = m_PlatformInfoList.FirstOrDefault(x => x.PlatformType == m_CurrentAppInfo.PlatformInfo.PlatformType).PlatformImageLarge;

            cmbTargetPlatform.Items.AddRange(platformList.ToArray());
            // Takes effect, and raises the platform handler, only if this exact string is one of
            // the added items; otherwise nothing is selected.
            cmbTargetPlatform.SelectedItem = "2711R-T10T";

            // Landscape must stay at index 0, because both this line and the platform handler use
            // index 0 to reset the orientation to Landscape.
            cmbTargetOrientation.Items.AddRange(new string[] { PVcPrjOrgPkgStrRes.Landscape, PVcPrjOrgPkgStrRes.Portrait });
            cmbTargetOrientation.SelectedIndex = 0;
        }

        private void InitGrid()
        {
            this.dgComparisonView.AutoGenerateColumns = false;
            this.dgComparisonView.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            this.dgComparisonView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            // A null NullValue makes rows without a warning show no image, instead of the image
            // column's default placeholder.
            this.dgComparisonView.Columns["Status"].DefaultCellStyle.NullValue = null;
            InitializeDataTable();
            SetGridData();
        }

        /// <summary>
        /// The column names must match the grid columns' DataPropertyName values, because
        /// AutoGenerateColumns is off and binding goes by name.
        /// </summary>
        private DataTable InitializeDataTable()
        {
            DataTable dt = new DataTable();
            try
            {
                DataColumn[] columns = new DataColumn[4];
                columns[0] = new DataColumn("Status", typeof(Image));
                columns[1] = new DataColumn("Feature", typeof(String));
                columns[2] = new DataColumn("CurrentValue", typeof(String));
                columns[3] = new DataColumn("TargetValue", typeof(String));
                dt.Columns.AddRange(columns);
            }
            catch (Exception)
            {
            }
            return dt;
        }

        /// <summary>
        /// Builds a new table on each call, so it is called again whenever the target platform
        /// changes, after ClearResults.
        /// </summary>
        public void SetGridData()
        {
            try
            {
                DataTable dt = InitializeDataTable();

                string[] features = new string[] 
                {PVcPrjOrgPkgStrRes.Catalog, PVcPrjOrgPkgStrRes.Dimension, 
                PVcPrjOrgPkgStrRes.Width, PVcPrjOrgPkgStrRes.Height, PVcPrjOrgPkgStrRes.Keys, PVcPrjOrgPkgStrRes.Colors, PVcPrjOrgPkgStrRes.Touch,
                PVcPrjOrgPkgStrRes.Ethernet, PVcPrjOrgPkgStrRes.Serial, 
                PVcPrjOrgPkgStrRes.Orientation, PVcPrjOrgPkgStrRes.Animation, PVcPrjOrgPkgStrRes.RichSymbols,
                PVcPrjOrgPkgStrRes.FenleRo};

                string[] currValue = m_CurrentAppInfo.PlatformInfo.PlatformFeaturesArray;
                // The target is matched by display name against the selected item. If nothing is
                // selected or nothing matches, the null dereference is caught and no table is
                // bound.
                string[] targetValue = m_PlatformInfoList.FirstOrDefault(x => x.PlatformDisplayName == cmbTargetPlatform.SelectedItem.ToString()).PlatformFeaturesArray;

                // One row per feature name. Both feature arrays must have at least 13 entries, in
                // the same order as the names list.
                for (int i = 0; i < 13; ++i)
                {
                    object[] o = new object[4];
                    DataRowCollection rows = dt.Rows;
                    o[1] = features[i];
                    // Raw "Yes"/"No" values become localized text here. CheckWarnings compares
                    // against those localized strings, so this translation must happen before it
                    // runs.
                    if (currValue[i] == "Yes" || currValue[i] == "No")
                    {
                        o[2] = (currValue[i] == "Yes" ? PVcPrjOrgPkgStrRes.Yes : PVcPrjOrgPkgStrRes.No);
                    }
                    else
                    {
                        o[2] = currValue[i];
                    }
                    if (targetValue[i] == "Yes" || targetValue[i] == "No")
                    {
                        o[3] = (targetValue[i] == "Yes" ? PVcPrjOrgPkgStrRes.Yes : PVcPrjOrgPkgStrRes.No);
                    }
                    else
                    {
                        o[3] = targetValue[i];
                    }
                    rows.Add(o);
                }
                // CheckWarnings reads the table back through DataSource, so binding has to come
                // before the call below.
                this.dgComparisonView.DataSource = dt;
                this.dgComparisonView.ClearSelection();
                CheckWarnings();
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Removes both the rows and the columns of the bound table, then unbinds it, so the next
        /// SetGridData starts from an empty grid.
        /// </summary>
        public void ClearResults()
        {
            try
            {
                DataTable dt = this.dgComparisonView.DataSource as DataTable;
                if (dt != null)
                {
                    dt.Clear();
                    dt.Columns.Clear();
                }
                this.dgComparisonView.DataSource = null;
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Rows 1 to 5 are compared as integers and warn when the current value is larger. For
        /// example, current 800 against target 480 marks that row. Rows 6 to 8 warn when the
        /// current value is Yes and the target is No. A value that is not a number throws, and the
        /// catch then skips every later check. Each tooltip names the target catalog (row 0, column
        /// 3) and the current catalog (row 0, column 2).
        /// </summary>
        private void CheckWarnings()
        {
            try
            {
                DataTable dt = this.dgComparisonView.DataSource as DataTable;
                if (dt != null)
                {
                    if (Convert.ToInt32(dt.Rows[1][2]) > Convert.ToInt32(dt.Rows[1][3]))
                    {
                        // The warning image goes into the table cell, but the tooltip goes onto
                        // the grid cell with the same row index, so grid rows must stay in table
                        // order.
                        dt.Rows[1][0] = PVcPrjOrgResources.Warnings;
                        DataGridViewCell cell = this.dgComparisonView.Rows[1].Cells[0];
                        cell.ToolTipText = string.Format(PVcPrjOrgPkgStrRes.WarningSize, dt.Rows[0][3], dt.Rows[0][2]);
                    }
                    if (Convert.ToInt32(dt.Rows[2][2]) > Convert.ToInt32(dt.Rows[2][3]))
                    {
                        dt.Rows[2][0] = PVcPrjOrgResources.Warnings;
                        DataGridViewCell cell = this.dgComparisonView.Rows[2].Cells[0];
                        cell.ToolTipText = string.Format(PVcPrjOrgPkgStrRes.WarningWidth, dt.Rows[0][3], dt.Rows[0][2]);
                    }
                    if (Convert.ToInt32(dt.Rows[3][2]) > Convert.ToInt32(dt.Rows[3][3]))
                    {
                        dt.Rows[3][0] = PVcPrjOrgResources.Warnings;
                        DataGridViewCell cell = this.dgComparisonView.Rows[3].Cells[0];
                        cell.ToolTipText = string.Format(PVcPrjOrgPkgStrRes.WarningHeight, dt.Rows[0][3], dt.Rows[0][2]);
                    }
                    if (Convert.ToInt32(dt.Rows[4][2]) > Convert.ToInt32(dt.Rows[4][3]))
                    {
                        dt.Rows[4][0] = PVcPrjOrgResources.Warnings;
                        DataGridViewCell cell = this.dgComparisonView.Rows[4].Cells[0];
                        cell.ToolTipText = string.Format(PVcPrjOrgPkgStrRes.WarningKeys, dt.Rows[0][3], dt.Rows[0][2]);
                    }
                    if (Convert.ToInt32(dt.Rows[5][2]) > Convert.ToInt32(dt.Rows[5][3]))
                    {
                        dt.Rows[5][0] = PVcPrjOrgResources.Warnings;
                        DataGridViewCell cell = this.dgComparisonView.Rows[5].Cells[0];
                        cell.ToolTipText = string.Format(PVcPrjOrgPkgStrRes.WarningColors, dt.Rows[0][3], dt.Rows[0][2]);
                    }
                    if (dt.Rows[6][2].ToString() == PVcPrjOrgPkgStrRes.Yes && dt.Rows[6][3].ToString() == PVcPrjOrgPkgStrRes.No)
                    {
                        dt.Rows[6][0] = PVcPrjOrgResources.Warnings;
                        DataGridViewCell cell = this.dgComparisonView.Rows[6].Cells[0];
                        cell.ToolTipText = string.Format(PVcPrjOrgPkgStrRes.WarningTouch, dt.Rows[0][3]);
                    }
                    if (dt.Rows[7][2].ToString() == PVcPrjOrgPkgStrRes.Yes && dt.Rows[7][3].ToString() == PVcPrjOrgPkgStrRes.No)
                    {
                        dt.Rows[7][0] = PVcPrjOrgResources.Warnings;
                        DataGridViewCell cell = this.dgComparisonView.Rows[7].Cells[0];
                        cell.ToolTipText = string.Format(PVcPrjOrgPkgStrRes.WarningEthernet, dt.Rows[0][3]);
                    }
                    if (dt.Rows[8][2].ToString() == PVcPrjOrgPkgStrRes.Yes && dt.Rows[8][3].ToString() == PVcPrjOrgPkgStrRes.No)
                    {
                        dt.Rows[8][0] = PVcPrjOrgResources.Warnings;
                        DataGridViewCell cell = this.dgComparisonView.Rows[8].Cells[0];
                        cell.ToolTipText = string.Format(PVcPrjOrgPkgStrRes.WarningSerial, dt.Rows[0][3]);
                    }
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Re-runs every check each time the grid asks for a cell tooltip, re-applying ToolTipText
        /// to the warned cells of the currently bound rows.
        /// </summary>
        private void dgComparisonView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            CheckWarnings();
        }
    }
}
