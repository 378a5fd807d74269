/*
 * Code-behind for the Modbus mapping configuration view; it only builds the layout declared in its
 * XAML.
 */
namespace TORLELIX.DeviceDetailsView
{
    using System.Windows.Controls;

    /// <summary>
    ///   Interaction logic for ModbusMappingConfigView.xaml
    /// </summary>
    public partial class ModbusMappingConfigView : UserControl
    {
        public ModbusMappingConfigView()
        {
            this.InitializeComponent();
        }
    }
}
