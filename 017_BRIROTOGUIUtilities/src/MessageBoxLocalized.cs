using System.Globalization;
using System.Windows.Forms;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// MessageBox.Show that reads right to left when the user interface culture does.
    /// </summary>
    public static class MessageBoxLocalized
    {
        public static DialogResult Show(string text)
        {
            // Uses no owner and an empty caption.
            return Show(null, text, string.Empty);
        }

        /// <summary>
        /// Options 0 means no flags.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1,
            MessageBoxOptions options = 0)
        {
            return Show(null, text, caption, buttons, icon, defaultButton, options);
        }

        public static DialogResult Show(IWin32Window owner, string text)
        {
            return Show(owner, text, string.Empty);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1,
            MessageBoxOptions options = 0)
        {
            // The right-to-left flags are OR-ed in, so options passed by the caller are kept.
            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                options |= MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign;
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options);
        }
    }
}
