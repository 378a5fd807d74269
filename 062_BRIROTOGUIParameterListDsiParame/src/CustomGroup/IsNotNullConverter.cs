using System;
using System.Globalization;
using System.Windows.Data;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup
{
    /// <summary>
    /// Slightly different semantics from the default "Convert to bool" operation.
    /// Will convert anything by a strict null check.
    /// </summary>
    [ValueConversion(typeof(object), typeof(bool))]
    public class IsNotNullConverter : IValueConverter
    {
        /// <summary>
        /// Convert source type to target type.
        /// </summary>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The <see cref="Type">Type</see> that must convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">CultureInfo to use</param>
        /// <returns>Boolean value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns true for any non-null value, including false, zero and empty strings, unlike
            // a truthiness conversion.
            return value.IsNotNull();
        }

        /// <summary>
        /// Convert target type to source type.
        /// </summary>
        /// <param name="value">The target data being passed to the source.</param>
        /// <param name="targetType">The <see cref="Type">Type</see> that must convert back to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">CultureInfo to use</param>
        /// <returns>Nothing.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Used only in one-way bindings; a two-way binding through this converter throws.
            throw new NotSupportedException();
        }
    }
}
