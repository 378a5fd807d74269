/*
 * Code-behind for the MismatchGrid WPF user control; it only loads the control's XAML markup.
 */
using System.Windows.Controls;
using System.Windows;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    /// <summary>
    /// Interaction logic for MismatchGrid.xaml
    /// </summary>
    public partial class MismatchGrid : UserControl
    {
        public MismatchGrid()
        {
            InitializeComponent();
        }
    }
}
