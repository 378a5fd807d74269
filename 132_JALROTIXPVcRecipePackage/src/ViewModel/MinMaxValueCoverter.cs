/*
 * Converts min/max values between a bound double and text. Convert prints any non-null value with
 * ToString and shows null as an empty string. ConvertBack parses text back to a double and yields
 * null when the text is null, empty or not a number.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
    [ValueConversion(typeof(double),typeof(string))]
    public class MinMaxValueCoverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // ToString without a format uses the current thread culture, not the culture
                // argument.
                return value.ToString();
            }
            else
                return "";
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string strValue = value.ToString();
                if (!string.IsNullOrEmpty(strValue))
                {
                    double d = 0;
                    // This TryParse overload also uses the current thread culture. Example: "12.5"
                    // gives 12.5 under an en-US culture, while "abc" gives null.
                    if (Double.TryParse(strValue, out d))
                        return d;
                    else
                        return null;
                }
            }
            return null;
        }
    }
}
