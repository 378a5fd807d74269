/*
 * Code-behind for the fault log configuration view; its constructor only builds the layout
 * declared in the XAML through InitializeComponent.
 */
namespace TORLELIX.DeviceDetailsView
{
    #region NameSpaces
    using System.Windows;
    using System.Windows.Controls;
    #endregion NameSpaces

    /// <summary>
    /// Interaction logic for FaultLogConfigView.xaml
    /// </summary>
    public partial class FaultLogConfigView : UserControl
    {
        public FaultLogConfigView()
        {
            this.InitializeComponent();
        }
    }
}
