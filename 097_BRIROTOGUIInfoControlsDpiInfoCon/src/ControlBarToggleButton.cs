/*
 * Adds a latching command button to the DPI control bar with the command's text, image and
 * tooltip. Checking it reports the command as pressed to the control bar, and unchecking it
 * reports it as released, so the command stays pressed for as long as the button is toggled on.
 * Initialize must run before the button is toggled.
 */
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls.Primitives;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI.NetworkIo;
using ElnoVan;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    public partial class ControlBarToggleButton : ToggleButton
    {
        private IDpiControlBar m_controlBar;
        private IStdDrvControlBarButtonInfo m_buttonInfo;

        public ControlBarToggleButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs to run before any toggle, because the Checked and Unchecked handlers use the
        /// stored control bar and info.
        /// </summary>
        public void Initialize(IStdDrvControlBarButtonInfo info, IDpiControlBar controlBar)
        {
            buttonText.Text = info.ButtonText;
            buttonImage.Source = info.ButtonImage.GetImageSource(ImageFormat.Png);
            m_controlBar = controlBar;
            ToolTip = info.ToolTipText;
            m_buttonInfo = info;
        }

        /// <summary>
        /// The command stays pressed until the button is unchecked, not just while the mouse is
        /// held down.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            m_controlBar.SetCommandButtonPressed(m_buttonInfo);
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            m_controlBar.SetCommandButtonReleased(m_buttonInfo);
        }
    }
}
