using System.IO;
using System.Windows.Controls;
using System.Windows.Markup;

namespace SELDALOR.MSP.XamlConfig.ViewLoader
{
    /// <summary>
    /// XamlLoader is used to load xaml page.
    /// </summary>
    internal static class XamlLoader
    {
        /// <summary>
        /// Load the specified XAML file path by XamlReader.
        /// </summary>
        /// <param name="xamlFilePath">
        /// The XAML file path.
        /// </param>
        /// <returns>
        /// User controls, the xaml page.
        /// </returns>
        internal static UserControl Load(string xamlFilePath)
        {
            // Relative URIs in the markup have no base URI, since only the stream is passed to the
            // parser.
            using (var streamReader = new StreamReader(xamlFilePath))
            {
                object rootElement = XamlReader.Load(streamReader.BaseStream);
                // The cast throws InvalidCastException when the root element of the markup is not
                // a UserControl.
                return (UserControl)rootElement;
            }
        }
    }
}
