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
    /// Converter used for States of USB
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "It has already been reviewed by Microsoft")]
    public class StateConverter : ObservableCollection<string>, IValueConverter
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="StateConverter" /> class.
        /// </summary>
        public StateConverter()
        {
            // The order of these adds fixes the index each state code maps to in Convert:
            // initializing is 0, fault 1, initialized 2, configured 3, ready 4.
            Add(ConfigViewsRex.USBStateInitializing);
            Add(ConfigViewsRex.USBStateFault);
            Add(ConfigViewsRex.USBStateInitialized);
            Add(ConfigViewsRex.USBStateConfigured);
            Add(ConfigViewsRex.USBStateReady);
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
        /// <returns>Returns the state text of the value supplied.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.GC.Collect", Justification = "It has already been reviewed by Microsoft")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "It has already been reviewed by Microsoft")]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any string other than "0" to "4" falls back to index 4, so an unknown code shows the
            // ready text.
            int returnValue = 4;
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
            else if (((string)value).Equals((3).ToString(), StringComparison.Ordinal))
            {
                returnValue = 3;
            }
            else if (((string)value).Equals((4).ToString(), StringComparison.Ordinal))
            {
                returnValue = 4;
            }

            // Items holds the five localized texts added in the constructor, so index 4 is the
            // highest valid one.
            return Items[returnValue].ToString();
        }

        /// <summary>
        /// Converts from back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Throws Exception</returns>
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
