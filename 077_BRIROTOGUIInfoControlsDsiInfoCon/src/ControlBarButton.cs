using System.Windows.Controls;
using System.Windows.Input;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using System.Drawing.Imaging;
namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
    public partial class ControlBarButton : Button
    {
        private IDsiControlBar m_controlBar;
        private IStdDrvControlBarButtonInfo m_buttonInfo;

        public ControlBarButton()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true because Button marks left mouse events
            // handled, which would otherwise keep these handlers from running.
            this.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(Button_MouseDown), true); // check for the mouse press down event.
            this.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Button_MouseUp), true); // check for the mouse press up event.
        }

        /// <summary>
        /// Must be called before the first mouse press; the mouse handlers dereference the control
        /// bar and button info without a null check.
        /// </summary>
        public void Initialize(IStdDrvControlBarButtonInfo info, IDsiControlBar controlBar)
        {
            buttonText.Text = info.ButtonText; // Fill button panel with info blocks for each button.
            buttonImage.Source = info.ButtonImage.GetImageSource(ImageFormat.Png);
            this.m_controlBar = controlBar;
            ToolTip = info.ToolTipText;
            m_buttonInfo = info;
        }

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The press is sent together with the reference value that was last written, so the
            // command carries the current reference.
            m_controlBar.SetCommandButtonPressed(m_buttonInfo, m_controlBar.Owner.Reference.InternalValue.LastWritten.Value_Data);  // Set the mouse button down even for the button.
        }

        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Release mirrors the press, so the drive sees the command held only while the mouse
            // button is down.
            m_controlBar.SetCommandButtonReleased(m_buttonInfo, m_controlBar.Owner.Reference.InternalValue.LastWritten.Value_Data);  // Set the mouse button up even for the button.
        }
    }
}
