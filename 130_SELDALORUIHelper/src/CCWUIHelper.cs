using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Globalization;
using SELDALOR.Micro800.Globalization;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Input;

namespace SELDALOR.UIHelper
{
    /// <summary>
    /// This is used to customize the display of enum in combo boex
    /// </summary>
    /// <typeparam name="TEnum"></typeparam>
    public class CCWEnumListConverter<TEnum> : ObservableCollection<string>, IValueConverter
    {
        public CCWEnumListConverter()
        {
            string[] names = Enum.GetNames(typeof(TEnum));
            foreach (string name in names)
            {
                // The resource key is "<EnumTypeName>_<MemberName>". Entries are added in
                // Enum.GetNames order, so each list index matches the position of the enum member
                // with that name.
                string key = typeof(TEnum).Name + "_" + name;
                string localizedName = PresentationAndUIRes.ResourceManager.GetString(key, PresentationAndUIRes.Culture);
                this.Add(localizedName);
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Passes the enum value through as its integer value, which the combo box uses as the
            // selected index. This matches the list position only when the members are numbered 0,
            // 1, 2, and so on in declaration order.
            int index = (int)value;
            return index;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = (int)value;
            Array enumValues = Enum.GetNames(typeof(TEnum));

            // An out-of-range index, such as -1 when nothing is selected, falls back to the first
            // member.
            if (index < 0 || index >= enumValues.Length)
            {
                index = 0; ;
            }
            TEnum enumValue = (TEnum)Enum.Parse(typeof(TEnum), enumValues.GetValue(index) as string, true);
            return enumValue;
        }
    }
    /// <summary>
    /// This is used to bind conver system icon to image source
    /// </summary>
    [ValueConversion(typeof(string), typeof(BitmapSource))]
    public class StatusToImageConverter : IValueConverter
    {
        /// <summary>
        /// convert system icon to image source,the ui effect is
        /// Image Source="{Binding Source={x:Static SystemIcons.Error}}"
        /// </summary> 
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Icon icon = null;

            // A non-empty converter parameter takes precedence over the bound value. Either one
            // must be the name of a public static SystemIcons property, such as Error. A name that
            // does not exist makes GetProperty return null and the call throws.
            if (parameter != null && parameter.ToString() != string.Empty)
            {

                icon = (Icon)typeof(SystemIcons).GetProperty(parameter.ToString(), BindingFlags.Static | BindingFlags.Public).GetValue(null, null);
            }
            else
                if (value != null && value.ToString() != string.Empty)
            {
                icon = (Icon)typeof(SystemIcons).GetProperty(value.ToString(), BindingFlags.Static | BindingFlags.Public).GetValue(null, null);
            }
            if (icon != null)
            {
                // The icon is copied at its native size into a WPF BitmapSource.
                BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                return bitmapSource;
            }
            return null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Supports one-way bindings only.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Converter numeric value to string with trailing "0" or "."
    /// eg: the original value is: 1 ---> "1.0"
    ///     the original value is: 0 ---> "0.0"
    /// </summary>
    public class NumericValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string numericString = string.Empty;

                if (value is float)
                {
                    float val = System.Convert.ToSingle(value);
                    // Infinity returns at once so that no separator or "0" is appended to the
                    // infinity symbol.
                    if (float.IsInfinity(val))
                    {
                        return val.ToString();
                    }
                    numericString = val.ToString(); ;
                }
                else if (value is double)
                {
                    double val = System.Convert.ToDouble(value);
                    if (double.IsInfinity(val))
                    {
                        return val.ToString();
                    }
                    numericString = val.ToString();
                }
                else if (value is decimal)
                {
                    numericString = System.Convert.ToDecimal(value).ToString();
                }
                else
                {
                    // Integers and other non-floating values bypass the suffix. A null value
                    // throws here and ends in the catch, so the result falls through to an empty
                    // string.
                    return value.ToString();
                }

                // Appends the current culture's separator plus "0" only when the text has no
                // exponent and either lacks the separator or starts with it (IndexOf <= 0). With
                // "." as separator, 1 gives "1.0" and 0 gives "0.0", while 1.5 stays "1.5" and
                // 1E+20 stays as is.
                if (!string.IsNullOrEmpty(numericString) && !numericString.ToUpper().Contains("E") && (numericString.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) <= 0))
                {
                    numericString = numericString + NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "0";
                    return numericString;
                }

            }
            catch
            {
                //if the value is null or cannot be converted.just go on to the default return value;
            }
            // Reached when the value already has a decimal part, is in exponent form, or
            // conversion threw.
            return value != null ? value.ToString() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here, because ToString is called before the check. An empty
            // string returns a boxed int 0 whatever the target type is.
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return 0;
            }

            // The switch picks the parser from the target type. Every TryParse failure leaves its
            // variable at 0, so text that cannot be parsed becomes zero and raises no binding
            // error.
            TypeCode code = Type.GetTypeCode(targetType);
            switch (code)
            {
                case TypeCode.SByte:
                    {
                        sbyte val = 0;
                        sbyte.TryParse(value.ToString(), out val);
                        return val;
                    }
                case TypeCode.Byte:
                    {
                        byte val = 0;
                        byte.TryParse(value.ToString(), out val);
                        return val;
                    }
                case TypeCode.Int16:
                    {
                        Int16 val = 0;
                        Int16.TryParse(value.ToString(), out val);
                        return val;
                    }
                case TypeCode.UInt16:
                    {
                        System.UInt16 val = 0;
                        System.UInt16.TryParse(value.ToString(), out val);
                        return val;
                    }
                case TypeCode.Int32:
                    {
                        Int32 val = 0;
                        Int32.TryParse(value.ToString(), out val);
                        return val;
                    }
                case TypeCode.UInt32:
                    {
                        System.UInt32 val = 0;
                        System.UInt32.TryParse(value.ToString(), out val);
                        return val;
                    }
                case TypeCode.Int64:
                    {
                        Int64 val = 0;
                        Int64.TryParse(value.ToString(), out val);
                        return val;
                    }
                case TypeCode.UInt64:
                    {
                        UInt64 val = 0;
                        UInt64.TryParse(value.ToString(), out val);
                        return val;
                    }
                case TypeCode.Single:
                    {
                        // The text is parsed as a double first and then handed to RoundToSingle.
                        // When parsing fails, a boxed double 0 is returned, not a float.
                        double val = 0;
                        if (double.TryParse(value.ToString(), out val))
                        {
                            return TorvaZa.ConnectedComponentsWorkbench.Utilities.MathUtils.RoundToSingle(val);
                        }
                        return val;
                    }
                case TypeCode.Double:
                    {
                        double val = 0;
                        double.TryParse(value.ToString(), out val);
                        return val;
                    }
                case TypeCode.Decimal:
                    {
                        decimal val = 0;
                        decimal.TryParse(value.ToString(), out val);
                        return val;
                    }

                default:
                    // Non-numeric target types get the input returned unchanged.
                    return value;
            }
        }
    }
    /// <summary>
    /// Combinates the boolean values from a group of bindings
    /// </summary>
    public enum LogicalOperator
    {
        /// <summary>
        /// Boolean OR
        /// </summary>
        Or,

        /// <summary>
        /// Boolean AND
        /// </summary>
        And,

        /// <summary>
        /// Boolean NOT AND (NOR)
        /// </summary>
        Nor
    }
    /// <summary>
    /// Converts multiple boolean values to a single value using the specified logical operator
    /// </summary>
    public class MultiBoolConverter : IMultiValueConverter
    {
        /// <summary>
        /// Combines a series of Boolean values
        /// </summary>
        /// <param name="values">The list of values to combine.</param>
        /// <param name="targetType">The target type - only bool is supported.</param>
        /// <param name="parameter">The logical operator to use (from the LogicalOperator enum).</param>
        /// <param name="culture">The culture to use when converting. Ignored.</param>
        /// <returns>The combined boolean value.</returns>
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            LogicalOperator op = LogicalOperator.Or;

            if (parameter != null)
            {
                try
                {
                    // A parameter that is not a string, or does not name a member
                    // (case-insensitive), throws. The catch then keeps the default Or.
                    op = (LogicalOperator)Enum.Parse(typeof(LogicalOperator), parameter as string, true);
                }
                catch { }
            }

            // The seed is the identity of the operator: false for Or, and true for And and Nor.
            // With an empty values array, Or gives false and And or Nor give true.
            var result = (op == LogicalOperator.And || op == LogicalOperator.Nor);

            try
            {
                foreach (var value in values)
                {
                    switch (op)
                    {
                        case LogicalOperator.Or:
                            // Any entry that is not a bool, including
                            // DependencyProperty.UnsetValue while a binding is unresolved, counts
                            // as false.
                            result |= (value is bool ? (bool)value : false);
                            break;
                        case LogicalOperator.And:
                            result &= (value is bool ? (bool)value : false);
                            break;
                        case LogicalOperator.Nor:
                            // Nor is true only when every entry is a bool equal to false. Any
                            // non-bool entry makes the result false.
                            result &= (value is bool ? !(bool)value : false);
                            break;
                        default:
                            result = false;
                            break;
                    };
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Always returns null, MultiBoolConverter cannnot convert back
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    /// <summary>
    /// Multi-bool to visibility value converter 
    /// Converts a multi-bool to a visibility value using the specified logical operator
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class MultiBoolToVisibilityConverter : MultiBoolConverter
    {
        /// <summary>
        /// Converts a series of Boolean values to a single Visibility value
        /// </summary>
        /// <param name="values">The list of values to combine.</param>
        /// <param name="targetType">The target type - only Visibility is supported.</param>
        /// <param name="parameter">The logical operator to use (from the LogicalOperator enum).</param>
        /// <param name="culture">The culture - ignored.</param>
        /// <returns>The combined visibility value.</returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The base class always returns a bool, so this cast is sound. False maps to Collapsed
            // rather than Hidden, so the element takes up no layout space.
            bool result = (bool)base.Convert(values, targetType, parameter, culture);

            return (result == false ? Visibility.Collapsed : Visibility.Visible);
        }
    }

    /// <summary>
    /// Used to set an access key scope for Tabcontrols
    /// </summary>
    public static class AccessKeysManagerScoping
    {
        #region IsEnabled

        /// <summary>
        /// IsEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
            typeof(bool), typeof(AccessKeysManagerScoping),
            new PropertyMetadata(false,
                new PropertyChangedCallback(OnIsEnabledChanged)));

        /// <summary>
        /// Gets the value of the IsEnabled attached property for a specified DependencyObject.
        /// </summary>
        /// <param name="d">The DependencyObject from which the property value is read.</param>
        /// <returns>The IsEnabled property value for the element.</returns>
        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static bool GetIsEnabled(DependencyObject d)
        {
            return (bool)d.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// Sets the value of the IsEnabled attached property to a specified DependencyObject.
        /// </summary>
        /// <param name="d">The DependencyObject to which the property value is written.</param>
        /// <param name="value">Sets the IsEnabled value.</param>
        public static void SetIsEnabled(DependencyObject d, bool value)
        {
            d.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every change of the attached property: true subscribes the element to
            // access-key presses, and false unsubscribes it.
            if (d == null)
            {
                return;
            }
            // create scope per parent when property value is true otherwise remove.
            if ((bool)e.NewValue)
                AccessKeyManager.AddAccessKeyPressedHandler(d, HandleAccessKeyPressed);
            else
                AccessKeyManager.RemoveAccessKeyPressedHandler(d, HandleAccessKeyPressed);
        }

        private static void HandleAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            // first lets confirm we arent in the scope.
            var element = Keyboard.FocusedElement as FrameworkElement;
            // With no focused FrameworkElement, the press is left to the default scope.
            if (element == null)
                return;

            // When the handling element itself has focus, its own access keys stay in effect.
            if (sender == element)
                return;

            // get the root element and iterate tree.
            var parent = (DependencyObject)element;

            // Walks downward from the focused element through single-child chains. If the sender
            // appears as a direct child, the focus counts as inside the sender and the scope is
            // left unchanged.
            while (parent != null)
            {
                var childCount = VisualTreeHelper.GetChildrenCount(parent);

                for (int i = 0; i < childCount; i++)
                {
                    if (VisualTreeHelper.GetChild(parent, i) == sender)
                    {
                        // hit lets get out quickly!
                        return;
                    }
                }

                // A branch point with more than one child, or a leaf, ends the walk. The scope is
                // then set to the sender so that its access keys do not fire from outside it.
                if (childCount > 1)
                {
                    // we hit something!
                    // so lets set the scope to the sender.
                    e.Scope = sender;
                    return;
                }
                else if (childCount == 1)
                {
                    parent = VisualTreeHelper.GetChild(parent, 0);
                }
                else
                {
                    // we hit the end of the branch.?
                    e.Scope = sender;
                    return;
                }
            }
        }

        #endregion IsEnabled
    }
}
