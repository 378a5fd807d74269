using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace TORLELIX.Utility
{
    /// <summary>
    /// Access to the Visual Studio shell that hosts the editor.
    /// </summary>
    public static class ShellUtils
    {
        public static IServiceProvider GetServiceProvider()
        {
            return ServiceProvider.GlobalProvider;
        }

        /// <summary>
        /// The shell's window that owns dialogs, or zero outside the shell.
        /// </summary>
        public static IntPtr MainWindowHandle()
        {
            IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
            IntPtr handle;
            if (shell != null && shell.GetDialogOwnerHwnd(out handle) == 0)
            {
                return handle;
            }
            return IntPtr.Zero;
        }
    }
}
