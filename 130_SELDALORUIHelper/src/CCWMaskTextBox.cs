using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELDALOR.UIHelper
{
    /// <summary>
    /// The number format a masked text box accepts (by data type: Sext/Uext 8 bit, Dint/Udint
    /// 16 bit, Decimal/Uint 32 bit, Lint/Ulint 64 bit, Real/Lreal floating point).
    /// </summary>
    public enum MaskType
    {
        Hex,
        Sext,
        Uext,
        Dint,
        Udint,
        Decimal,
        Uint,
        Lint,
        Ulint,
        Real,
        Lreal,
    }

    /// <summary>
    /// A text box that takes only the characters its Mask allows; Mask may also be set on any
    /// TextBox.
    /// </summary>
    public class CCWMaskTextBox : TextBox
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.RegisterAttached(
            "Mask", typeof(MaskType), typeof(CCWMaskTextBox), new FrameworkPropertyMetadata(MaskType.Hex, OnMaskChanged));

        public MaskType Mask
        {
            get { return (MaskType)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        private static void OnMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox != null)
            {
                textBox.PreviewTextInput -= OnPreviewTextInput;
                textBox.PreviewTextInput += OnPreviewTextInput;
            }
        }

        private static void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var mask = (MaskType)((DependencyObject)sender).GetValue(MaskProperty);
            e.Handled = !e.Text.All(c => IsAllowed(mask, c));
        }

        private static bool IsAllowed(MaskType mask, char c)
        {
            if (char.IsDigit(c))
            {
                return true;
            }

            switch (mask)
            {
                case MaskType.Hex:
                    return "abcdefABCDEF".IndexOf(c) >= 0;
                case MaskType.Sext:
                case MaskType.Dint:
                case MaskType.Decimal:
                case MaskType.Lint:
                    return c == '-';
                case MaskType.Real:
                case MaskType.Lreal:
                    return "-+.eE".IndexOf(c) >= 0;
                default:
                    return false;
            }
        }
    }
}
