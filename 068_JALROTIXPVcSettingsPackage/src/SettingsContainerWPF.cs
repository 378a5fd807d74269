using System.Linq;
using System.Windows.Forms;
using JALROTIX.PVcValidationLibrary.IDETools.ProjectComponentProperties;
using JALROTIX.PVcValidationLibrary.Designtime.DataProvider;
using System.Data;
using JALROTIX.PVcReportViewerLibrary;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcGlobalDataService.Interfaces;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// WinForms host for the WPF settings page. Edit, enable and communication-data requests are
    /// passed on to that page.
    /// </summary>
    public class SettingsContainerWPF : UserControl
    {
        #region fields
        public SettingsHomePageWPF m_SettingsHomePageWPF;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label m_Title;
        private System.Windows.Forms.Panel m_MainPanel;

        private delegate void EnableWindowDelegate(bool bEnable);
        #endregion

        #region constructors
        public SettingsContainerWPF()
        {
            InitializeComponent();

            // The control itself is passed as the owner window, so dialogs the page opens can be
            // parented to this control.
            IWin32Window hostWindow = this;

            m_SettingsHomePageWPF = new SettingsHomePageWPF(hostWindow);

            System.Windows.Forms.Integration.ElementHost host = new System.Windows.Forms.Integration.ElementHost();
            
            // The host is added to the panel before its child is set and it is docked. Docking
            // both the host and the panel to Fill makes the WPF page follow the control's size.
            this.m_MainPanel.Controls.Add(host);

            host.Child = m_SettingsHomePageWPF;
            host.Dock = DockStyle.Fill;
            m_MainPanel.Dock = DockStyle.Fill;
            
        }
        #endregion

        #region methods
        public void InitializeEditor()
        {
            this.m_SettingsHomePageWPF.InitializeEditor();
        }


        /// <summary>
        /// Can be called from any thread. Off the UI thread, the call is queued to the UI thread
        /// with BeginInvoke and returns before the window's enabled state actually changes.
        /// </summary>
        public void EnableWindow(bool bEnable)
        {
            if (InvokeRequired == true)
            {
                    this.BeginInvoke(new EnableWindowDelegate(EnableWindow), bEnable );
                    return;
            }

            this.Enabled = bEnable;        
        }

        /// <summary>
        /// Retrieve all the data from the communication dialog box.
        /// </summary>
        public void GetCommDataSets(out DataTable pvcCommSettingsDS, out DataTable controllerSettingsDS,
           out string protocol, out string connection, ref ReportSettings pvcReportSettings, ref ReportSettings contReportSettings)
        {
            this.m_SettingsHomePageWPF.GetCommDataSets(out pvcCommSettingsDS, out controllerSettingsDS,
                out protocol, out connection, ref pvcReportSettings, ref contReportSettings);
        }

        #endregion
        #region edit methods
        /// <summary>
        /// Determines whether or not a Cut operation is enabled.
        /// </summary>
        /// <returns>True if the Cut operation is available, false otherwise.</returns>
        public bool CanCut()
        {
            // Returns false rather than throwing when no page is present. The Copy, Paste and Cut
            // methods below follow the same null guard.
            return this.m_SettingsHomePageWPF != null && this.m_SettingsHomePageWPF.CanCut();
        }
        /// <summary>
        ///Cuts the selected text to the clipboard if contained
        ///in a Rich Text Box.
        /// </summary>
        public void Cut()
        {
            if (this.m_SettingsHomePageWPF != null)
            {
                this.m_SettingsHomePageWPF.Cut();
            }
        }

        /// <summary>
        /// Determines whether or not a Copy operation is enabled.
        /// </summary>
        /// <returns>True if the Copy operation is available, false otherwise.</returns>
        public bool CanCopy()
        {
            return this.m_SettingsHomePageWPF != null && this.m_SettingsHomePageWPF.CanCopy();
        }
        /// <summary>
        /// Copies the selected text to the clipboard if contained
        /// in a Rich Text Box.
        /// </summary>
        public void Copy()
        {
            if (this.m_SettingsHomePageWPF != null)
            {
                this.m_SettingsHomePageWPF.Copy();
            }
        }

        /// <summary>
        /// Determines whether or not a Paste operation is enabled.
        /// </summary>
        /// <returns>True if the Paste operation is available, false otherwise.</returns>
        public bool CanPaste()
        {
            return this.m_SettingsHomePageWPF != null && this.m_SettingsHomePageWPF.CanPaste();
        }
        /// <summary>
        /// Pastes text from the clipboard if contained in a Rich Text Box.
        /// </summary>
        public void Paste()
        {
            if (m_SettingsHomePageWPF != null)
            {
                m_SettingsHomePageWPF.Paste();
            }
        }
        #endregion

        #region designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_Title = new System.Windows.Forms.Label();
            this.m_MainPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_Title
            // 
            this.m_Title.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.m_Title.Location = new System.Drawing.Point(0, 0);
            this.m_Title.Name = "m_Title";
            this.m_Title.Size = new System.Drawing.Size(100, 23);
            this.m_Title.TabIndex = 0;
            // 
            // m_MainPanel
            // 
            this.m_MainPanel.Location = new System.Drawing.Point(0, 0);
            this.m_MainPanel.Name = "m_MainPanel";
            this.m_MainPanel.Size = new System.Drawing.Size(622, 387);
            this.m_MainPanel.TabIndex = 1;
            // 
            // SettingsContainerWPF
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_MainPanel);
            this.Name = "NewSettingControl";
            this.Size = new System.Drawing.Size(625, 433);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
