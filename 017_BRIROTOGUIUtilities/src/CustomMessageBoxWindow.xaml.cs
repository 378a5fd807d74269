using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace BRIROTO.GUI.Utilities
{
	/// <summary>Interaction logic for CustomMessageBox.xaml</summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class CustomMessageBoxWindow : Window
	{
        /// <summary>
        /// Kept only so the XAML designer can create the window; calling it from code is a compile
        /// error, so use CustomMessageBox.Show.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use static method to show instead", true)]
        public CustomMessageBoxWindow()
		{
            InitializeComponent();
		}

        /// <summary>Creates a new instance of <see cref="CustomMessageBoxWindow"/></summary>
        /// <param name="text">Text to display</param>
        /// <param name="title">Window title</param>
        internal CustomMessageBoxWindow(string text, string title)
		{
			InitializeComponent();
			Loaded += CustomMessageBox_Loaded;
			// Caps the width at half the primary screen so long text wraps instead of stretching
			// the box.
			MaxWidth = SystemParameters.PrimaryScreenWidth / 2;
			messageTextBlock.Text = text;
			Title = title;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
		private const int GWL_STYLE = -16;
		private const int WS_SYSMENU = 0x80000;

        private void CustomMessageBox_Loaded(object sender, RoutedEventArgs e)
		{
			//Disable the "x" (close) button of the Window
			IntPtr hwnd = new WindowInteropHelper(this).Handle;
			// Clearing WS_SYSMENU removes the title-bar close button, so a button press is the
			// only way out. It must run on Loaded, after the window handle exists.
			SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
		}

		/// <summary>Button user pressed or -1 if no button pressed</summary>
        public int Ret { get { return m_ret; } }
		private int m_ret = -1;

		protected override void OnClosing(CancelEventArgs e)
		{
            // Refuses to close until a button sets m_ret, so Ret is never -1 after a normal close.
            // Closing is still allowed during shutdown so the dialog cannot block it.
            if (m_ret == -1 && !Environment.HasShutdownStarted)
				e.Cancel = true;
			base.OnClosing(e);
		}

		/// <summary>Adds a button</summary>
		/// <param name="text">Button text</param>
		/// <param name="tooltip">Tooltip</param>
		/// <param name="isDefault">Is it the default button</param>
		/// <param name="isCancel">Can it also be a cancel button</param>
        internal void AddButton(string text, string tooltip, bool isDefault, bool isCancel)
		{
			Button bt = new Button();
			bt.Margin = new Thickness(4);
			bt.Padding = new Thickness(4, 2, 4, 2);
			bt.MinWidth = 75;
			bt.Content = text;
			bt.ToolTip = tooltip;
			// The tag is the button's zero-based position, taken before it is added; for three
			// buttons the tags are 0, 1, 2, matching the order of the captions.
			bt.Tag = buttonGrid.Children.Count;
			bt.IsDefault = isDefault;
			bt.IsCancel = isCancel;
			bt.Click += Button_Click;
			buttonGrid.Children.Add(bt);
		}

        private void Button_Click(object sender, RoutedEventArgs e)
		{
			//We know the tag is an int because it was set in AddButton
			m_ret = (int)((FrameworkElement)sender).Tag;
			// m_ret is set before Close so OnClosing lets the window close.
			Close();
		}
	}
}
