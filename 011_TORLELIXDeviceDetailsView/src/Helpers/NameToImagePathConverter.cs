/*
 * Turns a bound file name into a BitmapImage that points at a relative path under Resources/. A
 * null or blank name gives null instead of an image. Only the source-to-target direction is used
 * here.
 */
namespace TORLELIX.DeviceDetailsView.Helpers
{
    #region NameSpaces
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    #endregion NameSpaces

    #region Converter
    /// <summary>
    /// Keeps no fields, so one instance can serve many bindings, and each call builds a new image.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments", Justification = "This is the custom class for Image Source Path, therefore no need to change the code.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchFileName", Justification = "Reviewed")]
    public class NameToImagePathConverter : IValueConverter
    {
        #region Methods
        /// <summary>
        /// Converts the data from source to target.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Returns Image of the value supplied.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Not taken up for Current release. Have planned for future releases")]
        [SuppressMessage("Microsoft.ApiDesignGuidelines", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "No need of validation for Target Type as this is usually being passed and not given by user in UI")]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value passes this cast and is handled by the blank check below, but any
            // non-string value throws InvalidCastException here.
            string fileName = (string)value;
            // Whitespace-only names are treated the same as empty ones, so a name such as " "
            // never produces a URI.
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                const string BaseLocationOfImage = "Resources/";
                // For example, a value of "logo.png" becomes the relative path
                // "Resources/logo.png".
                string pageConfigurePath = BaseLocationOfImage + fileName;
                BitmapImage bitmapImage = new BitmapImage();
                // BitmapImage applies the properties set between BeginInit and EndInit, so
                // UriSource has to be assigned inside this pair to take effect.
                bitmapImage.BeginInit();
                // UriKind.Relative makes the path resolve relative to the application rather than
                // being read as an absolute location.
                bitmapImage.UriSource = new Uri(pageConfigurePath, UriKind.Relative);
                bitmapImage.EndInit();
                return bitmapImage;
            }

            // Reached for null, empty or whitespace names, so the binding target gets no image
            // instead of a broken path.
            return null;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Not taken up for Current release. Have planned for future releases")]
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.GC.Collect", Justification = "It has already been reviewed by Microsoft")]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion Methods
    }
    #endregion Converter
}
