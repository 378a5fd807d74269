/*
 * A numeric text box of at most two characters that clamps its value into Minimum..Maximum as the
 * text changes. It puts Minimum into an empty field when focus leaves, and Tab moves focus on
 * instead of typing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using ElnoVan;

namespace BRIROTO.GUI.Utilities
{
	public class ByteAddressTextBox : TextBox
	{
		public int Minimum
		{
			get { return (int)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public int Maximum
		{
			get { return (int)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public static readonly DependencyProperty MinimumProperty =
			 DependencyProperty.Register("Minimum", typeof(int), typeof(ByteAddressTextBox));
		public static readonly DependencyProperty MaximumProperty =
			 DependencyProperty.Register("Maximum", typeof(int), typeof(ByteAddressTextBox));

		public ByteAddressTextBox()
		{
			MaxLength = 2;
			AcceptsTab = true;
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			if (Text.Length == 0)
				Text = Minimum.ToString();

			base.OnLostFocus(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
			{
			}
			// move to the next control upon tab press
			else if (e.Key == Key.Tab)
			{
				// Marking Tab handled keeps the box, which accepts tabs, from inserting a tab
				// character; focus moves to the next control instead.
				e.Handled = true;
				this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}

			base.OnKeyDown(e);
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			int value;
			// Text that fails to parse counts as 0, so it is replaced by Minimum whenever Minimum
			// is above 0. Example: with Maximum 31, typing 45 sets Text to 31; that raises this
			// handler again, and 31 then passes unchanged.
			int.TryParse(Text, out value);
			if (Text == string.Empty)
			{
				base.OnTextChanged(e);
				return;
			}
			if (value > Maximum)
			{
				value = Maximum;
				Text = value.ToString();
			}
			else if (value < Minimum)
			{
				value = Minimum;
				Text = value.ToString();
			}

			base.OnTextChanged(e);
		}
	}
}
