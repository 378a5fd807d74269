namespace TORLELIX.DeviceDetailsView
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BackupRestoreConfigView.xaml
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Maintained this way due to its tight dependency with xaml page"), SuppressMessage("Microsoft.StyleCop.CSharp.LayoutRules", "SA1503:CurlyBracketsMustNotBeOmitted", Justification = "Maintained this way due to its tight dependency with xaml page")]
    public partial class BackupRestoreConfigView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackupRestoreConfigView" /> class.
        /// </summary>
        public BackupRestoreConfigView()
        {
            // Creates the project, firmware and alert panels declared in the markup; named
            // elements are null until this runs.
            this.InitializeComponent();
        }
    }
}
