/*
 * Code-behind for a plain user control that only loads its XAML markup and holds no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for Muting2SensorTTypeCtrl.xaml
    /// </summary>
    public partial class Muting2SensorTTypeCtrl : UserControl
    {
        public Muting2SensorTTypeCtrl()
        {
            InitializeComponent();
        }
    }
}
