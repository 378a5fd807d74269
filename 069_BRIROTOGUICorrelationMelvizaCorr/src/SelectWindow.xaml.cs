/*
 * Shows a modal choice between an entire-node action and a current-module action, with a path
 * display that a caller-supplied callback can change. Callers construct the window, call
 * Initialize with a SelectWindowData, show it, then read SelectChoice. Initialize stores the data
 * in m_data first, because UpdatePathData and the click handlers read the button data, callback,
 * help host and topic from it. Changing the path re-runs UpdatePathData, which resets button
 * enablement and redraws each button image in colour or grayscale to match.
 */
namespace BRIROTO.GUI.Correlation.MelvizaCorrelation
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using BRIROTO.BasicObjects;
    using BRIROTO.GUI.Utilities;
    using ElnoVan;

    /// <summary>
    /// Interaction logic for SelectWindow.xaml
    /// </summary>
    public partial class SelectWindow : Window
    {
        private SelectWindowData m_data;

        /// <summary>
        /// Initializes a new instance of the SelectWindow.
        /// </summary>
        public SelectWindow()
        {
            // Stays Cancel unless one of the two main buttons is clicked; the cancel button and
            // closing the window leave it unchanged.
            this.SelectChoice = SelectChoice.Cancel;
            // Right-to-left UI cultures mirror the whole layout, set here before
            // InitializeComponent builds the controls.
            if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            this.InitializeComponent();
        }

        public SelectChoice SelectChoice { get; set; }

        public void Initialize(SelectWindowData data)
        {
            // Must be stored before UpdatePathData runs, since it reads the button data from
            // m_data.
            m_data = data;

            Title = data.Title;

            this.UpdatePathData(data.PathData);

            // With no callback the change button is disabled, so its click handler is not reached.
            changeButton.IsEnabled = data.ChangeButtonCallback.IsNotNull();

            // Cleared first so calling Initialize again does not add a second options control.
            advancedOptionsGrid.Children.Clear();
            if (data.AdvancedOptions.IsNotNull())
            {
                advancedOptionsGrid.Children.Add(data.AdvancedOptions);
            }

            if (string.IsNullOrEmpty(data.InstructionText))
            {
                instructionLabel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                instructionLabel.Visibility = System.Windows.Visibility.Visible;
                instructionLabel.Content = data.InstructionText;
            }
        }

        private void UpdatePathData(ChangePathData data)
        {
            pathTextBox.Text = data.PathText;

            // Enabled states are set before UpdateMainButtonData, which reads button.IsEnabled to
            // choose colour or grayscale rendering.
            entireNodeButton.IsEnabled = data.EntireNodeButtonEnable;
            currentModuleButton.IsEnabled = data.CurrentModuleButtonEnable;

            this.UpdateMainButtonData(m_data.EntireNodeButtonData, entireNodeButton, entireNodeImage, entireNodeLabel, entireNodeColumn);
            this.UpdateMainButtonData(m_data.CurrentModuleButtonData, currentModuleButton, currentModuleImage, currentModuleLabel, currentModuleColumn);
        }

        private void UpdateMainButtonData(SelectWindowButtonData data, Button button, Image image, Label label, ColumnDefinition column)
        {
            // Missing button data hides that button by collapsing its grid column to zero width;
            // present data restores a 1* column.
            if (data.IsNull())
            {
                column.Width = new GridLength(0, GridUnitType.Pixel);
                button.Tag = null;
                return;
            }

            column.Width = new GridLength(1, GridUnitType.Star);

            button.Tag = data;

            // The image must be a BitmapSource for the casts below to succeed.
            if (button.IsEnabled)
            {
                image.OpacityMask = null;
                image.Source = (BitmapSource)data.Image;
            }
            else
            {
                // Gray32Float carries no alpha channel, so the original image is reused as an
                // opacity mask to keep its transparent areas transparent.
                image.OpacityMask = new ImageBrush(data.Image);
                image.Source = new FormatConvertedBitmap((BitmapSource)data.Image, PixelFormats.Gray32Float, null, 0);
            }

            label.Content = data.LabelText;
            label.IsEnabled = button.IsEnabled;
        }

        private void entireNodeButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.SelectChoice = SelectChoice.EntireNode;
            DialogResult = true;
            this.Close();
        }

        private void currentModuleButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.SelectChoice = SelectChoice.CurrentModule;
            DialogResult = true;
            this.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // SelectChoice is not changed here, so the caller reads Cancel.
            DialogResult = false;
            this.Close();
        }

        private void changeButton_Click(object sender, RoutedEventArgs e)
        {
            var parent = new Win32WindowWrapperWpf(new WindowInteropHelper(this).Handle);
            // The callback gets this window's handle as its owner; on failure the error is shown
            // and the current path and button states are kept.
            var response = m_data.ChangeButtonCallback(parent);

            if (!response.ResultInfo.IsSuccess)
            {
                TaskManager.ShowIfError(
                    response.ResultInfo,
                    new Win32WindowWrapper(new WindowInteropHelper(this).Handle));
                return;
            }

            this.UpdatePathData(response.ResponseData);
        }

        private void Help_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Help opens only when both a host and a non-empty topic were supplied.
            if (m_data.AppHost.IsNotNull() && !string.IsNullOrEmpty(m_data.HelpTopic))
            {
                m_data.AppHost.DisplayHelpTopic(m_data.HelpTopic);
            }
        }
    }
}
