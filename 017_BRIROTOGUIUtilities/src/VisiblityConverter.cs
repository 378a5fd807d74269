/*
 * Converts a bool to Visibility for WPF bindings: true shows the element, and false hides it while
 * it keeps its layout space (Hidden, not Collapsed).
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BRIROTO.GUI.Utilities
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    class VisiblityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isRough = (bool)value;
            return isRough ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true, so both Hidden and Collapsed give false.
            return (Visibility)value == Visibility.Visible;
        }
    }
}
