namespace JALROTIX.PVcFileTransferLibrary
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// The ErrorsToMessageConverter class.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(System.Collections.ObjectModel.ReadOnlyCollection<ValidationError>), typeof(string))]
    public class ErrorsToMessageConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converter method to convert ReadOnlyCollection<ValidationError> to String error message
        /// </summary>
        /// <param name="value">The validation errors.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The error messages.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-matching input or an empty collection gives an empty string, so no message is
            // shown.
            var errors = new System.Text.StringBuilder();
            if (value is System.Collections.ObjectModel.ReadOnlyCollection<ValidationError>)
            {
                var validationErrors = value as System.Collections.ObjectModel.ReadOnlyCollection<ValidationError>;
                // Errors without content are skipped, and messages are joined with no separator
                // between them.
                foreach (var validationError in from v in validationErrors where v.ErrorContent != null select v)
                {
                    errors.Append(validationError.ErrorContent.ToString());
                }
            }

            return errors.ToString();
        }

        /// <summary>
        /// One way converter. Not used.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Throws not implemented exception.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// The ErrorsToDownloadButtonEnableConverter converter class.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(System.Collections.ObjectModel.ReadOnlyCollection<ValidationError>), typeof(bool))]
    public class ErrorsToDownloadButtonEnableConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converter method to convert ReadOnlyCollection<ValidationError> to bool. Checks whether Binding validation errors are available.
        /// </summary>
        /// <param name="value">The validation errors.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>True if value is 0, False otherwise.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the binding to always supply the error collection; any other value makes
            // errors null and Count throws.
            var errors = value as System.Collections.ObjectModel.ReadOnlyCollection<ValidationError>;
            // The button is enabled only when there are no validation errors, tying the Download
            // action to IPv4ValidationRule.
            if (errors.Count() == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// One way converter. Not used.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Throws not implemented exception.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
