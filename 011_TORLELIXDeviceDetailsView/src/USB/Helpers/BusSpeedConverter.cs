namespace TORLELIX.DeviceDetailsView.USB.Helpers
{
    #region NameSpaces
    using TORLELIX.Vsx.Globalization;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Data;
    #endregion NameSpaces

    #region Converter
    /// <summary>
    /// Converter used for Bus Speed values of USB
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "OpenSource code, hence not modifying the existing methods")]
    public class BusSpeedConverter : ObservableCollection<string>, IValueConverter
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="BusSpeedConverter" /> class.
        /// </summary>
        public BusSpeedConverter()
        {
            // The order of these adds fixes the index each bus speed code maps to in Convert: low
            // is 0, full is 1, high is 2.
            Add(ConfigViewsRex.USBBusSppedLow);
            Add(ConfigViewsRex.USBBusSppedFull);
            Add(ConfigViewsRex.USBBusSppedHigh);
        }

        #endregion Constructor

        #region Methods
        /// <summary>
        /// Converts the data from source to target.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// Returns the bus speed text of the value supplied.
        /// </returns>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.GC.Collect", Justification = "<Pending>")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "<Pending>")]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any string other than "0", "1" or "2" falls back to index 1, so an unknown code
            // shows the full speed text.
            int returnValue = 1;
            // The cast throws on a non-string value and the Equals call throws on null, so the
            // binding must supply a string.
            if (((string)value).Equals((0).ToString(), StringComparison.Ordinal))
            {
                returnValue = 0;
            }
            else if (((string)value).Equals((1).ToString(), StringComparison.Ordinal))
            {
                returnValue = 1;
            }
            else if (((string)value).Equals((2).ToString(), StringComparison.Ordinal))
            {
                returnValue = 2;
            }

            // Items is the list built in the constructor, so the text comes from the localized
            // resources read when this instance was created.
            return Items[returnValue].ToString();
        }

        /// <summary>
        /// Converts from back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// Throws Exception
        /// </returns>
        /// <exception cref="System.NotImplementedException">NotImplementedException</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; a two-way binding would throw here.
            throw new NotImplementedException();
        }
        #endregion Methods
    }
    #endregion Converter
}
