/*
 * Code-behind for the ModbusDiffsGrid WPF user control; the constructor only loads the control's
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    /// <summary>
    /// Interaction logic for ModbusDiffsGrid.xaml
    /// </summary>
    public partial class ModbusDiffsGrid : UserControl
    {
        public ModbusDiffsGrid()
        {
            InitializeComponent();
        }
    }
}
