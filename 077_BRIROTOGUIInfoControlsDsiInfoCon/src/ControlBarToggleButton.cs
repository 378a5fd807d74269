/*
 * A WPF toggle button for one control bar entry. Initialize copies the text, PNG image and tooltip
 * from the button info and keeps the control bar. Checking sends a pressed command and unchecking
 * a released one, each with the control bar owner's last written reference value. Initialize must
 * run before the first toggle, because both handlers dereference m_controlBar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using System.Drawing.Imaging;
using ElnoVan;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
    public partial class ControlBarToggleButton : ToggleButton
    {
        private IDsiControlBar m_controlBar;
        private IStdDrvControlBarButtonInfo m_buttonInfo;

        public ControlBarToggleButton()
        {
            InitializeComponent(); 
        }

        public void Initialize(IStdDrvControlBarButtonInfo info, IDsiControlBar controlBar)
        {
            buttonText.Text = info.ButtonText;  // fill the button panel with image and text.
            buttonImage.Source = info.ButtonImage.GetImageSource(ImageFormat.Png);
            m_controlBar = controlBar;
            ToolTip = info.ToolTipText;
            m_buttonInfo = info;
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // The reference value is read fresh at each toggle, so the command carries whatever
            // was last written, not the value at Initialize time.
            m_controlBar.SetCommandButtonPressed(m_buttonInfo, m_controlBar.Owner.Reference.InternalValue.LastWritten.Value_Data);  // Set button to down position.
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            m_controlBar.SetCommandButtonReleased(m_buttonInfo, m_controlBar.Owner.Reference.InternalValue.LastWritten.Value_Data);  // Set button to up position.
        }
    }
}
