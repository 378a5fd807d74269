/*
 * Code-behind for the ModbusSlaveDataGrid WPF user control; the constructor only loads its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    /// <summary>
    /// Interaction logic for ModbusSlaveDataGrid.xaml
    /// </summary>
    public partial class ModbusSlaveDataGrid : UserControl
    {
        public ModbusSlaveDataGrid()
        {
            InitializeComponent();
        }
    }
}
