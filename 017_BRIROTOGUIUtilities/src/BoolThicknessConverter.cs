/*
 * Converts a bool to a Thickness for WPF bindings: true gives a two-unit left and top offset, and
 * false gives a zero thickness.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BRIROTO.GUI.Utilities
{
    [ValueConversion(typeof(bool), typeof(Thickness))]
    class BoolThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isActiveControl = (bool)value;
            if (isActiveControl)
            {
                return new Thickness(2, 2, 0, 0);
            }
            else
            {
                return new Thickness();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var thick = (Thickness)value;
            // Only Top is checked, so Thickness(2,2,0,0) maps back to true and the default zero
            // thickness maps back to false.
            return thick.Top > 0;
        }
    }
}
