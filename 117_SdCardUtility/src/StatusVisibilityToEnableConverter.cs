using System;
using System.Windows;
using System.Windows.Data;

namespace SdCardUtility
{
    /// <summary>
    /// Maps a bool to visibility: true gives Visible, and false gives Hidden, which keeps the
    /// element's layout space. Only one-way conversion is supported.
    /// </summary>
    public class StatusVisibilityToEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((bool)value) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
