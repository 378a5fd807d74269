/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
namespace SELDALOR.IOFramework {
    using System.Windows.Controls;

    /// <summary>
    /// XAMLModuleGeneralPage
    /// </summary>
    public partial class XAMLModuleGeneralPage : UserControl {

        /// <summary>
        /// XAMLModuleGeneralPage
        /// </summary>
        public XAMLModuleGeneralPage() {
            this.InitializeComponent();
        }
    }
}
