using System;
using System.Windows.Data;
using System.Reflection;


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    /// <summary>
    /// A converter that takes in an enum and returns the string.  Reading the Description atttibute if avail
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class EnumToFriendlyNameConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Convert value that is EnumType Convert to description (if avail) string
        /// </summary>
        /// <param name="value">value to be converted</param>
        /// <param name="targetType">Type of target,not used</param>
        /// <param name="parameter">Converter Parameter, not used</param>
        /// <param name="culture">CultureInfo, not used</param>
        /// <returns>returns the description if available, otherwise ToString fo the enumerated value</returns>
        public object Convert(object value,
                      Type targetType,
                      object parameter,
                      System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // Looks up the field named by the value's text; a combined flags value or an
                // undefined number has no such field and yields an empty string.
                FieldInfo fi = value.GetType().GetField(value.ToString());

                if (fi != null)
                {
                    LocalizableDescriptionAttribute[] attributes =
                      (LocalizableDescriptionAttribute[])fi.GetCustomAttributes(
                      typeof(LocalizableDescriptionAttribute), false);

                    // An attribute with an empty description falls back to the enum name instead
                    // of showing a blank.
                    return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
                }
            }
            // Null input also yields an empty string rather than null.
            return String.Empty;
        }

        /// <summary>
        /// Convert back not supported
        /// </summary>
        /// <param name="value">value to be converted</param>
        /// <param name="targetType">Type of target,not used</param>
        /// <param name="parameter">Converter Parameter, not used</param>
        /// <param name="culture">CultureInfo, not used</param>
        /// <returns>nothing, always throws an exception</returns>
        public object ConvertBack(object value,
                      Type targetType,
                      object parameter,
                      System.Globalization.CultureInfo culture)
        {
            // Binding is one way only; any two-way binding with this converter throws here.
            throw new Exception("Cant convert back");
            
        }
    }
}
