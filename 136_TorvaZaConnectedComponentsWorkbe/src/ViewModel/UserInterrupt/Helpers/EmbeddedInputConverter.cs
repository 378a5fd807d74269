/*
 * One-way WPF binding converter that turns an int embedded input number into a zero-padded label,
 * so 5 becomes "IO_EM_DI_05". Any non-int value, null included, becomes an empty string, and
 * converting back throws NotSupportedException.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.UserInterrupt.Helpers
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class EmbeddedInputConverter : IValueConverter
    {
        private const string EmbeddedInputPrefix = "IO_EM_DI_{0:D2}";
        
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int ? string.Format(EmbeddedInputPrefix, (int)value) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
