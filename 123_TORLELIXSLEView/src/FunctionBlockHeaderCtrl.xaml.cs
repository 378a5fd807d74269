/*
 * Code-behind for a user control that only loads its XAML-defined content through
 * InitializeComponent and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for FunctionBlockHeaderCtrl.xaml
    /// </summary>
    public partial class FunctionBlockHeaderCtrl : UserControl
    {
        public FunctionBlockHeaderCtrl()
        {
            InitializeComponent();
        }
    }
}
