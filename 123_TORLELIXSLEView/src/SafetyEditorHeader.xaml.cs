using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using TORLELIX.SLE.ViewModel;
using TORLELIX.Utility;
using System.Windows.Input;
using TORLELIX.ContextHelper;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for SafetyEditorHeader.xaml
    /// </summary>
    public partial class SafetyEditorHeader : UserControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SafetyEditorHeader"/> class.
        /// </summary>
        public SafetyEditorHeader()
        {
            InitializeComponent();
            // Colours come from the shell colour table, so the toolbar matches the host's tool
            // strips.
            toolbarPanel.Background = new SolidColorBrush(ShellColorTable.Instance.ToolStripContentPanelGradientBegin);
            commonToolbar.Background = new SolidColorBrush(ShellColorTable.Instance.ToolStripGradientBegin);
        }
        #endregion

        /// <summary>
        /// ToolBar's SizeChanged event handler
        /// </summary>
        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Display overflow button if there're items to overflow
            ToolBar toolBar = sender as ToolBar;
            // Looks for the overflow part by name in the toolbar template; a template without
            // "OverflowGrid" leaves overflow visibility alone.
            FrameworkElement elem = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (elem != null)
            {
                if (toolBar.HasOverflowItems)
                {
                    elem.Visibility = Visibility.Visible;
                }
                else
                {
                    elem.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Injects the dependencies.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public void InjectDependencies(SafetyEditorHeaderVM vm)
        {
            DataContext = vm;
        }

        /// <summary>
        /// Handles the Click event of the OnlineMonitorTester control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnlineMonitorTester_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the DataContext is a SafetyEditorHeaderVM, set by InjectDependencies;
            // otherwise headerVM is null and this throws.
            SafetyEditorHeaderVM headerVM = DataContext as SafetyEditorHeaderVM;
            SafetyEditorVM editorVM = headerVM.EditorVM;
            OnlineMonitorSimulatorWnd wnd = new OnlineMonitorSimulatorWnd(editorVM);
            wnd.Show();
        }

        private void ReportButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Sets the help keyword on hover, so help requested while over the report button opens
            // the report generation topic.
            BELMEMEXContextHelper.SetHelpKeyword(HelpKeywords.ReportGeneration);
        }
    }
}
