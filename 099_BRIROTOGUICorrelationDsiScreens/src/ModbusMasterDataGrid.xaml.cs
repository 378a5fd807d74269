/*
 * Code-behind for the ModbusMasterDataGrid WPF user control; the constructor only loads its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    /// <summary>
    /// Interaction logic for ModbusMasterDataGrid.xaml
    /// </summary>
    public partial class ModbusMasterDataGrid : UserControl
    {
        public ModbusMasterDataGrid()
        {
            InitializeComponent();
        }
    }
}
