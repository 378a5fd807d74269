/*
 * Code-behind of a WPF user control that only loads the layout defined in its XAML.
 */
namespace TORLELIX.DeviceDetailsView
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SerialPortConfigView.xaml
    /// </summary>
    public partial class SerialPortConfigView : UserControl
    {
        public SerialPortConfigView()
        {
            // Until this loads the markup, the control is empty and its named elements are null.
            this.InitializeComponent();
        }
    }
}
