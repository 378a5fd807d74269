/*
 * Code-behind for a muting settings panel that only loads its markup; the parameterless
 * constructor passes a null parent control to the base.
 */
using System.Windows;
using System.Windows.Controls;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for MutingAdvancedSettingsCtrl.xaml
    /// </summary>
    public partial class MutingAdvancedSettingsCtrl : ParamsConfigUIBase
    {
        public MutingAdvancedSettingsCtrl() : this(null) { }

        public MutingAdvancedSettingsCtrl(FunctionBlockCtrl parentCtrl) : base(parentCtrl)
        {
            InitializeComponent();
        }
    }
}
