using System;
using System.Windows.Data;

namespace BRIROTO.GUI.Correlation.SelectDevice
{
    //==========================================================================

    /// <summary>
    /// A converter that works with a set of radio buttons who's parameter is
    /// named the same as a member of the enum to make the selected enum value
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            String parameterString = parameter as String;
            if (parameterString == null)
                return System.Windows.DependencyProperty.UnsetValue;

            // An undefined enum value leaves the bound radio button unchanged instead of
            // unchecking it.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return System.Windows.DependencyProperty.UnsetValue;

            // The parameter must name a member of the bound enum exactly; a wrong name makes
            // Enum.Parse throw.
            Object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            String parameterString = parameter as String;
            if (parameterString == null)
                return System.Windows.DependencyProperty.UnsetValue;

            // Called for both check and uncheck; only a checked button writes its value, so the
            // Selection follows whichever button was checked last.
            if (!true.Equals(value))
                return Binding.DoNothing;
            return Enum.Parse(targetType, parameterString);
        }

    }

    //==========================================================================
}
