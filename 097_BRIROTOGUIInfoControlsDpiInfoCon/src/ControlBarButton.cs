/*
 * Adds one press-style command button to the DPI control bar, showing the command's text, image
 * and tooltip. Pressing the left mouse button reports the command as pressed to the control bar,
 * and releasing it reports it as released. Initialize must run before any mouse input, because the
 * handlers use the control bar and button info it stores.
 */
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI.NetworkIo;
using ElnoVan;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    public partial class ControlBarButton : Button
    {
        /// <summary>
        /// Control bar that receives press and release notices; set only by Initialize.
        /// </summary>
        private IDpiControlBar m_controlBar;
        /// <summary>
        /// Describes the command this button sends; it is passed back to the control bar on each
        /// press and release.
        /// </summary>
        private IStdDrvControlBarButtonInfo m_buttonInfo;

        public ControlBarButton()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true because Button marks left-button mouse
            // events handled while processing a click, so a normal handler would not see the
            // press.
            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(Button_MouseDown), true);
            // The release is registered the same way, so every press that reached the control bar
            // is matched by a release.
            AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Button_MouseUp), true);
        }

        /// <summary>
        /// The image is converted to a PNG-backed WPF image source.
        /// </summary>
        public void Initialize(IStdDrvControlBarButtonInfo info, IDpiControlBar controlBar)
        {
            buttonText.Text = info.ButtonText;
            buttonImage.Source = info.ButtonImage.GetImageSource(ImageFormat.Png);
            m_controlBar = controlBar;
            ToolTip = info.ToolTipText;
            m_buttonInfo = info;
        }

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            m_controlBar.SetCommandButtonPressed(m_buttonInfo);
        }

        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            m_controlBar.SetCommandButtonReleased(m_buttonInfo);
        }
    }
}
