/*
 * Turns an IngredientDataType into a boolean for WPF bindings: true only for Numeric, false
 * otherwise; ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
    public class DataTypeNumericConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed IngredientDataType; the unboxing cast throws for null or
            // any other type.
            IngredientDataType eCmd = (IngredientDataType)value;
            if (eCmd == IngredientDataType.Numeric)
                return true;
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
