/*
 * Code-behind for the Quick Start view; its handler scrolls the tips pane by the raw wheel delta.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace SELDALOR.QuickStart
{
	public partial class QuickStartControl : UserControl
	{
		public QuickStartControl()
		{
			InitializeComponent();
		}

		#region UI event handlers

		private void QuickTipsScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			ScrollViewer scrollviewer = (ScrollViewer)sender;
			// A notch up (Delta 120) lowers the offset by 120; marking handled stops the default
			// scroll from also running.
			scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - e.Delta);
			e.Handled = true;
		}

		#endregion
	}
}
