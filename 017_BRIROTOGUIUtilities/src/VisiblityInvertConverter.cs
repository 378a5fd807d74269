/*
 * Converts a bool to Visibility in reverse for WPF bindings: true hides the element while it keeps
 * its layout space, and false shows it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BRIROTO.GUI.Utilities
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    class VisiblityInvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isRough = (bool)value;
            return isRough ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Hidden maps back to true, so Collapsed gives false just as Visible does.
            return (Visibility)value == Visibility.Hidden;
        }
    }
}
