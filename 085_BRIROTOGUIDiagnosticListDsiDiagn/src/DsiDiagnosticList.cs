/*
 * Provides a dialog control that shows a module's DSI diagnostics in one tab and prints them.
 * SetUpFeatures builds that tab only if the module is a Module holding IDsiDiagnostics, so the tab
 * control can otherwise stay empty. The list raises PrintRequested, and the handler may first
 * upload fresh online values. It then queues one landscape print task for every DsiList found in
 * any tab, and starts printing only after all tasks are queued.
 */
using System;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;
using System.Drawing;
using BRIROTO.GUI.ParameterList.DsiParameterList;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.GUI.DiagnosticList.DsiDiagnosticList
{
    public class DsiDiagnosticList : ParameterList.BasicParameterList
    {
        private DsiList m_paramList;
        private Size m_preferredSize;
        public DsiDiagnosticList()
        {
            InitializeComponent();
            HelpContext = "DiagnosticList";
            DisplayTitle = Properties.Resources.DialogTitle;
            // The size captured here is what GetPreferredSize always reports, so layout never
            // resizes the control from a proposed size.
            m_preferredSize = this.Size;
        }
        public override Size GetPreferredSize(Size proposedSize)
        {
            return m_preferredSize;
        }        
        protected override void SetUpFeatures()
        {
            base.SetUpFeatures();

            // The cast gives null for any module that is not a Module, and setup then stops with
            // no tab added.
            Module mod = this.CurrentModulePort.Module as Module;
            if (mod.IsNull())
                return;

            IDsiDiagnostics diagnostics;
            if (!mod.Data_TryGetValue(out diagnostics))
                return;

            // The grid is the diagnostic subclass, so only the rows on screen are polled.
            m_paramList = new DsiList(new DsiDiagnosticDataGridView());
            m_paramList.Dock = DockStyle.Fill;
            m_paramList.UDCHost = CurrentModulePort.UdcHost;

            TabPage paramTab = new TabPage(Properties.Resources.DialogTitle);
            paramTab.Controls.Add(m_paramList);
            m_paramList.PrintRequested += new EventHandler<EventArgs>(m_paramList_PrintRequested);

            IDsiDeviceInfo deviceInfo;
            // Without device info the list keeps its default print header.
            if (mod.Data_TryGetValue(out deviceInfo))
            {
                m_paramList.PrintHeader = String.Format(BRIROTO.GUI.DiagnosticList.DsiDiagnosticList.Properties.Resources.PrintHeaderDiagnostics, deviceInfo.DeviceDescription);
            }

            tabControlParameters.Controls.Add(paramTab);
            // Initialization happens last, after the list is parented inside the tab control.
            m_paramList.Initialize(diagnostics, true);
        }
        private void m_paramList_PrintRequested(object sender, EventArgs e)
        {
            bool uploadOnlineData = false;

            // The user is asked about uploading only when the connection is both connected and
            // online; otherwise printing uses the values last read.
            if (CurrentModulePort.Node.Connection.IsConnected && CurrentModulePort.Node.Connection.IsOnline)
            {
                    DialogResult dr = MessageBoxLocalized.Show(
                        Win32WindowWrapper.CurrentProcessWindow,
                        BRIROTO.GUI.DiagnosticList.DsiDiagnosticList.Properties.Resources.UploadCurrentData,
                        BRIROTO.GUI.DiagnosticList.DsiDiagnosticList.Properties.Resources.UploadHeader,
                        MessageBoxButtons.YesNoCancel
                    );

                    // Cancel abandons printing. Yes refreshes every item first, and No prints the
                    // current values.
                    if (dr == DialogResult.Cancel)
                        return;
                    else
                        uploadOnlineData = dr == DialogResult.Yes;
            }
            
            PrintManager pm = new PrintManager();
            pm.Options |= PrintManagerOptions.TileParameterToMultiplePages;

            foreach (TabPage page in this.tabControlParameters.TabPages)
            {
                foreach (Control ctrl in page.Controls)
                {
                    if (ctrl is DsiList)
                    {
                        DsiList dsiList = ctrl as DsiList;
                        if (uploadOnlineData)
                        {
                            // The filter is reapplied after the refresh even if the refresh was
                            // cancelled. A cancelled refresh then returns before BeginPrintTasks,
                            // so nothing is printed, including tasks already queued.
                            ResponseMessage response = dsiList.UpdateAllItems();
                            dsiList.ApplyFilter();
                            if (response.ResultInfo.IsCanceled)
                                return;
                        }

                        PrintTaskDataGridView ptdgw =
                            new PrintTaskDataGridView(dsiList.PrintTable, dsiList.PrintHeader, true);

                        ptdgw.Options |= PrintOptions.LandScape;
                        ptdgw.Options |= PrintOptions.TileParameterToMultiplePages;
                        pm.AddPrintTask(ptdgw);
                    }
                }
            }
            pm.BeginPrintTasks();
        }
        #region Windows Forms Designer generated code

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
