using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.ProcessDisplay;

namespace BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay
{
    /// <summary>
    /// Shows one ProcessDisplayControl for each process display slot of the current port; the
    /// slots look their parameters up in this control's Parameters.
    /// </summary>
    public class ProcessDisplayCollectionControl : UserControl
    {
        private readonly FlowLayoutPanel m_panel = new FlowLayoutPanel();
        private ModulePort m_currentModulePort;

        public ProcessDisplayCollectionControl()
        {
            m_panel.Dock = DockStyle.Fill;
            m_panel.AutoScroll = true;
            Controls.Add(m_panel);
        }

        /// <summary>
        /// The parameters of the port shown, or null when the port has no process display.
        /// </summary>
        public IDpiParameterClass Parameters { get; private set; }

        public ModulePort CurrentModulePort
        {
            get { return m_currentModulePort; }
            set
            {
                m_currentModulePort = value;
                while (m_panel.Controls.Count > 0)
                {
                    m_panel.Controls[0].Dispose();
                }
                Parameters = null;

                // As for the other DPI controls, the real module is used, else the virtual one.
                DpiPort port = ReferenceEquals(value, null) ? null : value.Module as DpiPort;
                if (ReferenceEquals(port, null)) return;
                BRIROTO.DataModel.Module module = port.Real ?? port.Virtual;

                IDpiProcessDisplay processDisplay;
                IDpiParameterClass parameters;
                if (ReferenceEquals(module, null)
                    || !module.Data_TryGetValue<IDpiProcessDisplay>(out processDisplay) || !processDisplay.IsSupported
                    || !module.Data_TryGetValue<IDpiParameterClass>(out parameters))
                {
                    return;
                }

                Parameters = parameters;
                foreach (IDpiProcessDisplayInstance instance in processDisplay.ProcessDisplays.Values)
                {
                    m_panel.Controls.Add(new ProcessDisplayControl(instance, this));
                }
            }
        }
    }
}
