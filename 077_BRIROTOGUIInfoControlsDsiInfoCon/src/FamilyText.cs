/*
 * Label that shows the trimmed family text of the DSI device behind its module port. The
 * CurrentModulePort setter caches the port and its module and calls RefreshText at once. Unlike
 * ConfigText, a module without device info shows a fixed fallback string.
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
    public partial class FamilyText : Label, IModuleControl
    {
        private ModulePort m_CurrentModulePort;
        private Module m_CurrentModule;

        public FamilyText()
        {
            InitializeComponent();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ModulePort CurrentModulePort
        {
            [DebuggerStepThrough]
            get { return m_CurrentModulePort; }
            [DebuggerStepThrough]
            set
            {
                // When IsNull() is true, the previous port and module are kept and nothing is
                // refreshed.
                if (value.IsNull())
                    return;

                m_CurrentModulePort = value;
                m_CurrentModule = value.Module as Module;
                RefreshText();
            }
        }

        public void RefreshText()
        {
            // A port whose Module is not a Module leaves the previous text in place.
            if (m_CurrentModule == null)
                return;

            IDsiDeviceInfo deviceInfo;
            if (m_CurrentModule.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
            {
                Text = deviceInfo.FamilyText.Trim();
                return;
            }

            Text = "Unknown Device Type";
        }
    }
}
