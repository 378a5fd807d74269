/*
 * Lets WPF bindings show a System.Drawing Image by converting it one way, to a BitmapImage, with
 * GetImageSource; converting back is not supported.
 */
namespace ElnoVan
{
	#region using Directives...

	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Media.Imaging;
	using System.Windows.Data;

	#endregion

	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "XAML")]
	public class WinFormToWpfImageConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			#region Input Validation

			// A non-Image value makes the cast throw InvalidCastException; null gives null.
			var sourceImage = (Image)value;

			if (ReferenceEquals(sourceImage, null)) return null;

			#endregion

			var output = sourceImage.GetImageSource();


			return output;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			#region Input Validation

			// Null converts back to null, a value of another type fails the cast, and a
			// BitmapImage ends in NotSupportedException.
			var sourceImage = (((BitmapImage)value));

			if (ReferenceEquals(sourceImage, null)) return null;

			#endregion

			throw new NotSupportedException();
		}

		#endregion
	}
}
