/*
 * Converts a dataset count into a Visibility for WPF bindings: exactly one dataset hides the bound
 * element, and any other count, including zero, shows it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
    public class DatasetCounterVisibilityCoverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            int numberOfDatasets = (int)value;
            // Hidden keeps the element's layout space, unlike Collapsed. The value must be a boxed
            // int, or the cast throws.
            if (numberOfDatasets == 1)
                return Visibility.Hidden;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
