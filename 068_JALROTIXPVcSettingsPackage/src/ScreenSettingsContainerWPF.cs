/*
 * Hosts the WPF screen-settings editor inside a Windows Forms user control so that a Windows Forms
 * tool window can show it. The constructor builds the editor once and puts it in an ElementHost
 * that fills the designer-created panel. InitializeEditor then reloads the editor's values, and
 * EnableWindow turns the whole control off or on from any thread.
 */
namespace JALROTIX.PVcSettingsPackage
{
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;

    using JALROTIX.PVcBridgePackage.Interfaces;
    using JALROTIX.CommonLibrary.Runtime.SettingsManager;

    public partial class ScreenSettingsContainerWPF : System.Windows.Forms.UserControl
    {
        #region Paramteres

        private ScreenSettingsEditorWPF m_ScreenSettingsEditorWPF;

        private JALROTIX.PVcBridgePackage.Interfaces.IPVcSettingsManager m_Service = null;

        private ApplicationConfigService m_AppConfigService;

        #endregion

        public ScreenSettingsContainerWPF()
        {
            InitializeComponent();
            m_ScreenSettingsEditorWPF = new ScreenSettingsEditorWPF();

            //  HOST the ScreenSettings control
            ElementHost host = new ElementHost();
            m_MainPanel.Controls.Add(host);
            host.Child = m_ScreenSettingsEditorWPF;
            host.Dock = DockStyle.Fill;
            m_MainPanel.Dock = DockStyle.Fill;
        }

        public void InitializeEditor()
        {
            // With no settings service set, the runtime properties are not read, but the WPF
            // editor is still initialized.
            if (m_Service != null)
            {
                m_Service.GetRuntimeProperties(ref m_AppConfigService);
            }
            m_ScreenSettingsEditorWPF.InitializeEditor();
        }

        delegate void EnableWindowDelegate(bool bEnable);

        public void EnableWindow(bool bEnable)
        {
            // BeginInvoke queues the same call on the control's UI thread and returns at once, so
            // a background caller does not wait for the change to apply.
            if (this.InvokeRequired)
            {
                //  Since we are calling the UI elements, we switch to the UI thread if we are called from other sources
                this.BeginInvoke(new EnableWindowDelegate(EnableWindow), new object[] { bEnable });
                return;
            }

            this.Enabled = bEnable;
        }
    }
}
