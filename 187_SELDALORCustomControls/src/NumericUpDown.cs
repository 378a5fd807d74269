using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELDALOR.CustomControls
{
    /// <summary>
    /// A text box for a number; the Up and Down keys step it by one. Value binds two-way.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public NumericUpDown()
        {
            Text = "0";
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).Text = ((decimal)e.NewValue).ToString(CultureInfo.CurrentCulture);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Value += e.Key == Key.Up ? 1 : -1;
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>Typed text becomes the value when it is a number; anything else is put back.</summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            decimal number;
            if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
            {
                Value = number;
            }
            Text = Value.ToString(CultureInfo.CurrentCulture);
            base.OnLostKeyboardFocus(e);
        }
    }
}
