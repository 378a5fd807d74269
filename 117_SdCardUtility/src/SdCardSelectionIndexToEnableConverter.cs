/*
 * Binds a selection index to an enabled flag. The result is true for any index except -1. The
 * value must be a boxed int, and only one-way conversion is supported.
 */
using System;
using System.Windows.Data;

namespace SdCardUtility
{
	public class SdCardSelectionIndexToEnableConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			int index = -1;
			return (((int)value) != index) ? true : false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
