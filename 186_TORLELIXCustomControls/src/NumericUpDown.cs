using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORLELIX.CustomControls
{
    /// <summary>
    /// A text box for a whole number between Minimum and Maximum; the Up and Down keys step it.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(int), typeof(NumericUpDown), new PropertyMetadata(0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(int), typeof(NumericUpDown), new PropertyMetadata(int.MaxValue));

        public NumericUpDown()
        {
            Text = "0";
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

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

        private static object CoerceValue(DependencyObject d, object value)
        {
            var control = (NumericUpDown)d;
            int number = (int)value;
            if (number < control.Minimum)
            {
                return control.Minimum;
            }
            return number > control.Maximum ? control.Maximum : number;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NumericUpDown)d;
            control.Text = ((int)e.NewValue).ToString(CultureInfo.CurrentCulture);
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

        /// <summary>
        /// Typed text becomes the value when it is a number; anything else is put back.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            int number;
            if (int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out number))
            {
                Value = number;
            }
            Text = Value.ToString(CultureInfo.CurrentCulture);
            base.OnLostFocus(e);
        }
    }

    /// <summary>
    /// A NumericUpDown that shows a hint (TipInfo) about its value as its tool tip.
    /// </summary>
    public class NumericUpDownWithTipInfo : NumericUpDown
    {
        public static readonly DependencyProperty TipInfoProperty = DependencyProperty.Register(
            "TipInfo", typeof(string), typeof(NumericUpDownWithTipInfo), new PropertyMetadata(null, OnTipInfoChanged));

        public string TipInfo
        {
            get { return (string)GetValue(TipInfoProperty); }
            set { SetValue(TipInfoProperty, value); }
        }

        private static void OnTipInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDownWithTipInfo)d).ToolTip = e.NewValue;
        }
    }
}
