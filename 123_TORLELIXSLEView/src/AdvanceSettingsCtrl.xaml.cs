/*
 * Code-behind for a parameter settings panel that only loads its markup; the parameterless
 * constructor passes a null parent control to the base.
 */
using System.Windows;
using System.Windows.Controls;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for AdvanceSettingsCtrl.xaml
    /// </summary>
    public partial class AdvanceSettingsCtrl : ParamsConfigUIBase
    {
        public AdvanceSettingsCtrl() : this(null) { }

        public AdvanceSettingsCtrl(FunctionBlockCtrl parentCtrl) : base(parentCtrl)
        {
            InitializeComponent();
        }
    }
}
