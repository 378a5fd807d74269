using System.Windows;
using System.Windows.Controls;

namespace BRIROTO.GUI.Properties.DsiProperties.ConfigRev
{
    /// <summary>
    /// Interaction logic for DsiConfigRev.xaml
    /// </summary>
    public partial class DsiConfigRev : UserControl
    {
        private DsiConfigRevViewModel m_viewModel;
        public DsiConfigRevViewModel ViewModel { get { return m_viewModel; } }


        public DsiConfigRev()
        {
            InitializeComponent();

            // pull our viewmodel data from out xaml resources
            this.m_viewModel = (DsiConfigRevViewModel)this.FindResource("dsiConfigRevViewModel");
        }
    }
}
