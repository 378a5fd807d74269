using System.Windows.Forms;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    /// <summary>
    /// <see cref="UserControl"/> for changing character DPI drive parameters.
    /// </summary>
    public partial class DpiParameterChar : UserControl
    {
        public DpiParameterChar()
        {
            InitializeComponent();
        }
    }
}
