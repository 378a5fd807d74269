/*
 * Label that shows the trimmed configuration text of the DSI device behind the module port it is
 * given. Assigning CurrentModulePort caches the port and its module and immediately calls
 * RefreshText, which reads IDsiDeviceInfo from the module's data.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ElnoVan;
using BRIROTO.ActionButton;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
    public partial class ConfigText : Label, IModuleControl
    {
        private ModulePort m_CurrentModulePort;
        private Module m_CurrentModule;

        public ConfigText()
        {
            InitializeComponent();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModulePort CurrentModulePort
        {
            [DebuggerStepThrough]
            get { return m_CurrentModulePort; }
            [DebuggerStepThrough]
            set
            {
                // When IsNull() is true, the setter returns early and the previous port, module
                // and text are kept.
                if (value.IsNull())
                    return;

                m_CurrentModulePort = value;
                m_CurrentModule = value.Module as Module;
                RefreshText();
            }
        }

        public void RefreshText()
        {
            // Reached when the port's Module is not a Module. The label is cleared here rather
            // than left showing the previous module's text.
            if (m_CurrentModule == null)
            {
                Text = "";
                return;
            }

            IDsiDeviceInfo deviceInfo;
            // Without device info, the current text is left unchanged.
            if (m_CurrentModule.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
            {
                Text = deviceInfo.ConfigText.Trim();
            }
        }
    }
}
