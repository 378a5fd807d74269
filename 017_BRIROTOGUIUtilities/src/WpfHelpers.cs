/*
 * WPF helpers for showing validation errors in a WinForms-like style. Two attached properties give
 * an error icon's placement (default InsideRight) and border thickness (default 1).
 * WinFormsErrorTemplate loads a Style from the assembly's generic.xaml. ResendMouseClick, after it
 * handles a mouse button press or release, turns off its own hit testing and replays the same
 * button event through user32 mouse_event, so the click reaches whatever lies beneath it, then
 * turns hit testing back on.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace BRIROTO.GUI.Utilities
{
	public enum ErrorIconPlacement
	{
		OutsideLeft,
		InsideLeft,
		InsideRight,
		OutsideRight
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ResendMouseClick : ContentControl
	{
		[DllImport("user32.dll", EntryPoint = "mouse_event", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint cButtons, uint dwExtraInfo);

		/// <summary>
		/// Values are the Win32 MOUSEEVENTF_ flags for each button transition.
		/// </summary>
		private enum MouseEvent
		{
			LeftDown = 0x02,
			LeftUp = 0x04,
			RightDown = 0x08,
			RightUp = 0x10,
		}

		/// <summary>
		/// Kept out of the keyboard tab order.
		/// </summary>
		public ResendMouseClick()
		{
			IsTabStop = false;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			DoMouseClickSet(MouseEvent.LeftDown);
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			DoMouseClickSet(MouseEvent.LeftUp);
		}

		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonDown(e);
			DoMouseClickSet(MouseEvent.RightDown);
		}

		protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonUp(e);
			DoMouseClickSet(MouseEvent.RightUp);
		}

		// Buttons bust out of their containers, so send click back
		private void DoMouseClickSet(MouseEvent e)
		{
			// Hit testing is turned off before the replay so the injected event passes through
			// this control to the elements under it.
			IsHitTestVisible = false;

			// The replay is queued at ContextIdle, below input and render work, and the restore is
			// queued again at that priority instead of running inline, so it comes after work
			// already waiting at higher priority.
			Dispatcher.BeginInvoke(new Action<MouseEvent>(me =>
			{
				DoMouseClick(me);
				Dispatcher.BeginInvoke(new Action(() => IsHitTestVisible = true), DispatcherPriority.ContextIdle);
			}), DispatcherPriority.ContextIdle, e);
		}

		private void DoMouseClick(MouseEvent e)
		{
			// The cursor position relative to this control is converted to screen coordinates
			// before the event is sent.
			Point point = PointToScreen(Mouse.GetPosition(this));
			mouse_event((uint)e, (uint)point.X, (uint)point.Y, 0, 0);
		}
	}

	/// <summary>
	/// Holds only static members; the public constructor creates an instance with no state of its
	/// own.
	/// </summary>
	public class WpfHelpers : DependencyObject
	{
		public static readonly DependencyProperty ErrorIconPlacementProperty =
			DependencyProperty.RegisterAttached(
			  "ErrorIconPlacement", typeof(ErrorIconPlacement), typeof(WpfHelpers), 
			  new FrameworkPropertyMetadata(ErrorIconPlacement.InsideRight));

		public static readonly DependencyProperty ErrorIconBorderThicknessProperty =
			DependencyProperty.RegisterAttached(
			  "ErrorIconBorderThickness", typeof(Thickness), typeof(WpfHelpers), 
			  new FrameworkPropertyMetadata(new Thickness(1)));

		public WpfHelpers() { }

		/// <summary>
		/// Each read loads the resource dictionary anew and looks the style up by a
		/// ComponentResourceKey tied to ResendMouseClick; a key that is absent gives null.
		/// </summary>
		public static Style WinFormsErrorTemplate
		{
			get
			{
				ResourceDictionary dictionary = (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri("/BRIROTO.GUI.Utilities;component/Themes/generic.xaml", UriKind.Relative));
				ComponentResourceKey getKey = new ComponentResourceKey(typeof(ResendMouseClick), "winFormsErrorTemplate");

				return (Style)dictionary[getKey];
			}
		}

		/// <summary>
		/// These accessors take a FrameworkElement and read or write the attached values on that
		/// element.
		/// </summary>
		public static ErrorIconPlacement GetErrorIconPlacement(FrameworkElement element)
		{
			return (ErrorIconPlacement)element.GetValue(ErrorIconPlacementProperty);
		}

		public static void SetErrorIconPlacement(FrameworkElement element, ErrorIconPlacement errorIconPlacement)
		{
			element.SetValue(ErrorIconPlacementProperty, errorIconPlacement);
		}

		public static Thickness GetErrorIconBorderThickness(FrameworkElement element)
		{
			return (Thickness)element.GetValue(ErrorIconBorderThicknessProperty);
		}

		public static void SetErrorIconBorderThickness(FrameworkElement element, Thickness errorIconBorderThickness)
		{
			element.SetValue(ErrorIconBorderThicknessProperty, errorIconBorderThickness);
		}
	}
}
