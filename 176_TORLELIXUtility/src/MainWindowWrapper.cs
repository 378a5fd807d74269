using System;
using System.Windows.Forms;

namespace TORLELIX.Utility
{
    /// <summary>
    /// The shell's main window as a WinForms dialog owner.
    /// </summary>
    public class MainWindowWrapper : IWin32Window
    {
        private MainWindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        /// <summary>
        /// Null outside the shell, which dialogs accept as "no owner".
        /// </summary>
        public static IWin32Window GetMainWindow()
        {
            IntPtr handle = ShellUtils.MainWindowHandle();
            return handle == IntPtr.Zero ? null : new MainWindowWrapper(handle);
        }
    }
}
