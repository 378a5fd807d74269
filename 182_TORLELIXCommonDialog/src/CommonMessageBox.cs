using System.Windows;
using TORLELIX.Vsx.Globalization;

namespace TORLELIX.CommonDialog
{
    /// <summary>
    /// Message box with the product's title.
    /// </summary>
    public static class CommonMessageBox
    {
        public static MessageBoxResult Show(string text, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(text, GeneralRes.MessageBoxTitle, button, image);
        }
    }
}
