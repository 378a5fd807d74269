/*
 * Maps an IngredientDataType to the display label "Numeric" or "String" for WPF bindings, and to
 * an empty string for any other value; ConvertBack returns null for any input.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
    /// <summary>
    /// Converter class to convert ViewModel data value into string user display
    /// </summary>
    public class DataTypeConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = "";

            // The value must be a boxed IngredientDataType; the unboxing cast throws for null or
            // any other type.
            IngredientDataType eCmd = (IngredientDataType)value;
            switch (eCmd)
            {
                case IngredientDataType.Numeric:
                    ret = "Numeric";
                    break;
                case IngredientDataType.String:
                    ret = "String";
                    break;
                default:
                    ret = "";
                    break;
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
